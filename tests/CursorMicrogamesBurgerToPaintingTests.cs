/*
 * Plays cursor microgames end to end through the static Game and Host helpers. Each test starts a
 * microgame with Game.Play, calling Game.Start first where it must change the set-up before
 * playing. It then drives the game with simulated cursor moves, clicks, holds and drags. Finally
 * it checks the GameState that Game.RunUntilOver returns, or the scene and textures the game
 * leaves. Several tests read the answer back from the running game rather than using fixed
 * positions: the clipboard preview, the mummy's Index, the equation's sign and target, and the
 * monitor's target fields.
 */
using System;
using System.IO;
using System.Linq;
using GamePlayer;
using Melnero.MicroGames;
using TMPro;
using UnityEngine;
using Xunit;
using GameState = MicrogameController.GameState;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class CursorMicrogamesBurgerToPaintingTests
{

    [Fact]
    public void TheCursorAlsoMovesWithTheMoveAxesAndStopsAtTheScreenEdge()
    {
        Game.Play(Microgames.Differences);
        Transform cursor = Game.Controller.Cursor.transform;
        // With the axis held at 1, half a second must move the cursor right but not yet to the
        // edge. Two more seconds must leave it at exactly x = 8.5 with y and z 0, so the edge
        // clamp, not the run time, decides where it ends.
        Game.Player.SetAxis("Move Horizontal", 1);
        Host.Run(0.5f);
        Assert.InRange(cursor.position.x, 1, 8);
        Host.Run(2);
        Assert.Equal(new Vector3(8.5f, 0), cursor.position);
    }

    [Fact]
    public void BurgerIsWonByStackingThePiecesShownOnTheClipboard()
    {
        Game.Play(Microgames.Burger);
        // Clicks, in the preview's child order, the piece whose name equals each preview sprite's
        // name, so the stack is built in the clipboard's order.
        foreach (Transform shown in Game.Find("Preview"))
        {
            Game.Click(Game.Find(shown.GetComponent<SpriteRenderer>().sprite.name));
        }
        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
    }

    [Fact]
    public void BurgerIsLostByAPieceOutOfOrder()
    {
        Game.Play(Microgames.Burger);
        // Clicking Top as the very first piece must lose the game.
        Game.Click(Game.Find("Top"));
        Assert.Equal(GameState.Lost, Game.RunUntilOver(1));
    }

    [Fact]
    public void ChalkIsWonByTracingTheOutline()
    {
        Game.Play(Microgames.Chalk);
        // Starting at (-1.5, -1), the hold passes through the other three corners and back to the
        // start. This traces a closed 3 by 2 rectangle centred on the origin.
        Game.MoveCursorTo(-1.5f, -1);
        Game.Hold(1.5f, -1, 1.5f, 1, -1.5f, 1, -1.5f, -1);
        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
    }

    [Fact]
    public void ChalkIsLostByDrawingOffTheOutline()
    {
        Game.Play(Microgames.Chalk);
        // This stroke runs from (-3, 2) to (-3, -2), wholly left of the rectangle traced in the
        // winning test.
        Game.MoveCursorTo(-3, 2);
        Game.Hold(-3, -2);
        Assert.Equal(GameState.Lost, Game.RunUntilOver(1));
    }

    [Fact]
    public void ChalkShowsTheBodyPartOfEachCollectedCruiseClueOnly()
    {
        Game.Start();
        // The clue is set after Game.Start and before the microgame is played. Only apron is set,
        // so its body part must exist and the ticket's must not.
        MainCameraScript.Instance.GameInfo.SetClue("apron", true);
        Game.Play(Microgames.Chalk());
        Assert.True(GameObject.Find("apron"));
        Assert.False(GameObject.Find("ticket"));
    }

    private static void DropMummy(bool onItsCoffin)
    {
        Game.Play(Microgames.Coffin);
        MG_Coffin_Mummy mummy = Object.FindObjectOfType<MG_Coffin_Mummy>();
        // With onItsCoffin true this takes the first coffin whose Index equals the mummy's; with
        // false, the first whose Index differs. First throws if no coffin fits.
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
        Game.Play(Microgames.Differences);
        // Clicks each CursorObject the scene holds, once each.
        foreach (CursorObject spot in Object.FindObjectsOfType<CursorObject>())
        {
            Game.Click(spot);
        }
        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
    }

    private static void SolveEquation(bool right)
    {
        Game.Play(Microgames.Equation, 3);
        bool plus = Game.Find("Sign Text").GetComponent<TMP_Text>().text == "+";
        int target = int.Parse(Game.Find("Target Number").GetComponent<TMP_Text>().text);
        // Worked values for the plus sign: target 12 gives a = 9 and b = 3, and target 5 gives a =
        // 5 and b = 0. For the minus sign: target 4 gives a = 4 and b = 0, and target -3 gives a =
        // 0 and b = 3.
        int a = plus ? Math.Min(9, target) : Math.Max(target, 0), b = plus ? target - a : a - target;
        NumberBlock[] blocks = Object.FindObjectsOfType<NumberBlock>();
        Game.Drag(blocks.First(x => x.Number == a), -2, 1);
        // a goes to the left slot at (-2, 1) and the second block to the right slot at (2, 1). For
        // a loss, any number other than a and b works, since only b makes a plus or minus it equal
        // the target.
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
        Game.Play(Microgames.Footsteps);
        // Sweeps the wiper right along y = -0.5, up to y = 0.3, then back left: two passes across
        // the floor.
        Game.Drag(Game.Find("Wiper"), -1, -0.5f, 1, -0.5f, 1, 0.3f, -1, 0.3f);
        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
    }

    // The wiper set (as a prefab may be) to show a drag colour while it is dragged.
    [Fact]
    public void ADraggedObjectGoesBackToItsColourWhenLetGo()
    {
        Game.Start();
        MicroGame footsteps = Microgames.Footsteps();
        CursorObject wiper = footsteps.Prefab.transform.Find("Wiper").GetComponent<CursorObject>();
        // The prefab is changed by private field name through Build.Set before Play, so the wiper
        // spawned from it carries the drag colour.
        Build.Set(wiper, "_useDragColor", true);
        Build.Set(wiper, "_dragColor", Color.red);
        Game.Play(footsteps);
        Game.Drag(Game.Find("Wiper"), 3, -3);
        Host.Run(1);
        // Red has a green channel of 0, so green back at 1 (to two decimal places) a second after
        // the drag shows the original colour was restored.
        Assert.Equal(1, Game.Find("Wiper").GetComponent<SpriteRenderer>().color.g, 2);
    }

    [Fact]
    public void FootstepsWipesOnlyUnderTheWiperAtTheFloorsEdge()
    {
        Game.Play(Microgames.Footsteps);
        Game.Drag(Game.Find("Wiper"), -2, 0);
        Texture2D floor = Game.Find("Footprints").GetComponent<SpriteRenderer>().sprite.texture;
        // After a single drag to (-2, 0), pixel (10, 50) must be cleared while pixel (190, 50)
        // must stay uncleared.
        Assert.Equal(Color.clear, floor.GetPixel(10, 50));
        Assert.NotEqual(Color.clear, floor.GetPixel(190, 50));
    }

    [Fact]
    public void ForestPapersIsWonByTakingTheNoteFromEachTrunk()
    {
        Game.Play(Microgames.ForestPapers);
        for (int i = 0; i < 3; i++)
        {
            // The scene is searched again each round, so every click goes to whichever
            // CursorObject is clickable at that moment.
            Game.Click(Object.FindObjectsOfType<CursorObject>().First(x => x.IsClickable));
        }
        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
    }

    [Fact]
    public void HeartMonitorIsWonByMatchingBothFadersToTheTargetLine()
    {
        Game.Play(Microgames.HeartMonitor);
        MG_Heart_Monitor monitor = Object.FindObjectOfType<MG_Heart_Monitor>();
        foreach ((string fader, string target) in new[] { ("Frequency Fader", "_targetFreq"), ("Amplitude Fader", "_targetAmpl") })
        {
            Vector3 p = Game.Find(fader).position;
            // The knob's y is p.y - 2 + 4 * target. A target of 0 puts it 2 below the fader's
            // position, 1 puts it 2 above, and 0.25 gives p.y - 1.
            Game.Drag(Game.Find(fader).Find("Knob"), p.x, p.y - 2 + 4 * Build.Get<float>(monitor, target));
        }
        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
    }

    [Fact]
    public void PaintingClearedStaysClearWhenPaintedOn()
    {
        Game.Play(Microgames.Painting);
        Game.MoveCursorTo(-3, 0);
        Game.Hold(-1, 0);
        Game.Click(Game.Find("Clear"));
        Game.MoveCursorTo(-3, 1.5f);
        Game.Hold(-1, 1.5f);
        Texture2D painting = Game.Find("Canvas").GetComponent<SpriteRenderer>().sprite.texture;
        // The test reads (50, 50) as the spot of the cleared stroke and (50, 80) as the later one.
        // The first must be transparent white and the second painted black.
        Assert.Equal(new Color(1, 1, 1, 0), painting.GetPixel(50, 50));
        Assert.Equal(Color.black, painting.GetPixel(50, 80));
    }

    [Fact]
    public void PaintingIsSavedAndLoadedBack()
    {
        Game.Play(Microgames.Painting);
        Game.Click(Game.Find("Colour 1"));
        Game.MoveCursorTo(-3, 0);
        Game.Hold(-1, 0);
        Game.Click(Game.Find("Save"));
        Game.Click(Game.Controller.ReturnButton);
        // Leaving through the return button must end the game as Exited, neither won nor lost.
        Assert.Equal(GameState.Exited, Game.RunUntilOver(1));
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Painting.png")));

        // A second Play must load the saved PNG. The Colour 1 stroke reads back red, and unpainted
        // canvas reads opaque white rather than the transparent white a cleared canvas shows.
        Game.Play(Microgames.Painting());
        Texture2D painting = Game.Find("Canvas").GetComponent<SpriteRenderer>().sprite.texture;
        Assert.Equal(Color.red, painting.GetPixel(50, 50));
        Assert.Equal(Color.white, painting.GetPixel(50, 80));
        // Host.Errors must still be empty after both the save and the reload.
        Assert.Empty(Host.Errors);
    }
}
