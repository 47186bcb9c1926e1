/*
 * Runs a rhythm-timed photo game. Empty beats named "appear" fade the ghost in so that it is fully
 * visible when the next beat arrives. The two callbacks for non-empty notes either play the flash
 * sequence or hide the ghost. Drum presses flash the screen, and FixedUpdate turns _ghostAlpha
 * into scale and sprite alpha through the curves.
 */
using MyBox;
using Rewired;
using System.Collections;
using System.Linq;
using UnityEngine;

public class MG_GhostFlash : MonoBehaviour {

	[SerializeField] private SpriteRenderer _flash;
	[SerializeField] private SpriteRenderer _whiteFlash;
	[SerializeField] private SpriteRenderer _ghostHighlight;

	[Space]
	[SerializeField] private Transform _ghostParent;
	[SerializeField] private AnimationCurve _scaleCurve;
	[SerializeField] private AnimationCurve _alphaCurve;
	[SerializeField] private SpriteRenderer[] _alphaSprites;
	[SerializeField] private SwayScript _sway;
	[SerializeField] private ShakeScript _shake;
	[SerializeField] private SpriteRenderer _sign;
	[SerializeField] private Sprite[] _signs;

	[Space]
	[SerializeField] private SpriteRenderer _ghostRend;
	[SerializeField] private Squishy3D _squish;
	[SerializeField] private GameObject _ghostFlash;

	[Space]
	[SerializeField] private SoundManagerScript _snd;

	private Player _player;
	private bool _showGhost;

	private float _appearSpeed;

	private float _ghostAlpha;
	private Color[] _startColors;
	private bool _lerpFlash = true;
	private void Start() {
		_player = ReInput.players.GetPlayer(0);
		RhythmSection.Instance.PlayTrack();
		AssignBeats();
		// The sprites' starting alphas are stored as the upper limit for the fade in FixedUpdate.
		_startColors = _alphaSprites.Select(x => x.color).ToArray();
	}

	private void AssignBeats() {
		RhythmNote.QuickAssignNonEmptyNotes(x => GhostHighlight(), x => GhostMiss(x));

		RhythmSection.Beat[] appearBeats = RhythmSection.Instance.GetFilteredBeats(RhythmSection.BeatType.Empty);
		for (int i = 0; i < appearBeats.Length; i++) {
			RhythmSection.Beat beat = appearBeats[i];
			if (beat.emptyName == "appear") {
				// The beat and nextBeat locals are declared inside the loop body, so each note's
				// callback keeps its own pair.
				RhythmSection.Beat nextBeat = RhythmSection.Instance.GetBeatAfter(beat, RhythmSection.BeatType.Any);
				RhythmNote.CreateDefaultNote(beat, RhythmSection.BeatType.Empty, _ => AppearGhost(Mathf.Abs(beat.start - nextBeat.start), nextBeat), null, null);
			}
		}
	}

	private void AppearGhost(float speed, RhythmSection.Beat beat) {
		// The sign sprite is indexed by the next beat's type, cast to int.
		_sign.sprite = _signs[(int)beat.type];
		_showGhost = true;
		// The fade-in rate is the inverse of the gap between beats. For example, a 0.5 s gap gives
		// 2 per second, so alpha goes from 0 to 1 in exactly 0.5 s.
		_appearSpeed = 1 / speed;
	}

	private void GhostMiss(RhythmSection.Beat beat) {
		_showGhost = false;
	}

	private void GhostHighlight() {
		_ghostHighlight.color = Color.white;
		_snd.PlaySound("flash");
		StartCoroutine(FlashCor());
	}

	private IEnumerator FlashCor() {
		// Turning off _lerpFlash holds the highlight at full white and lets the ghost sway for the
		// whole sequence.
		_lerpFlash = false;
		_whiteFlash.gameObject.SetActive(true);
		// Only this first wait uses Unity time, and the later waits use minigame time.
		yield return new WaitForSeconds(0.05f);
		_whiteFlash.gameObject.SetActive(false);
		_shake.Shake();
		yield return new WaitForMicroGameSeconds(0.15f);
		_ghostFlash.gameObject.SetActive(true);
		yield return new WaitForMicroGameSeconds(0.05f);
		_ghostFlash.gameObject.SetActive(false);
		_shake.Shake(0);
		_showGhost = false;
		_lerpFlash = true;
		// Setting _ghostAlpha to 0 hides the ghost instantly instead of using the 5-per-second
		// fade-out.
		_ghostAlpha = 0;
	}

	private void Update() {
		if ((_player.GetButtonDown("Drum Left") || _player.GetButtonDown("Drum Right")) && MicrogameController.Instance.IsGameBusy()) {
			_flash.color = Color.white;
			_squish.Squish();
		}
	}

	private void FixedUpdate() {
		if (_lerpFlash) {
			_flash.color = Color.Lerp(_flash.color, new Color(1, 1, 1, 0), 10 * Time.deltaTime);
			_ghostHighlight.color = Color.Lerp(_ghostHighlight.color, new Color(1, 1, 1, 0), 10 * Time.deltaTime);
		}
		// Hiding always fades at 5 per second, which takes 0.2 s from full. Showing fades at the
		// rate set by the beat gap.
		_ghostAlpha = Mathf.MoveTowards(_ghostAlpha, _showGhost ? 1 : 0, (_showGhost ? _appearSpeed : 5) * Time.deltaTime);
		_ghostParent.transform.localScale = Vector3.one * _scaleCurve.Evaluate(_ghostAlpha);
		float alpha = _alphaCurve.Evaluate(_ghostAlpha);
		for (int i = 0; i < _alphaSprites.Length; i++) {
			// The RGB is forced to white, and alpha scales from 0 up to each sprite's stored
			// starting alpha.
			_alphaSprites[i].color = new Color(1, 1, 1, Mathf.Lerp(0, _startColors[i].a, alpha));
		}
		
		_sway.TotalScale = _lerpFlash ? 0 : _scaleCurve.Evaluate(_ghostAlpha);
	}
}
