using System;
using System.IO;
using System.Linq;
using GamePlayer;
using TMPro;
using UnityEngine;
using Xunit;
using GameState = MicrogameController.GameState;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class CursorMicrogamesTests
{
    private static Transform Find(string name) => GameObject.Find(name).transform;

    private static void Play(Func<Melnero.MicroGames.MicroGame> game, int seed = 1)
    {
        Game.Start();
        Random.InitState(seed);
        Game.Play(game());
    }

    [Fact]
    public void TheCursorAlsoMovesWithTheMoveAxesAndStopsAtTheScreenEdge()
    {
        Play(Microgames.Differences);
        Transform cursor = Game.Controller.Cursor.transform;
        Game.Player.SetAxis("Move Horizontal", 1);
        Host.Run(0.5f);
        Assert.InRange(cursor.position.x, 1, 8);
        Host.Run(2);
        Assert.Equal(new Vector3(8.5f, 0), cursor.position);
    }

    [Fact]
    public void BurgerIsWonByStackingThePiecesShownOnTheClipboard()
    {
        Play(Microgames.Burger);
        foreach (Transform shown in Find("Preview"))
        {
            Game.Click(Find(shown.GetComponent<SpriteRenderer>().sprite.name));
        }
        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
    }

    [Fact]
    public void BurgerIsLostByAPieceOutOfOrder()
    {
        Play(Microgames.Burger);
        Game.Click(Find("Top"));
        Assert.Equal(GameState.Lost, Game.RunUntilOver(1));
    }

    [Fact]
    public void ChalkIsWonByTracingTheOutline()
    {
        Play(Microgames.Chalk);
        Game.MoveCursorTo(-1.5f, -1);
        Game.Hold(1.5f, -1, 1.5f, 1, -1.5f, 1, -1.5f, -1);
        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
    }

    [Fact]
    public void ChalkIsLostByDrawingOffTheOutline()
    {
        Play(Microgames.Chalk);
        Game.MoveCursorTo(-3, 2);
        Game.Hold(-3, -2);
        Assert.Equal(GameState.Lost, Game.RunUntilOver(1));
    }

    private static void DropMummy(bool onItsCoffin)
    {
        Play(Microgames.Coffin);
        MG_Coffin_Mummy mummy = Object.FindObjectOfType<MG_Coffin_Mummy>();
        Vector3 coffin = Object.FindObjectsOfType<MG_Coffin_Coffin>().First(c => (c.Index == mummy.Index) == onItsCoffin).transform.position;
        Game.Drag(mummy, coffin.x, coffin.y);
    }

    [Fact]
    public void CoffinIsWonByDroppingTheMummyOnItsCoffin()
    {
        DropMummy(true);
        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
    }

    [Fact]
    public void CoffinIsLostByDroppingTheMummyOnAnotherCoffin()
    {
        DropMummy(false);
        Assert.Equal(GameState.Lost, Game.RunUntilOver(1));
    }

    [Fact]
    public void DifferencesIsWonByClickingEveryDifference()
    {
        Play(Microgames.Differences);
        foreach (CursorObject spot in Object.FindObjectsOfType<CursorObject>())
        {
            Game.Click(spot);
        }
        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
    }

    private static void SolveEquation(bool right)
    {
        Play(Microgames.Equation, 3);
        bool plus = Find("Sign Text").GetComponent<TMP_Text>().text == "+";
        int target = int.Parse(Find("Target Number").GetComponent<TMP_Text>().text);
        int a = plus ? Math.Min(9, target) : Math.Max(target, 0), b = plus ? target - a : a - target;
        NumberBlock[] blocks = Object.FindObjectsOfType<NumberBlock>();
        Game.Drag(blocks.First(x => x.Number == a), -2, 1);
        Game.Drag(blocks.First(x => right ? x.Number == b : x.Number != b && x.Number != a), 2, 1);
    }

    [Fact]
    public void EquationIsWonByDroppingTwoNumbersThatGiveTheResult()
    {
        SolveEquation(true);
        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
    }

    [Fact]
    public void EquationIsLostByAWrongResult()
    {
        SolveEquation(false);
        Assert.Equal(GameState.Lost, Game.RunUntilOver(1));
    }

    [Fact]
    public void FootstepsIsWonByWipingTheFloor()
    {
        Play(Microgames.Footsteps);
        Game.Drag(Find("Wiper"), -1, -0.5f, 1, -0.5f, 1, 0.3f, -1, 0.3f);
        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
    }

    [Fact]
    public void ForestPapersIsWonByTakingTheNoteFromEachTrunk()
    {
        Play(Microgames.ForestPapers);
        for (int i = 0; i < 3; i++)
        {
            Game.Click(Object.FindObjectsOfType<CursorObject>().First(x => x.IsClickable));
        }
        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
    }

    [Fact]
    public void HeartMonitorIsWonByMatchingBothFadersToTheTargetLine()
    {
        Play(Microgames.HeartMonitor);
        MG_Heart_Monitor monitor = Object.FindObjectOfType<MG_Heart_Monitor>();
        foreach ((string fader, string target) in new[] { ("Frequency Fader", "_targetFreq"), ("Amplitude Fader", "_targetAmpl") })
        {
            Vector3 p = Find(fader).position;
            Game.Drag(Find(fader).Find("Knob"), p.x, p.y - 2 + 4 * Build.Get<float>(monitor, target));
        }
        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
    }

    [Fact]
    public void PaintingIsSavedAndLoadedBack()
    {
        Play(Microgames.Painting);
        Game.Click(Find("Colour 1"));
        Game.MoveCursorTo(-3, 0);
        Game.Hold(-1, 0);
        Game.Click(Find("Save"));
        Game.Click(Game.Controller.ReturnButton);
        Assert.Equal(GameState.Exited, Game.RunUntilOver(1));
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Painting.png")));

        Game.Play(Microgames.Painting());
        Texture2D painting = Find("Canvas").GetComponent<SpriteRenderer>().sprite.texture;
        Assert.Equal(Color.red, painting.GetPixel(50, 50));
        Assert.Equal(Color.white, painting.GetPixel(50, 80));
        Assert.Empty(Host.Errors);
    }
}
