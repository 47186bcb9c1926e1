/*
 * Runs a purse-snatching game. A coroutine repeatedly warns, has the woman look, and then has her
 * look away. Meanwhile, holding the button after OnClickPurse fills a progress value that grows
 * the cigarette pack. Update wins when progress reaches 1, ends the search when the button is
 * released, and loses if the woman is looking during a search frame.
 */
using System.Collections;
using UnityEngine;
using Rewired;
using UnityEngine.Events;
using MyBox;

public class MG_Steal : MonoBehaviour {

    [SerializeField] private SoundManagerScript _snd;
    [SerializeField] private float _searchTime;

    [SerializeField] private UnityEvent _onWomanLookAway;
    [SerializeField] private UnityEvent _onWomanAnticipate;
    [SerializeField] private UnityEvent _onWomanLookAt;

    [SerializeField] private UnityEvent _onStopSearching;
    [SerializeField] private UnityEvent _onFail;
    [SerializeField] private UnityEvent _onWin;

    [SerializeField] private SpriteRenderer _cigPack;
    [SerializeField] private SpriteRenderer _hand;

    [SerializeField] private Color _redColor;
    

    private Player _player;

    /// <summary>
    /// _searching is set by OnClickPurse and cleared on release. _looking is true only during the
    /// woman's one-second gaze.
    /// </summary>
    private bool _searching, _looking;
    private float _cigProgress;

    void Start()
    {
        _player = ReInput.players.GetPlayer(0);
        StartCoroutine(WomanLookingCor());
    }

    /****************************
     * Cycles the woman looking away and looking at the player.
     ****************************/
    private IEnumerator WomanLookingCor()
    {
        // Gives a one-second grace period in real time before the first look.
        yield return new WaitForSeconds(1f);
        while (MicrogameController.Instance.IsGameBusy())
        {
            // Each cycle is 0.5 to 2 s of calm, a 0.5 s warning via _onWomanAnticipate, then 1 s
            // of looking.
            yield return new WaitForMicroGameSeconds(Random.Range(.5f, 2));
            _onWomanAnticipate.Invoke();
            yield return new WaitForMicroGameSeconds(0.5f);
            _looking = true;
            _onWomanLookAt.Invoke();
            yield return new WaitForMicroGameSeconds(1f);
            _looking = false;
            _onWomanLookAway.Invoke();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (_searching && MicrogameController.Instance.IsGameBusy())
        {
            // Progress reaches 1 after _searchTime seconds of searching, summed across searches
            // because it is never reset. For example, _searchTime 2 gives 0.5 after one second,
            // and the pack's scale and alpha become Lerp(0.2, 1, 0.5) = 0.6.
            _cigProgress += Time.deltaTime * (1 / _searchTime);
            _cigPack.transform.localScale = Vector3.one * Mathf.Lerp(.2f, 1f, _cigProgress);
            _cigPack.color = new Color(1, 1, 1, Mathf.Lerp(.2f, 1f, _cigProgress));
            if (_cigProgress >= 1)
            {
                MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won);
                _onWin.Invoke();
            }

            //Stop searching early
            if (_player.GetButtonUp("Mouse Click")) 
            {
                _snd.StopSound("Search");
                _searching = false;
                _onStopSearching.Invoke();
            }
            
            //You are noticed
            else if (_looking)
            {
                // Because of the else, releasing the button on the same frame as a look skips this
                // branch.
                _onFail.Invoke();
                MicrogameController.Instance.SetGameState(MicrogameController.GameState.Lost);
            }
        }
        // Sits outside the search check, so the hand keeps tinting toward _redColor after any
        // loss.
        if (MicrogameController.Instance.CurrentGameState == MicrogameController.GameState.Lost)
            _hand.color = Color.Lerp(_hand.color, _redColor, 8f * Time.deltaTime);
    }

    /**************************
     * Triggers searching the purse.
     **************************/
    public void OnClickPurse()
    {
        _snd.PlaySoundSimple("Search");
        _searching= true;
    }
}
