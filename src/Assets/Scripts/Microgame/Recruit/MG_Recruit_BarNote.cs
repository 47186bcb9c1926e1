/*
 * A note on a rhythm bar. It rises until its local y reaches 0 and is then held there, while its
 * mask pivot keeps moving up. The public On methods report hits and misses to the assigned Drum
 * and play or stop a bongo sound whose name is built from the note's drum type. Hold hits swap the
 * shader and mask until OnHoldMistake restores them. A clean finish destroys the note at once,
 * while a mistake first shrinks it for 0.1 seconds.
 */
using System.Collections;
using UnityEngine;

public class MG_Recruit_BarNote : MonoBehaviour
{
    public float Speed { get; set; }
    [SerializeField]
    private RhythmNote _note;

    [SerializeField]
    private Transform _maskPivot;

    [SerializeField]
    private SpriteRenderer _rend;
    public RhythmDrum Drum { get; set; }

    private bool _destroyed;
    private Shader _defaultShader;
    private SpriteRenderer _sr;

    [SerializeField]
    private GameObject _holdMask;

    [SerializeField]
    private GameObject _defaultMask;

    [Space]
    [SerializeField]
    private Sprite _holdNoteBG;

    private void Start()
    {
        // Copies the material so the shader swap affects only this note.
        _rend.material = new Material(_rend.material);
        _defaultShader = _rend.material.shader;
        // The mask height is beat length times Speed. For example, length 0.5 with Speed 4 gives 2
        // units. Speed must be set before Start runs.
        _maskPivot.localScale = new Vector3(1, _note.Beat.length * Speed, 1);

        if (_note.Beat.hold)
        {
            _sr = GetComponent<SpriteRenderer>();
            _sr.sprite = _holdNoteBG;
        }
    }

    public void OnMistake()
    {
        Drum.InCorrect();

        // The hold loop is stopped on every miss, even for tap notes that never started it.
        SoundManagerScript.Instance.StopSound("bongo " + _note.DrumType.ToString() + " hold");
    }

    public void OnDestroyNote(bool mistake)
    {
        SoundManagerScript.Instance.StopSound("bongo " + _note.DrumType.ToString() + " hold");

        if (mistake)
        {
            // While this coroutine waits, Update shrinks the note because _destroyed is set.
            StartCoroutine(DestroyCor());
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private IEnumerator DestroyCor()
    {
        _destroyed = true;

        yield return new WaitForSeconds(0.1f);
        Destroy(gameObject);
    }

    public void OnHitCorrect(RhythmSection.Beat beat)
    {
        Drum.Correct(_note.Beat);

        if (beat.hold)
        {
            // Switched to the built-in GUI/Text Shader while the hold is held. OnHoldMistake
            // restores the saved default shader.
            _rend.material.shader = Shader.Find("GUI/Text Shader");
            _holdMask.SetActive(true);
            _defaultMask.SetActive(false);
            // The looping hold sound plays until a mistake, a destroy, or the end of the round
            // stops it.
            SoundManagerScript.Instance.PlaySound("bongo " + _note.DrumType.ToString() + " hold", true);
        }
        else
        {
            SoundManagerScript.Instance.PlaySound("bongo " + _note.DrumType.ToString());
        }
    }

    public void OnHoldCorrect()
    {
        Drum.Correct(_note.Beat);
    }

    public void OnHoldMistake()
    {
        _holdMask.SetActive(false);
        _defaultMask.SetActive(true);
        _rend.material.shader = _defaultShader;
        _rend.color = Color.grey;
    }

    private void Update()
    {
        if (_destroyed)
        {
            transform.localScale = Vector3.Lerp(transform.localScale, Vector3.zero, 10f * MicrogameController.deltaTime);
        }
        else
        {
            // The note moves while it is below the local origin, then is pinned at zero. The mask
            // pivot slides up instead, so the note stays at the hit line and only its mask moves.
            if (transform.localPosition.y < 0)
            {
                transform.position += Vector3.up * Speed * MicrogameController.deltaTime;
            }
            else
            {
                _maskPivot.transform.localPosition += Vector3.up * Speed * MicrogameController.deltaTime;
                transform.localPosition = Vector3.zero;
            }
        }
    }

    private void FixedUpdate()
    {
        // Stops the hold loop whenever the round is no longer busy, so a held sound does not
        // outlast the game.
        if (!MicrogameController.Instance.IsGameBusy())
        {
            SoundManagerScript.Instance.StopSound("bongo " + _note.DrumType.ToString() + " hold");
        }
    }
}
