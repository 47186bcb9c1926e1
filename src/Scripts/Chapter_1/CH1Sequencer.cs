/*
 * Runs a chapter's microgame session: it shows the couch players, then loops through loading a
 * microgame, waiting for its result and unloading it. A loss kills one living couch player, and
 * the session ends when none are left. A win raises the score and may lead to a speed-up, a boss
 * stage or the win screen. GameLoopCor owns the flow. FixedUpdate eases the flags and targets it
 * sets into the TV scale, overlay, post-processing, sway and listener volume. Two queues hand out
 * regular and boss microgames in shuffled order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MyBox;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CH1Sequencer : MonoBehaviour
{
	/// <summary>
	/// Time offset for one sound, which PlaySoundWithOffset looks up by sound name.
	/// </summary>
	[System.Serializable]
	private class TimeShiftForJingle
	{
		public string soundName;

		public float timeOffset;
	}

	[Header("Settings")]
	[SerializeField]
	private string _collectionName;

	[SerializeField]
	private int _levelsToBeat = 9;

	[SerializeField]
	private int _speedupAt = 6;

	[SerializeField]
	private float _speedUpTimeScale;

	[SerializeField]
	private bool _debugSkipToEnding;

	[SerializeField]
	private TimeShiftForJingle[] _jingleTimeShiftSettings;

	[SerializeField]
	private float _jingleScaleOffset;

	[SerializeField]
	private bool _remix;

	[ConditionalField("_remix", false, new object[] { })]
	[SerializeField]
	private float _remixTimeScaleIncrease = 0.4f;

	[ConditionalField("_remix", false, new object[] { })]
	[SerializeField]
	private float _maxRemixTimeScale = 3f;

	[Header("References")]
	[SerializeField]
	private CameraTarget _gameCamPosition;

	[SerializeField]
	private CameraTarget _defaultCamPosition;

	[SerializeField]
	private CameraTarget _endCamPosition;

	[SerializeField]
	private GameScreenScript _gameScreen;

	[SerializeField]
	private GameObject _loadingScreen;

	[SerializeField]
	private GameObject[] _disableMe;

	[SerializeField]
	private Transform _tvScreen;

	[SerializeField]
	private CouchPlayerScript[] _couchPlayers;

	[SerializeField]
	private ScoreDisplayScript _scoreDisplay;

	[SerializeField]
	private MenuControllerScript _winScreenMenu;

	[SerializeField]
	private GameObject[] _medals;

	[SerializeField]
	private GameObject _perfectSplash;

	[SerializeField]
	private TextMeshProUGUI _speedUpText;

	[SerializeField]
	private CanvasGroup _speedUpGroup;

	[SerializeField]
	private PostProcessVolume _speedUpVolume;

	[SerializeField]
	private SwayScript _speedUpSway;

	[SerializeField]
	private Texture2D _endTransition;

	[SerializeField]
	private SoundManagerScript _snd;

	[SerializeField]
	private DialogueChunkCollection _endingDialogue;

	[Space]
	[SerializeField]
	private string _achievementID;

	private Queue<MicroGame> _microGameQueue = new Queue<MicroGame>();

	private Queue<MicroGame> _bossMicroGameQueue = new Queue<MicroGame>();

	private Vector3 _targetTvScale;

	private MicrogameController.GameState _gameState;

	private int _levelsBeaten;

	private bool _showSpeedUp;

	private bool _speedUp;

	private bool _gameStopped;

	/// <summary>
	/// Time scale set by speed-ups. A value of 1 means no speed-up has happened yet, and that
	/// choice also decides the jingle scale offset and whether remix increments apply.
	/// </summary>
	private float _speedUpScale = 1f;

	private MicroGame _prevMicroGame;

	private string _perfectWinSuffix = "_PERFECT";

	private float _targetVolume;

	private GameInfo.MicroGameCollection _microGameCollection;

	private void Awake()
	{
		// Loading the saved volume here keeps FixedUpdate from easing the listener toward the
		// default 0 before the first unload.
		_targetVolume = FileBasedPrefs.GetFloat("GameVolume", 1f);
	}

	private void Start()
	{
		_microGameCollection = MainCameraScript.Instance.GameInfo.GetMicrogameCollection(_collectionName);
		FileBasedPrefs.SetString("LastPlayedCollection", _microGameCollection.collectionName);
		StartCoroutine(GameLoopCor());
	}

	private IEnumerator GameLoopCor()
	{
		_scoreDisplay.SetScore(0, _levelsToBeat);
		yield return new WaitForSeconds(2.5f);
		// Couch players appear one at a time, half a second apart.
		foreach (CouchPlayerScript couchPlayer in _couchPlayers)
		{
			_snd.PlaySound("fall");
			couchPlayer.gameObject.SetActive(true);
			yield return new WaitForSeconds(0.5f);
		}
		yield return new WaitForSeconds(0.5f);
		yield return PlaySoundWithOffset("game start");
		yield return new WaitForSeconds(0.1f);
		while (true)
		{
			yield return StartCoroutine(DoMicrogameCor());
			// Any state other than Lost or Won goes straight on to the next microgame.
			switch (_gameState)
			{
			case MicrogameController.GameState.Lost:
			{
				// The first living player in array order dies. Once all are dead, the session
				// resets the time scale and shows game over.
				_couchPlayers.First((CouchPlayerScript x) => !x.Dead).Death();
				MainCameraScript.Instance.ScreenShake.Shake(-1f, -1f);
				yield return PlaySoundWithOffset("lost microgame", false, true);
				if (!_couchPlayers.All((CouchPlayerScript x) => x.Dead))
				{
					continue;
				}
				_speedUp = false;
				MainCameraScript.Instance.SetTimeScale(1f);
				_scoreDisplay.ChangeTitle("GAME\nOVER", Color.red);
				yield return _snd.PlaySound("game over");
				MainCameraScript.Instance.ShowGameOverScreen();
				_gameStopped = true;
				yield break;
			}
			case MicrogameController.GameState.Won:
				break;
			default:
				continue;
			}
			// Started without waiting, so the players bounce while the win jingle plays.
			StartCoroutine(PlayersBounceCor());
			// Outside remix the count stops at _levelsToBeat, so a won boss leaves it at a
			// multiple and reaches the win check below.
			if (_levelsBeaten < _levelsToBeat || _remix)
			{
				_levelsBeaten++;
				_scoreDisplay.SetScore(_levelsBeaten, _levelsToBeat);
			}
			yield return PlaySoundWithOffset("won microgame", false, true);
			// roundStart is the count rounded down to a multiple of _levelsToBeat. With 9 levels
			// and a speed-up at 6, counts 6 and 15 speed up, and in remix so does 10, the game
			// after a boss. This holds only while the time scale is below _maxRemixTimeScale.
			int roundStart = _levelsBeaten / _levelsToBeat * _levelsToBeat;
			if (_levelsBeaten >= _speedupAt && (_levelsBeaten == roundStart + _speedupAt || (_levelsBeaten == roundStart + 1 && _remix)) && Time.timeScale < _maxRemixTimeScale)
			{
				_showSpeedUp = true;
				_speedUp = true;
				_speedUpText.text = "SPEED UP";
				yield return new WaitForSeconds(0.2f);
				// The first speed-up, and every speed-up outside remix, uses _speedUpTimeScale.
				// Later remix speed-ups add _remixTimeScaleIncrease, clamped to
				// 1.._maxRemixTimeScale; for example, a base of 1.5 and an increase of 0.4 give
				// 1.5, 1.9, 2.3, 2.7 and then 3.
				_speedUpScale = ((_remix && _speedUpScale != 1f) ? Mathf.Clamp(_speedUpScale + _remixTimeScaleIncrease, 1f, _maxRemixTimeScale) : _speedUpTimeScale);
				MainCameraScript.Instance.SetTimeScale(_speedUpScale);
				yield return PlaySoundWithOffset("speed up", true);
				yield return new WaitForSecondsRealtime(0.5f);
				_showSpeedUp = false;
			}
			// Unless the count is a positive multiple of _levelsToBeat, the loop goes on to the
			// next microgame. In the editor, _debugSkipToEnding falls through to the ending
			// instead.
			if ((_levelsBeaten %_levelsToBeat != 0 && _levelsBeaten % _levelsToBeat + 1 != 0) || _levelsBeaten <= 0)
			{
				if (Application.isEditor)
				{
					if (!_debugSkipToEnding)
					{ continue; }
				} else { continue; }
			}
			// At a multiple, a boss just won outside remix ends the session. Otherwise the boss
			// stage is announced, and the next load takes from the boss queue.
			if (!_remix && _prevMicroGame.IsBoss || (Application.isEditor && _debugSkipToEnding))
			{
				_speedUp = false;
				_scoreDisplay.ChangeTitle("ALL TAPES\nCLEARED", Color.yellow);
				yield return _snd.PlaySound("win all microgames");
				MainCameraScript.Instance.CanPauseWithButton = false;
				StartCoroutine(WinScreenCor());
				_gameStopped = true;
				ResetTimeAndKilledMicrogames();
				yield break;
			}
			// The time scale returns to 1 before the boss, and the speed-up effects are cleared
			// after the announcement.
			MainCameraScript.Instance.SetTimeScale(1f);
			_showSpeedUp = true;
			_speedUpText.text = "BOSS STAGE";
			yield return new WaitForSeconds(0.2f);
			yield return PlaySoundWithOffset("boss fight");
			_speedUp = false;
			_showSpeedUp = false;
		}
	}

	private Coroutine PlaySoundWithOffset(string name, bool unscaledTime = false, bool jingleTimeChange = false)
	{
		// Plays a sound with the time offset configured for its name, or 0 if none is configured.
		// When jingleTimeChange is set and no speed-up is active, it also adds the jingle scale
		// offset. The returned coroutine lets callers wait for the sound.
		float timeOffset = 0f;
		TimeShiftForJingle timeShiftForJingle = _jingleTimeShiftSettings.FirstOrDefault((TimeShiftForJingle x) => x.soundName == name);
		if (timeShiftForJingle != null)
		{
			timeOffset = timeShiftForJingle.timeOffset;
		}
		float scaleOffset = ((_speedUpScale == 1f & jingleTimeChange) ? _jingleScaleOffset : 0f);
		return _snd.PlaySound(name, false, 1f, 0f, scaleOffset, timeOffset, unscaledTime);
	}

	private IEnumerator PlayersBounceCor()
	{
		foreach (CouchPlayerScript couchPlayer in _couchPlayers)
		{
			couchPlayer.ScorePoint();
			yield return new WaitForSeconds(0.2f);
		}
	}

	public void ResetTimeAndKilledMicrogames()
	{
		MainCameraScript.Instance.SetTimeScale(1f);
		MainCameraScript.Instance.ResetKillScreen();
		_microGameCollection.ResetKilledMicrogames();
	}

	private IEnumerator WinScreenCor()
	{
		_winScreenMenu.gameObject.SetActive(true);
		_winScreenMenu.ActivateMenu(null);
		// The medal index is 3 minus the living players: three alive picks medal 0, one alive
		// picks medal 2. Three or more alive also set the achievement, when Steam is initialized
		// and an ID is given, and show the perfect splash.
		int alivePlayers = _couchPlayers.Where((CouchPlayerScript x) => !x.Dead).Count();
		_medals[3 - alivePlayers].gameObject.SetActive(true);
		yield return new WaitForSeconds(1.5f);
		if (alivePlayers >= 3)
		{
			if (SteamManager.Initialized && _achievementID != "")
			{
				SteamUserStats.SetAchievement(_achievementID);
				SteamUserStats.StoreStats();
			}
			_perfectSplash.gameObject.SetActive(true);
		}
	}

	private IEnumerator DoMicrogameCor()
	{
		yield return StartCoroutine(LoadMicroGameCor());
		yield return MicrogameController.Instance.WaitUntilMicroGameFinished();
		// The result is read after the microgame finishes and before it unloads, and is left in
		// _gameState for GameLoopCor.
		_gameState = MicrogameController.Instance.CurrentGameState;
		yield return StartCoroutine(UnLoadMicroGame());
	}

	private IEnumerator LoadMicroGameCor()
	{
		yield return PlaySoundWithOffset("zoom in", false, true);
		MainCameraScript.Instance.MoveToTarget(_gameCamPosition, 8f, 8f);
		_snd.PlaySound("zoom in sound");
		yield return new WaitForSeconds(0.3f);
		_gameScreen.gameObject.SetActive(true);
		_disableMe.ForEach(delegate(GameObject x)
		{
			x.SetActive(false);
		});
		// The TV starts at a fifth of its size, and FixedUpdate grows it toward full scale.
		_tvScreen.localScale = Vector3.one * 0.2f;
		_targetTvScale = Vector3.one;
		// On refill the previous microgame is left out, so the same game does not run twice in a
		// row across a refill, unless the collection holds only one.
		if (_microGameQueue.Count == 0)
		{
			MicroGame[] microGames = _microGameCollection.GetMicrogames();
			microGames.Where((MicroGame x) => microGames.Length == 1 || x != _prevMicroGame).Shuffle().ForEach(delegate(MicroGame x)
			{
				_microGameQueue.Enqueue(x);
			});
		}
		if (_bossMicroGameQueue.Count == 0)
		{
			_microGameCollection.GetBossMicrogames().Shuffle().ForEach(delegate(MicroGame x)
			{
				_bossMicroGameQueue.Enqueue(x);
			});
		}
		// A positive multiple of _levelsToBeat picks a boss. Both queues have just been refilled
		// if they were empty.
		MicroGame microGameToLoad = ((_levelsBeaten > 0 && _levelsBeaten % _levelsToBeat == 0) ? _bossMicroGameQueue.Dequeue() : _microGameQueue.Dequeue());
		yield return _gameScreen.DoLoadingAnim();
		yield return MicrogameController.LoadMicroGameAndScene(microGameToLoad, this, 1f);
		_gameScreen.HideLoadingScreen();
		_prevMicroGame = microGameToLoad;
	}

	private IEnumerator UnLoadMicroGame()
	{
		_targetTvScale = Vector3.one * 0.2f;
		Coroutine zoomOutSound = PlaySoundWithOffset("zoom out", false, true);
		// The zoom-out jingle's source ignores listener volume, so it stays audible while
		// _targetVolume fades the listener to 0 during the unload.
		_snd.GetLastPlayedSource().ignoreListenerVolume = true;
		_snd.PlaySound("zoom out sound");
		_targetVolume = 0f;
		yield return new WaitForSeconds(0.12f);
		_gameScreen.gameObject.SetActive(false);
		_disableMe.ForEach(delegate(GameObject x)
		{
			x.SetActive(true);
		});
		MainCameraScript.Instance.MoveToTarget(_defaultCamPosition, 8f, 8f);
		yield return MicrogameController.UnLoadScene(this);
		// The volume is both targeted and set directly, so it is restored at once instead of
		// eased.
		_targetVolume = FileBasedPrefs.GetFloat("GameVolume", 1f);
		AudioListener.volume = FileBasedPrefs.GetFloat("GameVolume", 1f);
		// Waits for the zoom-out jingle to finish before the loop moves on.
		yield return zoomOutSound;
	}

	private void FixedUpdate()
	{
		// Each eased value closes 10 × deltaTime of its remaining gap per step; with a 0.02 s step
		// that is a fifth of the gap.
		_tvScreen.localScale = Vector3.Lerp(_tvScreen.localScale, _targetTvScale, 10f * Time.deltaTime);
		Color color = _speedUpText.color;
		// The alpha swings between 0.2 and 1.8, which makes the text flash.
		color.a = 1f - 0.8f * Mathf.Sin(Time.time * 15f);
		_speedUpText.color = color;
		_speedUpGroup.alpha = Mathf.Lerp(_speedUpGroup.alpha, (_showSpeedUp ? 1 : 0), 10f * Time.deltaTime);
		_speedUpVolume.weight = Mathf.Lerp(_speedUpVolume.weight, (_speedUp ? 1 : 0), 10f * Time.deltaTime);
		_speedUpSway.TotalScale = Mathf.Lerp(_speedUpSway.TotalScale, (_speedUp ? 1 : 0), 10f * Time.deltaTime);
		AudioListener.volume = Mathf.Lerp(AudioListener.volume, _targetVolume, 10f * Time.deltaTime);
	}

	public void TransitionToBasement()
	{
		StartCoroutine(TransitionToBasementCor());
	}

	private IEnumerator TransitionToBasementCor()
	{
		MainCameraScript.Instance.MoveToTarget(_endCamPosition, 4f, 4f);
		_couchPlayers.ForEach(delegate(CouchPlayerScript x)
		{
			x.Revive();
			x.EnableTalk();
		});
		if (_endingDialogue.Value != null && _endingDialogue.Value.Length != 0)
		{
			yield return DialogueScript.Instance.DoDialogueCollection(_endingDialogue);
		}
		yield return MainCameraScript.Instance.DoTransition(4f, 0f, 1.2f, 0.01f, false, _endTransition);
		SceneManager.LoadScene("Basement");
	}

	public void TransitionToProjectorScreen(int chapter)
	{
		FileBasedPrefs.SetInt("ProjectorSceneChapter", chapter);
		MainCameraScript.Instance.LoadLevelWithDefaultExitTransition("ProjectorScreen", null, 0f, null, 5f);
	}
}
