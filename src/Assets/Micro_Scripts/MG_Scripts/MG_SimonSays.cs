/*
 * Runs a memory microgame. Each round, SimonSaysCor resets the timer and adds five random skulls
 * to _sequence. It then flashes the whole sequence, each skull at a random pitch, and lets the
 * skulls be clicked. CheckSequence compares each clicked location with the next expected skull and
 * loses on a mismatch. Once the whole sequence is matched, clicks are disabled. If the sequence
 * has reached _maxSequenceLength the game is won; otherwise another round starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static MicrogameController;

public class MG_SimonSays : MonoBehaviour
{
    [SerializeField]
    private SoundManagerScript _snd;

    [SerializeField]
    private int _maxSequenceLength;
    /// <summary>
    /// A clicked location is used both as a Position to compare with and as an index into this
    /// list.
    /// </summary>
    [SerializeField]
    private List<SimonSkull> _choices = new List<SimonSkull>();
    [SerializeField]
    [Space]
    private int _initialMGTime;

    [SerializeField]
    private float _skullWatchTime;

    List<SimonSkull> _sequence = new List<SimonSkull>();

    /// <summary>
    /// Index in _sequence of the next skull to click. It is reset at the start of each round.
    /// </summary>
    int _currentPos;

    public bool AllowClicks { get; set; }

    private void Start()
    {
        StartCoroutine(SimonSaysCor());
    }

    IEnumerator SimonSaysCor()
    {
        if (Instance.IsGameBusy())
        {
            // Every round, including later ones, calls ChangeTime with _initialMGTime.
            Instance.ChangeTime(_initialMGTime);

            yield return new WaitForSeconds(1.5f);
            _currentPos = 0;
            // Clicks are disabled while the sequence plays.
            CheckInteraction(false);

            // Five random picks are appended, and repeats are allowed. For example, with
            // _maxSequenceLength at 10 there are two rounds, of 5 and then 10 skulls.
            _sequence.Add(_choices[Random.Range(0, _choices.Count)]);
            _sequence.Add(_choices[Random.Range(0, _choices.Count)]);
            _sequence.Add(_choices[Random.Range(0, _choices.Count)]);
            _sequence.Add(_choices[Random.Range(0, _choices.Count)]);
            _sequence.Add(_choices[Random.Range(0, _choices.Count)]);

            foreach (var skull in _sequence)
            {
                skull.SetColorAlpha(1);
                _snd.PlaySoundSimple("flash");
                // The pitch is set on the source that was just played.
                _snd.GetLastPlayedSource().pitch = Random.Range(0.75f, 1.25f);
                yield return new WaitForSeconds(_skullWatchTime);
                skull.SetColorAlpha(0);
                yield return new WaitForSeconds(_skullWatchTime / 4);
            }

            CheckInteraction(true);
        }
    }

    void CheckInteraction(bool interact)
    {
        foreach (var choice in _choices)
        {
            choice.AllowInteraction = interact;
        }
    }

    public void CheckSequence(int location)
    {
        Debug.Log("Checking Sequence");
        if (location == _sequence[_currentPos].Position)
        {
            _currentPos++;
        }
        else
        {
            // A wrong click loses and lights up the clicked skull. _currentPos does not advance,
            // so the completion check below cannot fire.
            Instance.SetGameState(GameState.Lost, false, 0, 1);
            _choices[location].SetColorAlpha(1);
        }

        if (_currentPos >= _sequence.Count)
        {
            CheckInteraction(false);
            // The game is won when the count reaches or passes the maximum. For example, with a
            // maximum of 7 the game ends after the second round, at 10 skulls.
            if (_sequence.Count >= _maxSequenceLength)
            {
                Instance.SetGameState(GameState.Won, false, 0, 1);
            }
            else
            {
                StartCoroutine(SimonSaysCor());
            }
        }
    }
}
