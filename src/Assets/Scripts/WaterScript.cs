/*
 * Drives a stepped water level. A saved index picks an entry in _levels, and FixedUpdate moves
 * this transform to that entry's height while valves spin, the screen shakes and interactables
 * stay locked. Each level can swap its active scene object right away or on arrival. Changes
 * requested during a microgame wait until it ends.
 */
using UnityEngine;
using MyBox;

public class WaterScript : MonoBehaviour
{
    public static WaterScript Instance;
    [SerializeField] private WaterLevel[] _levels;

    [SerializeField] private float _drainSpeed;

    [SerializeField] private Transform _water;
    [SerializeField] private Transform[] _valves;
    [SerializeField] private InteractableScript[] _interactables;

    [Space]
    [SerializeField] private SoundManagerScript _snd;

    private int _prevIndex;
    private int _currentIndex;
    private float _targetHeight;

    private bool _waitForMicroGameEnd;
    private int _newIndex;

    private void Awake()
    {
        Instance = this;
        SetWaterLevel(FileBasedPrefs.GetInt("SewerWaterLevel"), true);
        transform.position = Vector3.up * _levels[_currentIndex].height;
    }

    /// <summary>
    /// Only stores the request; FixedUpdate applies it once no microgame is showing, and skips it
    /// if the level already matches.
    /// </summary>
    public void SetWaterLevelAfterMicroGame(int index)
    {
        _waitForMicroGameEnd = true;
        _newIndex = index;
    }

    public void SetWaterLevel(int index, bool doRightAway = false)
    {
        _prevIndex = _currentIndex;
        _currentIndex = index;

        if (!doRightAway)
        {
            _interactables.ForEach(x => x.SetCanInteract(false));
            if (_levels[_currentIndex].duringChange)
            {
                _levels[_currentIndex].duringChange.SetActive(true);
            }
        }

        // Turning the old level off before turning the new one on means a same-index call still
        // leaves that level active. An example is Awake with a saved index of 0.
        if (!_levels[_currentIndex].changeActiveOnComplete || doRightAway)
        {
            _levels[_prevIndex].active.SetActive(false);
            _levels[_currentIndex].active.SetActive(true);
        }

        if(!doRightAway && _prevIndex != index)
        {
            // Index 1 plays the emptying sound; every other change plays the filling sound.
            _snd.PlaySound(index == 1 ? "empty" : "fill");
        }

        FileBasedPrefs.SetInt("SewerWaterLevel", index);
    }

    private void FixedUpdate()
    {
        if (!MainCameraScript.Instance.ShowingMicroGameDuringGameplay)
        {
            if (_waitForMicroGameEnd)
            {
                _waitForMicroGameEnd = false;
                if (_newIndex != _currentIndex)
                {
                    SetWaterLevel(_newIndex);
                }
            }

            // MoveTowards lands exactly on the target height, so the arrival branch runs on the
            // step the height is reached.
            if (transform.position != Vector3.up * _levels[_currentIndex].height)
            {
                // Valves turn at 160 degrees per second while the water moves.
                _valves.ForEach(x => x.transform.eulerAngles -= Vector3.forward * 160 * Time.deltaTime);
                MainCameraScript.Instance.ScreenShake.Shake(0.05f);
                transform.position = Vector3.MoveTowards(transform.position, Vector3.up * _levels[_currentIndex].height, _drainSpeed * Time.deltaTime);
                if (transform.position == Vector3.up * _levels[_currentIndex].height)
                {
                    if (_levels[_currentIndex].changeActiveOnComplete)
                    {
                        _levels[_prevIndex].active.SetActive(false);
                        _levels[_currentIndex].active.SetActive(true);
                    }
                    if (_levels[_currentIndex].duringChange)
                    {
                        _levels[_currentIndex].duringChange.SetActive(false);
                    }
                    _interactables.ForEach(x => x.SetCanInteract(true));
                }
            }
            else
            {
                MainCameraScript.Instance.ScreenShake.Shake(0);
            }
        }
    }

    private void LateUpdate()
    {
        // Keeps the water plane centred on the camera's x and z, at the water's current height.
        Vector3 pos = MainCameraScript.Instance.Camera.transform.position;
        pos.y = transform.position.y;
        _water.transform.position = pos;
    }

    /// <summary>
    /// One water step: height is the world y, and active is the object shown at this level.
    /// changeActiveOnComplete delays that swap until the water arrives, and duringChange shows only
    /// while the water moves to this level.
    /// </summary>
    [System.Serializable]
    private class WaterLevel
    {
        public float height;
        public GameObject active;
        public bool changeActiveOnComplete;
        public GameObject duringChange;
    }
}
