/*
 * Runs a form-sorting game. StampCor walks through _forms, waiting for a down press to stamp each
 * one and a fresh left or right press to file it. Stamping colors each form at random, with odds
 * set by UpdateStampValue. A red form sent left or a green form sent right loses at once, and
 * getting through every form wins. FixedUpdate eases the stamp, hand and hand tilt toward the
 * targets the coroutine sets.
 */
using System.Collections;
using MyBox;
using Rewired;
using UnityEngine;

public class MG_Taxes : MonoBehaviour
{
  [SerializeField] private SoundManagerScript _snd;
  [SerializeField] private Transform _stamp;
  [SerializeField] private Transform _hand;
  [SerializeField] private Transform _handPivot;
  [SerializeField] private Squishy3D _stampSquish;
  [SerializeField] private Squishy3D _handSquish;

  [SerializeField] private MG_Taxes_Form[] _forms;

  [SerializeField] private Squishy3D _folderSquishLeft;
  [SerializeField] private Squishy3D _folderSquishRight;
  
  [SerializeField] private ShakeScript _folderShakeLeft;
  [SerializeField] private ShakeScript _folderShakeRight;
  /// <summary>
  /// Chance that the next stamp is green. MG_Taxes_Form.Stamp makes the form red when Random.value
  /// exceeds it.
  /// </summary>
  private float _stampValue = 0.5f;

  private Vector3 _stampTarget, _handTarget;
  private Coroutine _stampCor;

  private Player _player;
  private int _totalForms;
  private bool _lastFormRed;
  /// <summary>
  /// The player is fetched in Awake so it exists before Start launches StampCor, which polls it.
  /// </summary>
  private void Awake() {
    _player = ReInput.players.GetPlayer(0);
  }

  void Start()
  {
    _stampCor = StartCoroutine(StampCor());
  }

  IEnumerator StampCor()
  {
    _stampTarget = Vector3.up * 5f;
    yield return new WaitForMicroGameSeconds(0.5f);
    foreach(MG_Taxes_Form form in _forms)
    {
      _handTarget = Vector3.zero;
      _stampTarget = Vector3.up * 2f;
      yield return new WaitUntil(()=> _player.GetNegativeButtonDown("Move Vertical"));
      _snd.PlaySound("Stamp");
      _stampSquish.Squish();
      // Snapping to zero and then targeting 5 up makes the stamp slam down and ease back up.
      _stamp.localPosition = Vector3.zero;
      _stampTarget = Vector3.up * 5f;
      
      form.Stamp(_stampValue);
      UpdateStampValue(form);
 
      _handTarget = Vector3.up * 3.3f;
      // Both checks require a fresh press, so a direction already held on the previous frame does
      // not count, and dir ends up -1 or 1.
      yield return new WaitUntil(()=> (int)_player.GetAxisRaw("Move Horizontal") != 0 && (int)_player.GetAxisRawPrev("Move Horizontal") == 0);
      float dir = (int)_player.GetAxisRaw("Move Horizontal");
      form.Push((int)dir);
      
      _snd.PlaySound("paper");
      // Tilts the hand 30 degrees against the push, and FixedUpdate rotates it back to identity.
      _handPivot.localEulerAngles += Vector3.forward * dir * -30f;
      yield return new WaitForMicroGameSeconds(.1f);
      // So green forms must go left and red forms must go right.
      if ((form.Red && dir < 0) || (!form.Red && dir > 0))
      {
        MicrogameController.Instance.SetGameState(MicrogameController.GameState.Lost);
        form.Shake();
        if (dir < 0)
        {
          _folderShakeLeft.Shake(-1,-1);
        }
        else
        {
          _folderShakeRight.Shake(-1,-1);
        }
        yield break;
      }
      else
      {
        if (dir < 0)
        {
          _folderSquishLeft.Squish();
        }
        else
        {
          _folderSquishRight.Squish();
        }
      }
    }
    MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won, false, 1, 0);

    _stampCor = null;
  }

  /// <summary>
  /// Biases the odds against repeats. After a red first form the green chance becomes 0.66, and
  /// after a green one it becomes 0.33. After two reds it becomes 1, so the third form is green.
  /// After two greens it becomes 0, so the third is red unless Random.value is exactly 0. A mixed
  /// pair gives 0.5. From the third form on, the value stays put.
  /// </summary>
  void UpdateStampValue(MG_Taxes_Form form)
  {
    _totalForms++;

    var red = form.Red;
  
    if (_totalForms == 1)
    {
      _stampValue = red ? .66f : .33f;
    }
    else if (_totalForms == 2)
    {
      if (red == _lastFormRed)
        _stampValue = red ? 1 : 0;
      else
        _stampValue = .5f;
    }
    _lastFormRed = red;
  }

  void FixedUpdate()
  {
    _stamp.localPosition = Vector3.Lerp(_stamp.localPosition, _stampTarget, 6f * Time.deltaTime);
    _hand.localPosition = Vector3.Lerp(_hand.localPosition, _handTarget, 8f * Time.deltaTime);
    _handPivot.localRotation = Quaternion.Lerp(_handPivot.localRotation, Quaternion.identity, 4f * Time.deltaTime);
  }
}
