/*
 * Runs a launch sequence: after 0.8 microgame seconds the hand slides in. KeyCombo reports the
 * entered code to CodeCompleted, which compares it key by key and in order with the _code caps. A
 * wrong code loses at once. A right code brings in the button, the display and the hand, then
 * enables the button. Pressing it drops a bomb while the aim swings from side to side, and the
 * round is won only if the aim point is within _blastDistance of the city one second later.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class MG_NuclearCode : MonoBehaviour
{
    [SerializeField] private SoundManagerScript _snd;

    [SerializeField] private float _blastDistance;
    [SerializeField] private float _aimSpeed;
    [SerializeField] private float _aimWidth;
    [SerializeField] private TransformLerper _hand;
    [SerializeField] private TransformLerper _display;
    [SerializeField] private TransformLerper _button;
    [SerializeField] private KeyCap[] _code;
    [SerializeField] private KeyCap _buttonKey;
    [SerializeField] private ShakeScript _wrongShake;
    [SerializeField] private Transform _bomb;
    [SerializeField] private GameObject _explosion;
    [SerializeField] private Transform _city;
    [SerializeField] private Transform _aimPos;
    [SerializeField] private Transform _outsidePivot;

    private void Start()
    {
        StartCoroutine(DelayShowCard());
    }

    private IEnumerator DelayShowCard()
    {
        yield return new WaitForMicroGameSeconds(0.8f);
        _hand.GetComponent<Squishy3D>().Squish();
        _hand.MoveToNode("pos", 0.01f);
    }

    public void CodeCompleted(KeyCombo.ComboKey[] input)
    {
        // SequenceEqual needs the same length and the same keys in the same order.
        if (input.SequenceEqual(_code.Select(x => x.Key)))
        {
            StartCoroutine(ShowButtonCor());
        }
        else
        {
            _wrongShake.Shake(0.1f, 0);
            MicrogameController.Instance.SetGameState(MicrogameController.GameState.Lost, false, 0, 1, "WRONG CODE");
        }
    }
    private IEnumerator ShowButtonCor()
    {
        yield return new WaitForSeconds(0.2f);
        _button.MoveToNode("pos", 0.01f);
        _display.MoveToNode("pos", 0.01f);
        _hand.MoveToNode("default", 0.01f);
        yield return new WaitForSeconds(0.1f);
        // The button stays unpressable until the slide-in has had 0.1 seconds to play.
        _buttonKey.CanPress = true;
    }

    public void OnButtonPress()
    {
        _buttonKey.CanPress = false;
        StartCoroutine(BombDropCor());
    }

    private void FixedUpdate()
    {
        if (_bomb.gameObject.activeSelf)
        {
            // Shrinks the bomb toward zero while it is visible, which reads as the bomb falling
            // away.
            _bomb.transform.localScale = Vector3.Lerp(_bomb.transform.localScale, Vector3.zero, 3 * MicrogameController.deltaTime);
        }
    }

    private void Update()
    {
        if (MicrogameController.Instance.IsGameBusy())
        {
            // Swings the pivot along x as a sine of game time, between -_aimWidth and +_aimWidth;
            // _aimSpeed sets how fast.
            _outsidePivot.transform.position = Vector3.right * _aimWidth * Mathf.Sin(_aimSpeed * MicrogameController.time);
        }
    }

    private IEnumerator BombDropCor()
    {
        _bomb.gameObject.SetActive(true);
        _snd.PlaySoundSimple("bomb");
        yield return new WaitForMicroGameSeconds(1f);
        // Uses 2D distance, so depth differences are ignored. A miss changes no game state here.
        if (Vector2.Distance(_city.position, _aimPos.position) <= _blastDistance)
        {
            _snd.StopSound("bomb");
            _snd.PlaySoundSimple("explosion");
            MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won);

            // Shows the explosion only if the controller actually reports Won after the call
            // above.
            if(MicrogameController.Instance.CurrentGameState == MicrogameController.GameState.Won)
            {
                _bomb.gameObject.SetActive(false);
                _explosion.gameObject.SetActive(true);
                MicrogameController.Instance.ScreenShake.Shake(0.15f, 2);
            }
            
        }
    }
}
