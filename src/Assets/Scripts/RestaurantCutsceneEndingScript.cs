/*
 * Plays a scripted ending cutscene. After the intro dialogue, the camera steps through a list of
 * thumps, each with a sound, an event and optional dialogue. A figure held in _death then fades in
 * and slides to its target with glitch effects and music, and its interaction fires. FixedUpdate
 * fades and moves the figure toward its target while _moveDeath is set, and otherwise back to
 * transparent at its start position. DeathGoesAway and FloorCor run the later stages: the figure
 * leaves, then the floor collapses, a falling player object drops, and the end-card scene loads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using MyBox;

public class RestaurantCutsceneEndingScript : MonoBehaviour
{
    [SerializeField] DialogueChunkCollection _intro;
    [SerializeField] DialogueChunkCollection _deathAwayDialogue;
    [SerializeField] InteractableScript _deathInteract;
    [SerializeField] Thump[] _thumps;
    [SerializeField] SoundManagerScript _snd;
    [SerializeField] Transform _death;
    [SerializeField] Transform _deathTarget;
    [SerializeField] GameObject _normal;
    [SerializeField] GameObject _glitched;
    [SerializeField] Kino.AnalogGlitch _glitch;
    [SerializeField] SpriteRenderer[] _deathRends;
    [SerializeField] CameraTarget _deathEntersCamTarget;
    [SerializeField] SwayScript _playerSway;
    [SerializeField] GameObject _realPlayer;
    [SerializeField] GameObject _fakePlayer;
    [SerializeField] SwayScript _floor;
    [SerializeField] GameObject _fallPlayer;
    [SerializeField] Rigidbody[] _fallPlayerRBs;

    bool _moveDeath;
    bool _transition;
    Color[] _startColors;
    Vector3 _deathStartPos;
    Color[] _clearColors;
    bool _stopSway;

    void Start()
    {
        // Authored colors are captured before alpha is zeroed, so the fade-in can restore them;
        // _clearColors keeps the same RGB values with alpha 0.
        _startColors = _deathRends.Select(x => x.color).ToArray();
        _deathStartPos = _death.transform.position;
        _deathRends.ForEach(x => x.color = new Color(x.color.r, x.color.g, x.color.b, 0));
        _clearColors = _deathRends.Select(x => x.color).ToArray();

        StartCoroutine(CutsceneCor());
    }

    System.Collections.IEnumerator CutsceneCor()
	{
        yield return new WaitForSeconds(1);
        yield return DialogueScript.Instance.DoDialogueCollection(_intro);
        yield return new WaitForSeconds(2);
		foreach (var thump in _thumps)
		{
            MainCameraScript.Instance.MoveToTarget(thump.target, 0, 0);
            _snd.PlaySound("thump");
            thump.onThump.Invoke();
            yield return new WaitForSeconds(1);
            // Thumps whose dialogue collection has no entries skip dialogue.
            if (thump.dialogue.Value.Length > 0)
                yield return DialogueScript.Instance.DoDialogueCollection(thump.dialogue);
            yield return new WaitForSeconds(1);
        }
        yield return _snd.PlaySound("transition", pitchOffset: -0.4f);
        // Setting this lets FixedUpdate begin the figure's fade-in and approach.
        _moveDeath = true;
        BGMCrossFadeScript.Instance.Play();
        MainCameraScript.Instance.MoveToTarget(_deathEntersCamTarget);
        _glitch.enabled = true;
        _glitched.SetActive(true);
        yield return new WaitForSeconds(2);
        _deathInteract.Interact(false);
    }

   	private void FixedUpdate()
	{
        if (_moveDeath)
        {
            // The first sprite's alpha decides whether the loop runs; each sprite snaps to its
            // exact color within 0.02 of the end, so the Lerp doesn't creep toward it forever.
            if (_deathRends[0].color.a < 0.98f)
            {
                for (int i = 0; i < _deathRends.Length; i++)
                {
                    _deathRends[i].color = Color.Lerp(_deathRends[i].color, _startColors[i], 5 * Time.deltaTime);
                    if (_deathRends[i].color.a >= 0.98f)
                    {
                        _deathRends[i].color = _startColors[i];
                    }
                }
            }
            // Eases at 5 per second, about 10% of the remaining distance per 0.02 s step.
            _death.transform.position = Vector3.Lerp(_death.transform.position, _deathTarget.transform.position, 5 * Time.deltaTime);
        }
        else
        {
            if (_deathRends[0].color.a > 0.02f)
            {
                for (int i = 0; i < _deathRends.Length; i++)
                {
                    _deathRends[i].color = Color.Lerp(_deathRends[i].color, _clearColors[i], 5 * Time.deltaTime);
                    if (_deathRends[i].color.a <= 0.02f)
                    {
                        _deathRends[i].color = _clearColors[i];
                    }
                }
            }
            _death.transform.position = Vector3.Lerp(_death.transform.position, _deathStartPos, 5 * Time.deltaTime);
        }
        // Once set, the player's sway decays toward zero, and nothing here clears the flag.
        if (_stopSway)
        {
            _playerSway.TotalScale = Mathf.Lerp(_playerSway.TotalScale, 0, 8 * Time.deltaTime);
        }
    }

	public void DeathGoesAway()
	{
        StartCoroutine(DeathGoesAwayCor());
	}

	System.Collections.IEnumerator DeathGoesAwayCor()
	{
        _moveDeath = false;
        BGMCrossFadeScript.Instance.FadeTo(null);
        yield return new WaitForSeconds(0.5f);
        _glitch.enabled = false;
        _normal.SetActive(true);
        yield return new WaitForSeconds(2);
        _stopSway = true;
        yield return new WaitForSeconds(1);
        // The dialogue is not yielded, so the fake and real players swap right after it starts
        // instead of after it ends.
        DialogueScript.Instance.DoDialogueCollection(_deathAwayDialogue);
        _fakePlayer.gameObject.SetActive(false);
        _realPlayer.gameObject.SetActive(true);
    }

    public void Floor()
    {
        StartCoroutine(FloorCor());
    }

    System.Collections.IEnumerator FloorCor()
    {
        yield return new WaitForSeconds(1);
        // Player control is turned off before the rumble; the falling object then replaces the
        // real player at its current position.
        PlayerScript.CanMove = false;
        _floor.enabled = true;
        MainCameraScript.Instance.ScreenShake.Shake(0.03f, 0);
        yield return _snd.PlaySound("floor rumble", pitchOffset: -0.3f);
        _floor.gameObject.SetActive(false);
        MainCameraScript.Instance.ScreenShake.Shake(0, 30);
        _fallPlayer.transform.position = PlayerScript.Instance.transform.position;
        _fallPlayer.SetActive(true);
        _realPlayer.SetActive(false);
        _snd.PlaySound("floor disappear");
        yield return new WaitForSeconds(1);
        // Rigidbodies are released one at a time, half a second apart, each with a fall sound.
        foreach (var rb in _fallPlayerRBs)
        {
            rb.isKinematic = false;
            _snd.PlaySound("fall");
            yield return new WaitForSeconds(0.5f);
        }
        yield return new WaitForSeconds(3);
        MainCameraScript.Instance.SimpleLoadLevelWithDefaultExitTransition("Episode1EndCard");
    }

    /// <summary>
    /// One beat of the opening sequence: where the camera cuts, optional dialogue, and an event
    /// fired with the thump sound.
    /// </summary>
    [System.Serializable]
    class Thump
    {
        public CameraTarget target;
        public DialogueChunkCollection dialogue;
        public UnityEngine.Events.UnityEvent onThump;
    }
}
