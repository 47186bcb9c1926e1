/*
 * Runs a pipe puzzle: Start enables the first layout after Shuffle and collects its pipes, plus
 * the fixed start and end pipes. A turned pipe calls DoCheckCor, which waits until that pipe has
 * stopped turning and then searches for a connection from start to end. Once one exists, the path
 * fills with blood, the heart beats, the valve spins and the round is won.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MG_Pipes : MonoBehaviour
{
    public static MG_Pipes Instance;
    public MG_Pipes_Pipe[] CurrentPipes { get; set; }
    public bool LinkedUp { get; private set; }
    [SerializeField] private SoundManagerScript _snd;
    [SerializeField] private Transform[] _games;
    [SerializeField] private MG_Pipes_Pipe _startPipe;
    [SerializeField] private MG_Pipes_Pipe _endPipe;
    [SerializeField] private AnimatedScript _heart;
    [SerializeField] private Transform _valve;

    private Coroutine _checkCor;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        // Activates only the chosen layout, so only its pipes are collected below.
        Transform game = _games.Shuffle().First();
        game.gameObject.SetActive(true);
        List<MG_Pipes_Pipe> pipes = new List<MG_Pipes_Pipe>();
        pipes.AddRange(game.GetComponentsInChildren<MG_Pipes_Pipe>());
        foreach(MG_Pipes_Pipe pip in pipes)
        {
            pip.GetComponent<CursorObject>()._onClickDown.AddListener(PipeTurnSound);
        }
        pipes.Add(_startPipe);
        pipes.Add(_endPipe);
        CurrentPipes = pipes.ToArray();
    }

    private void FixedUpdate()
    {
        if (LinkedUp)
        {
            // Spins the valve at 160 degrees per second once the pipes are linked.
            _valve.transform.eulerAngles -= Vector3.forward * 160 * Time.deltaTime;
        }
    }

    public void CheckPipesLinkedUp()
    {
        HashSet<MG_Pipes_Pipe> path = new HashSet<MG_Pipes_Pipe>();
        // The search fills path with the pipes it connected through; the end pipe is marked
        // separately below.
        if (_startPipe.CheckNeighbouringRecursiveUntil(_endPipe, ref path))
        {
            LinkedUp = true;
            _heart.PlayAnimation("beat", true);
            _snd.PlaySoundSimple("finish");
            path.ForEach(x => x.SetBlood(true));
            _endPipe.SetBlood(true);
            MicrogameController.Instance.SetGameState(MicrogameController.GameState.Won, false, 1, 0);
        }
    }

    internal void DoCheckCor(MG_Pipes_Pipe from)
    {
        // Only the latest turn is checked: an earlier pending check is stopped before a new one
        // starts.
        if (_checkCor != null) StopCoroutine(_checkCor);
        _checkCor = StartCoroutine(CheckLinkedWhenFullyTurnedCor(from));
    }

    private IEnumerator CheckLinkedWhenFullyTurnedCor(MG_Pipes_Pipe from)
    {
        // Checks only after the rotation finishes, so a pipe caught mid-turn is not tested.
        yield return new WaitUntil(() => from.FullyTurned());
        CheckPipesLinkedUp();
        _checkCor = null;
    }
    private void PipeTurnSound()
    {
        _snd.PlaySoundSimple("turn");
    }
}
