/*
 * Shows a newspaper overlay. ShowNewsPaper freezes movement, opens the UI at zero scale with a
 * large spin, plays a sound and halves the music volume, then runs the dialogue after two seconds.
 * When the dialogue ends, it hides the UI, fires the finish event, and restores volume and
 * movement. Meanwhile each physics step eases the pivot and the paper's scale and spin toward
 * rest.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class NewsPaperRollScript : MonoBehaviour
{
    [SerializeField]
    private float _speed;

    [SerializeField]
    private Transform _pivot;

    [SerializeField]
    private GameObject _newsPaperUI;

    [SerializeField]
    private Transform _paperUIPivot;

    [SerializeField]
    private DialogueChunkCollection _dialogue;

    [SerializeField]
    private UnityEvent _onFinishedViewingPaper;

    [SerializeField]
    private SoundManagerScript _snd;

    private float _angle;

    private void FixedUpdate()
    {
        _pivot.localPosition = Vector3.Lerp(_pivot.localPosition, Vector3.zero, _speed * Time.deltaTime);

        if (_newsPaperUI.activeSelf)
        {
            _paperUIPivot.localScale = Vector3.Lerp(_paperUIPivot.localScale, Vector3.one, 8 * Time.deltaTime);

            _angle = Mathf.Lerp(_angle, 0, 8 * Time.deltaTime);

            _paperUIPivot.localEulerAngles = Vector3.forward * _angle;
        }
    }

    public void ShowNewsPaper()
    {
        StartCoroutine(NewsPaperCor());
    }

    private IEnumerator NewsPaperCor()
    {
        PlayerScript.CanMove = false;

        _newsPaperUI.SetActive(true);

        _paperUIPivot.localScale = Vector3.zero;
        // 2000 degrees gives more than five full turns as _angle eases back to zero.
        _paperUIPivot.localEulerAngles = Vector3.forward * 2000;
        _angle = 2000;

        _snd.PlaySound("newspaper");

        BGMCrossFadeScript.Instance.SetVolumeScale(0.5f);

        yield return new WaitForSeconds(2);

        yield return DialogueScript.Instance.DoDialogueCollection(_dialogue);

        _newsPaperUI.SetActive(false);

        _onFinishedViewingPaper.Invoke();

        BGMCrossFadeScript.Instance.SetVolumeScale(1);

        PlayerScript.CanMove = true;
    }
}
