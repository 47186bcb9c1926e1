/*
 * Runs a pipe-connecting microgame and keeps the pipe layout between plays. Awake gathers the
 * child pipes plus the start and end pipes into CurrentPipes, hooks a turn sound to each child
 * pipe's click, and restores any saved angles. DoCheckCor waits until a given pipe has fully
 * turned, then searches from the start pipe for the end pipe. SetLinkedUp marks the result with
 * blood, shakes the boiler and sets the water level, and FixedUpdate spins the valve while linked.
 * The first time the controller reports Exited, the angles are saved in CurrentPipes order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static MicrogameController;

public class MG_SewerPipes : MonoBehaviour
{
    public MG_Pipes_Pipe[] CurrentPipes { get; set; }

    public static MG_SewerPipes Instance;

    [SerializeField]
    private SoundManagerScript _snd;

    [SerializeField]
    private Transform _pipesParent;

    [SerializeField]
    private MG_Pipes_Pipe _startPipe;
    [SerializeField]
    private MG_Pipes_Pipe _endPipe;

    [SerializeField]
    private ShakeScript _boiler;
    [SerializeField]
    private Transform _valve;

    Coroutine _checkCor;

    public bool LinkedUp { get; private set; }

    bool _hasSaved;
    bool _prevLinked;

    private void Awake()
    {
        Instance = this;
        // The order is child pipes first, then start, then end. SaveSetup and LoadSetup both index
        // angles by this order, so a saved string only lines up with the same hierarchy.
        List<MG_Pipes_Pipe> curPipes = new List<MG_Pipes_Pipe>();
        curPipes.AddRange(_pipesParent.GetComponentsInChildren<MG_Pipes_Pipe>());

        foreach (var pipe in curPipes)
        {
            pipe.GetComponent<CursorObject>()._onClickDown.AddListener(PipeTurnSound);
        }

        // The start and end pipes get no turn-sound listener, but they are still saved and
        // restored.
        curPipes.Add(_startPipe);
        curPipes.Add(_endPipe);

        CurrentPipes = curPipes.ToArray();

        // An empty saved string skips loading, so the scene's own angles are kept.
        if (FileBasedPrefs.GetString("SewerPipes_LastSetup") != "")
        {
            LoadSetup();
        }
    }

    private void LoadSetup()
    {
        var setups = FileBasedPrefs.GetString("SewerPipes_LastSetup").Split('/');

        // Reads one angle per pipe, by index. For example, "90/0/180/" splits into 90, 0, 180 and
        // a trailing empty entry, which three pipes never read.
        for (int i = 0; i < CurrentPipes.Length; i++)
        {
            CurrentPipes[i].SetAngle(float.Parse(setups[i]));
        }
        // Passes false so that restoring a layout that is already solved does not play the finish
        // sound.
        CheckPipesLinkedUp(false);
    }

    private void FixedUpdate()
    {
        if (LinkedUp)
        {
            // Rotates the valve along negative z at 10 × 16 = 160 degrees per second while linked.
            _valve.transform.eulerAngles += -Vector3.forward * 10 * 16 * Time.deltaTime;
        }

        // _hasSaved makes the save happen only once, on the first step the controller reports
        // Exited.
        if (MicrogameController.Instance.CurrentGameState == GameState.Exited && !_hasSaved)
        {
            _hasSaved = true;
            SaveSetup();
        }
    }

    private void SaveSetup()
    {
        string setup = "";
        // Appends each angle followed by a slash, giving the format that LoadSetup splits.
        CurrentPipes.ForEach(x => setup += x.GetAngle() + "/");
        FileBasedPrefs.SetString("SewerPipes_LastSetup", setup);
    }

    public void CheckPipesLinkedUp(bool doSound = true)
    {
        // The recursive search fills checkedPipes through the ref. On success, SetLinkedUp puts
        // blood on whatever the search left in it.
        HashSet<MG_Pipes_Pipe> checkedPipes = new HashSet<MG_Pipes_Pipe>();

        if (_startPipe.CheckNeighbouringRecursiveUntil(_endPipe, ref checkedPipes))
        {
            if (doSound)
            {
                _snd.PlaySoundSimple("finish");
            }
            SetLinkedUp(true, checkedPipes);
        }
        else
        {
            SetLinkedUp(false, null);
        }
    }

    void SetLinkedUp(bool linked, HashSet<MG_Pipes_Pipe> pipesChecked)
    {
        LinkedUp = linked;

        // The undo sound plays only on a change from linked to unlinked, not on repeated unlinked
        // checks.
        if (_prevLinked && !linked)
        {
            _snd.PlaySoundSimple("undo");
        }

        if (linked)
        {
            pipesChecked.ForEach(x => x.SetBlood(true));
            _boiler.Shake(-1, -1);
        }
        else
        {
            // When unlinked, every pipe is cleared, not just the ones on the last path.
            CurrentPipes.ForEach(x => x.SetBlood(false));
            _boiler.Shake(0, -1);
        }
        _endPipe.SetBlood(linked);

        // The water level is only set when a WaterScript instance exists.
        if (WaterScript.Instance)
        {
            WaterScript.Instance.SetWaterLevelAfterMicroGame(linked ? 1 : 0);
        }

        _prevLinked = linked;
    }

    internal void DoCheckCor(MG_Pipes_Pipe from)
    {
        // Only one check waits at a time. A newer turn cancels the previous wait, so checks don't
        // stack.
        if (_checkCor != null)
        {
            StopCoroutine(_checkCor);
        }
        _checkCor = StartCoroutine(CheckLinkedWhenFullyTurnedCor(from));
    }

    IEnumerator CheckLinkedWhenFullyTurnedCor(MG_Pipes_Pipe from)
    {
        // Holds the search back until this pipe reports FullyTurned.
        yield return new WaitUntil(() => from.FullyTurned());
        CheckPipesLinkedUp();
        _checkCor = null;
    }

    private void PipeTurnSound()
    {
        _snd.PlaySoundSimple("turn");
    }
}
