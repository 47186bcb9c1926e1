using System.Linq;
using GamePlayer;
using UnityEngine;
using Xunit;
using GameState = MicrogameController.GameState;

public class MoverMicrogamesTests
{
    private static Rewired.Player Player => Game.Player;

    // Steers a moved object toward a point with the Move axes, as a player would.
    private static void MoveTo(Transform mover, Vector3 to, float maxSeconds = 3)
    {
        Host.RunUntil(() =>
        {
            Vector3 d = to - mover.position;
            Player.SetAxis("Move Horizontal", Mathf.Clamp(d.x * 4, -1, 1));
            Player.SetAxis("Move Vertical", Mathf.Clamp(d.y * 4, -1, 1));
            return ((Vector2)d).magnitude < 0.05f || !Game.Controller.IsGameBusy();
        }, maxSeconds);
        Player.SetAxis("Move Horizontal", 0);
        Player.SetAxis("Move Vertical", 0);
    }

    private static GameObject Find(string name) => Game.Controller.CurrentMicroGameObject.GetComponentsInChildren<Transform>(true).First(x => x.name == name).gameObject;

    private static GameState CutWire(bool indicated)
    {
        Game.Start();
        Game.Play(Microgames.Defuse());
        Transform cutter = Find("Cutter").transform;
        int wire = Enumerable.Range(0, 3).First(i => Find("Indicator " + i).activeSelf == indicated);
        float x = Find("Wire " + wire).transform.position.x;
        MoveTo(cutter, new Vector3(x, -3));
        MoveTo(cutter, new Vector3(x, 0));
        return Game.RunUntilOver(2);
    }

    [Fact]
    public void DefuseIsWonByCuttingTheIndicatedWire()
    {
        Assert.Equal(GameState.Won, CutWire(true));
    }

    [Fact]
    public void DefuseIsLostByCuttingAnotherWire()
    {
        Assert.Equal(GameState.Lost, CutWire(false));
        Assert.True(Host.RunUntil(() => Find("Explosion").activeSelf, 1));
    }
}
