/*
 * Runs a heart-monitor matching game in which the player turns two dial panels until the drawn
 * waveform matches a randomly chosen target amplitude and frequency. Start picks the two targets
 * and poses the amplitude and frequency pivots for them. It then records the path points into a
 * fixed target line. Each fixed step re-poses the pivots from the live dial values. It also slides
 * the trail along the path at a frequency-driven speed and declares a win once both dials are
 * within their accuracy of the targets.
 */
using System.Linq;
using UnityEngine;

public class MG_Heart_Monitor : MonoBehaviour {
    [SerializeField] float _accuracyFreq, _accuracyAmpl;
    [SerializeField] Vector2 _speedRange, _posRange, _sizeRange;

    [SerializeField] MG_Heart_DialPanel _frequencyPanel, _amplitudePanel;

    [SerializeField] TrailRenderer _trail;
    [SerializeField] Transform[] _path;
    [SerializeField] Transform _amplitudePivot, _frequencyPivot;
    [SerializeField] LineRenderer _targetLine;

    float _trailPos, _targetAmpl, _targetFreq;

    private void Start() {
        // The margin passed is the accuracy plus 0.05, so a target is always more than the winning
        // accuracy away from 0.5.
        _targetAmpl = GetRandomValue(_accuracyAmpl + 0.05f);
        _targetFreq = GetRandomValue(_accuracyFreq + 0.05f);

        _targetLine.positionCount = _path.Length;

        _amplitudePivot.localScale = Vector3.one * Mathf.Lerp(_sizeRange.x, _sizeRange.y, _targetAmpl);
        _frequencyPivot.localPosition = Vector3.right * Mathf.Lerp(_posRange.x, _posRange.y, _targetFreq);

        // The line keeps the world positions the path points have right now, while the pivots are
        // still posed for the target values, because FixedUpdate later moves the pivots to the
        // dial values.
        _targetLine.SetPositions(_path.Select(x => x.position).ToArray());
    }

    float GetRandomValue(float acc) {
        // Picks the upper band [0.5+acc, 1] or the lower band [0, 0.5-acc] with equal odds; with
        // acc 0.15 that is [0.65, 1] or [0, 0.35].
        return Random.value > 0.5f ? Random.Range(0.5f + acc, 1) : Random.Range(0, 0.5f - acc);
    }

    private void FixedUpdate() {
        _amplitudePivot.localScale = Vector3.one * Mathf.Lerp(_sizeRange.x, _sizeRange.y, _amplitudePanel.Value);
        _frequencyPivot.localPosition = Vector3.right * Mathf.Lerp(_posRange.x, _posRange.y, _frequencyPanel.Value);

        // The trail's 0..1 position along the path advances at a speed between the x and y of the
        // speed range, chosen by the frequency dial.
        _trailPos += Mathf.Lerp(_speedRange.x, _speedRange.y, _frequencyPanel.Value) * Time.deltaTime;
        bool reset = false;
        if(_trailPos > 1) {
            _trailPos--;
            reset = true;
        }
        _trail.transform.position = GetTrailLerpedPos(_trailPos);
        // The clear comes after the move so the jump from the path's end back to its start is
        // wiped instead of drawn as a streak.
        if(reset)
            _trail.Clear();

        if (Mathf.Abs(_amplitudePanel.Value - _targetAmpl) < _accuracyAmpl && Mathf.Abs(_frequencyPanel.Value - _targetFreq) < _accuracyFreq) { 
            MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won, false, 1f, 0f, "");
        }
    }

    /// <summary>
    /// Two passes over the path: the first totals the 2D polyline length, and the second walks the
    /// segments until the running length passes lerp times that total. For segments of 2 and 3 and
    /// lerp 0.6 the target is 3, so the point lands a third of the way along the second segment. If
    /// no segment passes the target, the first point is returned.
    /// </summary>
    Vector3 GetTrailLerpedPos(float lerp) {
        float dist = 0;
        Transform lastPos = null;
        foreach (var item in _path) {
            if (lastPos)
                dist += Vector2.Distance(item.position, lastPos.position);
            lastPos = item;
        }
        float compareDist = dist * lerp;
        float currentDist = 0;
        lastPos = null;
        foreach (var item in _path) {
            if (lastPos) {
                var last = currentDist;
                currentDist += Vector2.Distance(item.position, lastPos.position);
                if (currentDist > compareDist) {
                    return Vector2.Lerp(lastPos.position, item.position, Mathf.InverseLerp(last, currentDist, compareDist));
                }
            }
            lastPos = item;
        }
        return _path[0].position;
    }


}
