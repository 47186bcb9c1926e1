/*
 * Runs a hide-and-walk game. Start picks one random path from _positionSets and measures its
 * segments. GameCor slides a screen into place, enables its MoveableObjectScript, and starts the
 * man walking. FixedUpdate advances _lerpPos along the path, eases the man toward the matching
 * point, and flips him to face his direction. The game is lost if the screen strays beyond
 * _maxDistance from its target on either axis. GameCor plays the win sound once _lerpPos reaches
 * exactly 1.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MG_TempleBitter : MonoBehaviour
{
  [SerializeField] private SoundManagerScript _snd;
  [SerializeField] private float _speed;
  [SerializeField] private Transform[] _positionSets;
  [SerializeField] private Vector2 _maxDistance;
  [Space]
  [SerializeField] private MoveableObjectScript _screen;
  [SerializeField] private Transform _man;
  [SerializeField] private SwayScript _manSway;
  [SerializeField] private ShakeScript _manShake;
  [SerializeField] private Squishy3D _flowersSquish;
  [SerializeField] private Transform _screenTarget;
  [SerializeField] private Transform _manFlip;
  [SerializeField] private Squishy3D _manSquish;
 

  /// <summary>
  /// Length of each segment between consecutive path points. Their sum is _totalDistance.
  /// </summary>
  private List<float> _pointDistances = new List<float>();
  private bool _moveToScreen, _moveMan;
  private float _lerpPos, _totalDistance;

  private Transform[] _positions;
  private bool _walkLoop;
  void Start()
  {
    StartCoroutine(GameCor());

    Transform last = null;

    // Shuffling and taking the first element picks one set at random. Casting a Transform
    // enumerates its children, so the path is that set's child points in hierarchy order.
    _positions = _positionSets.Shuffle().First().Cast<Transform>().ToArray();
    foreach(Transform pos in _positions)
    {
      if (last)
      {
        _pointDistances.Add(Vector2.Distance(pos.position, last.position)); 
      }
      last = pos;
    }

    _totalDistance = _pointDistances.Sum();
  }

  private IEnumerator GameCor()
  {
    yield return new WaitForMicroGameSeconds(1);
    _snd.PlaySoundSimple("hide");
    _moveToScreen = true;

    yield return new WaitForMicroGameSeconds(0.6f);
    _moveToScreen = false;

    _screen.enabled = true;
    _moveMan = true;
    _manSway.TotalScale = 1;

    // MoveTowards lands exactly on 1, so this equality does end the wait.
    yield return new WaitUntil(()=> _lerpPos == 1);

    _screen.enabled = false;
    _snd.StopSound("walk");
    yield return new WaitForMicroGameSeconds(.1f);
    _snd.PlaySoundSimple("win");
    _manSway.TotalScale = 0;
    _flowersSquish.Squish();
  }

  private void FixedUpdate() {
    if (!MicrogameController.Instance.IsGameBusy()) return;

    if (_moveToScreen)
    {
      _screen.transform.position = Vector3.Lerp(_screen.transform.position, _screenTarget.position, 10 * Time.deltaTime);
    }

    if (_moveMan)
    {
      if (!_walkLoop) 
      {
        _snd.PlaySoundSimpleLoop("walk");
        _walkLoop = true;
      }

      // The walk lasts 1/_speed seconds, for example 4 seconds for _speed 0.25.
      _lerpPos = Mathf.MoveTowards(_lerpPos, 1, _speed * Time.deltaTime);

      var previousTransformPosition = _man.transform.position;
      // Easing toward the path point makes the man trail slightly behind _lerpPos.
      _man.transform.position = Vector3.Lerp(_man.transform.position, GetPositionBetweenPoints(_lerpPos), 8 * Time.deltaTime);
      
      var previousScale = _manFlip.localScale.x;
      // Faces -1 when moving right and 1 otherwise, including when he is not moving horizontally.
      _manFlip.localScale = new Vector3(_man.transform.position.x > previousTransformPosition.x ? -1 : 1, 1, 1);
      if (_manFlip.localScale.x != previousScale)
        _manSquish.Squish();

      // Checks each axis separately against _maxDistance, so a drift past either limit ends the
      // game.
      if (Mathf.Abs(_screen.transform.position.x - _screenTarget.transform.position.x) > _maxDistance.x || Mathf.Abs(_screen.transform.position.y - _screenTarget.transform.position.y) > _maxDistance.y)
      {
        _snd.StopSound("walk");
        MicrogameController.Instance.SetGameState(MicrogameController.GameState.Lost);
        _snd.PlaySoundSimple("loss");
        _manShake.Shake(-1, -1);
      }
    }
  }

  /// <summary>
  /// Turns a 0–1 progress value into a point on the path by distance. It finds the first segment
  /// whose cumulative end reaches progress*total, then takes the fraction within that segment. With
  /// segments 2 and 3 and lerpPos 0.6, measured is 3, segment 1 is chosen, and fraction is
  /// (3-2)/(5-2) = 1/3. A lerpPos of 0 selects segment 0 with fraction 0, which is the first point.
  /// </summary>
  public Vector3 GetPositionBetweenPoints(float lerpPos)
  {
    float measured = lerpPos * _totalDistance;
    int key = 0;

    float sum = 0, last = 0, fraction = 0;
    for (int i = 0; i < _positions.Length - 1; i++)
    {
        sum += _pointDistances[i];
        if (sum >= measured)
        {
            key = i;
            last = _pointDistances.Take(key).Sum();
            var next = _pointDistances.Take(key + 1).Sum();
            fraction = (measured - last) / (next - last);
            break;
        }
    }
    return Vector3.Lerp(_positions[key].position, _positions[key + 1].position, fraction);
  }
}
