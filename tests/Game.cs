using System;
using System.Collections.Generic;
using System.Linq;
using GamePlayer;
using Melnero.MicroGames;
using Rewired;
using UnityEngine;
using Xunit;
using GameState = MicrogameController.GameState;

// What every test does first, and how a test plays a microgame: through MicrogameController.PlayMicroGame.
public static class Game
{
    public static Rewired.Player Player => ReInput.players.GetPlayer(0);

    public static MicrogameController Controller => MicrogameController.Instance;

    public static void Start()
    {
        // Resets the host first, then registers the scenes and builds the camera rig.
        Host.Reset();
        Scenes.Register();
        Scenes.CameraRig();
    }

    // Starts the microgame as the game does and runs until it is being played.
    public static MicroGame Play(MicroGame game)
    {
        // A new "Caller" object with a CameraTarget is made for each play.
        MicrogameController.PlayMicroGame(game, new GameObject("Caller").AddComponent<CameraTarget>());
        // Fails unless the controller exists and is busy within 1 second.
        Assert.True(Host.RunUntil(() => Controller && Controller.IsGameBusy(), 1));
        return game;
    }

    // Starts afresh with a seed for the random layout and plays the microgame the builder makes.
    public static void Play(Func<MicroGame> builder, int seed = 1)
    {
        Start();
        UnityEngine.Random.InitState(seed);
        Play(builder());
    }

    // Turns each pipe (clicking it) until it opens onto the pipe before and after it;
    // the pipes are the turning ones in order, then the start and the end.
    public static void LinkPipes(MG_Pipes_Pipe[] pipes)
    {
        // Reorders [turning..., start, end] to [start, turning..., end], so [a, b, S, E] becomes
        // [S, a, b, E] and each turning pipe has its neighbours at i - 1 and i + 1.
        List<MG_Pipes_Pipe> path = pipes.SkipLast(2).Prepend(pipes[^2]).Append(pipes[^1]).ToList();
        // A pipe opens onto another when one of its _directions points lies within 0.5 of it.
        bool Opens(MG_Pipes_Pipe pipe, MG_Pipes_Pipe to) => Build.Get<Transform[]>(pipe, "_directions").Any(d => Vector2.Distance(d.position, to.transform.position) < 0.5f);
        for (int i = 1; i < path.Count - 1; i++)
        {
            // Never ends if no turn opens a pipe both ways. Each click is followed by 0.3 seconds.
            while (!Opens(path[i], path[i - 1]) || !Opens(path[i], path[i + 1]))
            {
                Click(path[i]);
                Host.Run(0.3f);
            }
        }
    }

    /// <summary>
    /// GameObject.Find sees only active objects. A miss throws here.
    /// </summary>
    public static Transform Find(string name) => GameObject.Find(name).transform;

    // Runs until the microgame has ended (or maxSeconds passed) and gives its result.
    public static GameState RunUntilOver(float maxSeconds)
    {
        Host.RunUntil(() => !Controller.IsGameBusy(), maxSeconds);
        // Any logged error fails the test, even when the state is right.
        Assert.Empty(Host.Errors);
        return Controller.CurrentGameState;
    }

    // Moves the cursor as a mouse does (the "Mouse Horizontal"/"Mouse Vertical" axes) onto the target's position, following it.
    public static void MoveCursorTo(Func<Vector3> target, float maxSeconds = 3)
    {
        Transform cursor = Controller.Cursor.transform;
        bool reached = Host.RunUntil(() =>
        {
            // At most 0.25 per frame on each mouse axis. The target is read every frame, so a
            // moving target is followed.
            Vector2 delta = Vector2.ClampMagnitude(target() - cursor.position, 0.25f);
            Player.SetAxis("Mouse Horizontal", delta.x);
            Player.SetAxis("Mouse Vertical", delta.y);
            return delta.magnitude < 0.02f;
        }, maxSeconds);
        // Zeroing the axes stops the cursor where it reached.
        Player.SetAxis("Mouse Horizontal", 0);
        Player.SetAxis("Mouse Vertical", 0);
        Assert.True(reached, "the cursor did not reach " + target());
    }

    public static void MoveCursorTo(Component target) => MoveCursorTo(() => target.transform.position);

    public static void MoveCursorTo(float x, float y) => MoveCursorTo(() => new Vector3(x, y));

    // Moves onto the target and clicks (down, then up the next frame).
    public static void Click(Component target)
    {
        MoveCursorTo(target);
        Player.Press("Mouse Click");
        Host.Run(0.04f);
    }

    // Holds the click on the target, moves through the points (x, y, x, y, ...) and lets go.
    public static void Drag(Component target, params float[] points)
    {
        MoveCursorTo(target);
        Hold(points);
    }

    // Holds the click where the cursor is, moves through the points, rests and lets go.
    public static void Hold(params float[] points)
    {
        Player.SetAxis("Mouse Click", 1);
        // One frame with the click held at the target before moving.
        Host.Step();
        for (int i = 0; i < points.Length; i += 2)
        {
            MoveCursorTo(points[i], points[i + 1]);
        }
        // Rests 0.3 seconds at the last point before letting go.
        Host.Run(0.3f);
        Player.SetAxis("Mouse Click", 0);
        Host.Run(0.04f);
    }
}
