/*
 * Runs a fish-slicing microgame. After a two-second wait, a coroutine spawns a set number of fish
 * at random spawn points. Pressing down swings a sword whose collider stays live for two physics
 * steps. Hits arrive through OnCollideWithFish, which asks the fish to cut itself and plays the
 * hit flash only when that cut is new. The time-trial flag is cleared on each spawn and set again
 * by a fish when it is cut.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MG_TempleSalt : MonoBehaviour
{
    [SerializeField] float _cooldownTime;
    [SerializeField] float _swordDown;
    [SerializeField] Collider2D _swordCol;
    [SerializeField] Transform[] _positions;
    [SerializeField] int _fishCount;
    [SerializeField] float _fishDelay;
    [Space]
    [SerializeField] GameObject[] _fishPrefabs;
    List<MG_TempleSalt_Fish> _fishes = new List<MG_TempleSalt_Fish>();
    Rewired.Player _player;

    [SerializeField] Transform _swordPivot;
    [SerializeField] GameObject _flash;

    float _coolDownTimer;
    /// <summary>
    /// Counts FixedUpdate calls, not seconds. A swing sets it to 2, so the collider is switched off
    /// on the second physics step after the press.
    /// </summary>
    int _swordColTimer;

    private void Start()
    {
        _player = Rewired.ReInput.players.GetPlayer(0);
        StartCoroutine(GameCor());
    }

    IEnumerator GameCor()
    {
        yield return new WaitForMicroGameSeconds(2f);
        Transform _lastPos = null;
        for (int i = 0; i < _fishCount; i++)
        {
            // The last used point is excluded, so two fish in a row never share a spot. On the
            // first pass _lastPos is null, so every point is a candidate.
            _lastPos = _positions.Where(x => x != _lastPos).Shuffle().First();
            var _newFish = Instantiate(_fishPrefabs.Shuffle().First(), _lastPos.position, Quaternion.identity, transform).transform;
            _newFish.localScale = _lastPos.transform.localScale;
            if(Random.value <= 0.5f)
            {
                _newFish.localScale = new Vector3(-_newFish.localScale.x, _newFish.localScale.y, _newFish.localScale.z);
            }
            var _newFishComp = _newFish.GetComponent<MG_TempleSalt_Fish>();
            // A spawn point scaled beyond 1 in x puts its fish on the front sorting layer. The
            // mirror flip above keeps the magnitude, so it never changes this test.
            if (Mathf.Abs(_newFish.localScale.x) > 1f) _newFishComp.MoveToFrontLayer();
            _fishes.Add(_newFishComp);
            MicrogameController.Instance.CurrentMicroGame.IsTimeTrial = false;
            yield return new WaitForMicroGameSeconds(_fishDelay);
        }
    }

    private void Update()
    {
        if (!MicrogameController.Instance.IsGameBusy()) return;
        _coolDownTimer -= Time.deltaTime;
        // The cooldown only counts down while the game is busy, so a swing needs both a fresh down
        // press and an expired timer.
        if(_player.GetNegativeButtonDown("Move Vertical") && _coolDownTimer <= 0)
        {
            _coolDownTimer = _cooldownTime;
            _swordPivot.transform.localPosition = Vector3.down * _swordDown;
            _swordCol.enabled = true;
            _swordColTimer = 2;
            SoundManagerScript.Instance.PlaySound("whoosh");
        }
    }

    private void FixedUpdate()
    {
        // Eases the sword back to rest each step. With a factor of 10 and a delta of 0.02, it
        // closes 20% of the remaining gap per step.
        _swordPivot.localPosition = Vector3.Lerp(_swordPivot.localPosition, Vector3.zero, 10f * MicrogameController.deltaTime);
        _swordColTimer--;
        if (_swordColTimer <= 0)
        {
            _swordCol.enabled = false;
        }
    }

    public void OnCollideWithFish(Collider2D fish)
    {
        // Cut returns true only the first time, so a fish overlapped on both live steps of a swing
        // flashes and sounds once.
        if (fish.GetComponentInParent<MG_TempleSalt_Fish>().Cut())
            StartCoroutine(CutFishCor());
    }

    IEnumerator CutFishCor()
    {
        SoundManagerScript.Instance.PlaySound("hit", false, 1f, 0, Random.Range(-0.02f, 0.02f), 0f);
        _flash.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.1f);
        _flash.gameObject.SetActive(false);
    }
}
