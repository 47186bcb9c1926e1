/*
 * Plays cursor-driven microgames through the Game and Host helpers and checks that each ends in
 * the expected state. Each test starts a microgame with Game.Play, sometimes with a second number
 * that the BossRecipe theory passes as seed. It then clicks, drags or keeps the Mouse Click axis
 * held, runs the game until it is over, and asserts Won, Lost or Exited. Several tests read a
 * game's members by name through Build.Get to learn the answer a player would see, such as the
 * Simon sequence, the lock sizes or the puzzle spots. HoldUntilOver, WatchSimon, CountGhosts and
 * PullBone hold the input sequences that more than one test shares.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GamePlayer;
using UnityEngine;
using Xunit;
using GameState = MicrogameController.GameState;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class CursorMicrogamesStealToBossRecipeTests
{

    /// <summary>
    /// Puts the cursor on the target and sets Mouse Click to 1 without ever releasing it, so the
    /// click stays held while the game runs to its end with a limit of 4, and the final state is
    /// returned.
    /// </summary>
    private static GameState HoldUntilOver(Component target)
    {
        Game.MoveCursorTo(target);
        Game.Player.SetAxis("Mouse Click", 1);
        return Game.RunUntilOver(4);
    }

    [Fact]
    public void StealIsWonByHoldingTheClickInThePurseWhileSheLooksAway()
    {
        Game.Play(Microgames.Steal);
        Assert.Equal(GameState.Won, HoldUntilOver(Game.Find("Purse")));
    }

    [Fact]
    public void StealIsLostBySearchingWhenSheLooks()
    {
        Game.Play(Microgames.Steal);
        // Waits, with a limit of 4, until the woman's Alert child is active, so the held search of
        // the purse starts while she is looking.
        Host.RunUntil(() => Game.Find("Woman").Find("Alert").gameObject.activeSelf, 4);
        Assert.Equal(GameState.Lost, HoldUntilOver(Game.Find("Purse")));
    }

    [Fact]
    public void VirusIsWonByZappingEveryVirus()
    {
        Game.Play(Microgames.Virus);
        // The array is taken once, so only the viruses that exist at this point get clicked.
        foreach (MG_Virus_Enemy virus in Object.FindObjectsOfType<MG_Virus_Enemy>())
        {
            Game.Click(virus);
        }
        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
    }

    [Fact]
    public void MemoryIsWonByTurningThePairs()
    {
        Game.Play(Microgames.Memory);
        // Ordering by Type puts the two polaroids of each type next to each other, so consecutive
        // clicks turn over matching pairs: types A, B, A, B are clicked as A, A, B, B.
        foreach (Polaroid polaroid in Object.FindObjectsOfType<Polaroid>().OrderBy(x => x.Type))
        {
            Game.Click(polaroid);
        }
        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
    }

    /// <summary>
    /// Returns the sequence Simon just showed, after waiting for the skull to lose interaction and
    /// then regain it.
    /// </summary>
    private static List<SimonSkull> WatchSimon()
    {
        SimonSkull skull = Object.FindObjectOfType<SimonSkull>();
        // The first wait comes first because AllowInteraction could already be true before the
        // playback starts, which would let the second wait end at once.
        Host.RunUntil(() => !skull.AllowInteraction, 2);
        Host.RunUntil(() => skull.AllowInteraction, 8);
        // Reads MG_SimonSays's _sequence by name so the test knows which skulls to repeat.
        return Build.Get<List<SimonSkull>>(Object.FindObjectOfType<MG_SimonSays>(), "_sequence");
    }

    [Fact]
    public void SimonSaysIsWonByRepeatingBothRounds()
    {
        Game.Play(Microgames.SimonSays);
        for (int round = 0; round < 2; round++)
        {
            // Each round watches the new sequence before clicking it, and ToList copies the
            // returned list so the clicks iterate a snapshot of it.
            WatchSimon().ToList().ForEach(Game.Click);
        }
        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
    }

    [Fact]
    public void SimonSaysIsLostByAWrongSkull()
    {
        Game.Play(Microgames.SimonSays);
        SimonSkull first = WatchSimon()[0];
        // Any skull other than the first in the sequence counts as a wrong first click.
        Game.Click(Object.FindObjectsOfType<SimonSkull>().First(x => x != first));
        Assert.Equal(GameState.Lost, Game.RunUntilOver(1));
    }

    /// <summary>
    /// Clicks Plus once per distinct ghost plus extra and returns the end state, so extra 0 gives
    /// the right count and extra 1 gives one too many.
    /// </summary>
    private static GameState CountGhosts(int extra)
    {
        Game.Play(Microgames.GhostCounting);
        HashSet<MovingGhost> ghosts = new HashSet<MovingGhost>();
        Host.RunUntil(() =>
        {
            // UnionWith on a HashSet keeps each ghost once even though it is found again every
            // frame, so three ghosts seen over fifty frames still count 3.
            ghosts.UnionWith(Object.FindObjectsOfType<MovingGhost>());
            // Collecting stops once less than 1.4 of time remains, with a limit of 10, leaving the
            // rest of the game for the Plus clicks.
            return Game.Controller.GetRemainingTime() < 1.4f;
        }, 10);
        for (int i = 0; i < ghosts.Count + extra; i++)
        {
            Game.Click(Game.Find("Plus"));
        }
        return Game.RunUntilOver(3);
    }

    [Fact]
    public void GhostCountingIsWonByCountingTheGhosts() => Assert.Equal(GameState.Won, CountGhosts(0));

    [Fact]
    public void GhostCountingIsLostByAWrongCount() => Assert.Equal(GameState.Lost, CountGhosts(1));

    [Fact]
    public void LockIsWonByMatchingTheKeyToTheLock()
    {
        Game.Play(Microgames.Lock);
        MG_Lock game = Object.FindObjectOfType<MG_Lock>();
        // _fingerBits holds the key's bits and _lockParts the lock parts, paired by index.
        MG_Lock_FingerBit[] key = Build.Get<MG_Lock_FingerBit[]>(game, "_fingerBits"), parts = Build.Get<MG_Lock_FingerBit[]>(game, "_lockParts");
        for (int i = 0; i < key.Length; i++)
        {
            // Clicking a bit until its GetSize equals the lock part at the same index makes every
            // bit match before the padlock is tried.
            while (key[i].GetSize() != parts[i].GetSize())
            {
                Game.Click(key[i]);
            }
        }
        Game.Click(Game.Find("Padlock"));
        Assert.Equal(GameState.Won, Game.RunUntilOver(2));
    }

    [Fact]
    public void LockIsLostByTryingAKeyThatDoesNotMatch()
    {
        Game.Play(Microgames.Lock);
        // The padlock is clicked right after Play, without adjusting any key bit, which is
        // expected to be a mismatch.
        Game.Click(Game.Find("Padlock"));
        Assert.Equal(GameState.Lost, Game.RunUntilOver(2));
    }

    // Turns each pipe between the start pipe and the end pipe (the last two) until it opens onto the pipes before and after it.
    [Fact]
    public void PipesIsWonByLinkingTheStartToTheEnd()
    {
        Game.Play(Microgames.Pipes, 2);
        Game.LinkPipes(MG_Pipes.Instance.CurrentPipes);
        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
    }

    [Fact]
    public void SewerPipesLinkedAndLeftAreKeptForNextTime()
    {
        Game.Play(Microgames.SewerPipes);
        Game.LinkPipes(MG_SewerPipes.Instance.CurrentPipes);
        // Leaving through the return button ends as Exited instead of Won or Lost.
        Game.Click(Game.Controller.ReturnButton);
        Assert.Equal(GameState.Exited, Game.RunUntilOver(1));

        // A fresh Play shows that LinkedUp still being true means the linked pipes were kept from
        // the exited session.
        Game.Play(Microgames.SewerPipes());
        Assert.True(MG_SewerPipes.Instance.LinkedUp);
    }

    [Fact]
    public void PuzzleIsWonByPuttingThePiecesInTheirSpots()
    {
        Game.Play(Microgames.Puzzle, 3);
        foreach (PuzzlePiece spot in Object.FindObjectsOfType<PuzzlePiece>())
        {
            // Each PuzzlePiece is a spot whose _piece is the draggable CursorObject, and dragging
            // it to the spot's own x and y places it.
            Game.Drag(Build.Get<CursorObject>(spot, "_piece"), spot.transform.position.x, spot.transform.position.y);
        }
        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
    }

    // Holds the click on the bone and pulls it through the points (x, y, ...), waiting at each until the bone is there or placed.
    private static void PullBone(MG_SkeletonBoss_Piece bone, params float[] points)
    {
        Game.MoveCursorTo(bone);
        Game.Player.SetAxis("Mouse Click", 1);
        for (int i = 0; i < points.Length; i += 2)
        {
            Vector3 point = new Vector3(points[i], points[i + 1]);
            Game.MoveCursorTo(() => point);
            // The wait ends once the bone is deactivated or comes within 0.8 of the point, with a
            // limit of 2.
            Host.RunUntil(() => !bone.gameObject.activeSelf || Vector2.Distance(bone.transform.position, point) < 0.8f, 2);
        }
        // Releasing the click and stepping once lets the game register the release before the next
        // bone is pulled.
        Game.Player.SetAxis("Mouse Click", 0);
        Host.Step();
    }

    [Fact]
    public void SkeletonBossIsWonByPullingEachBoneIntoItsPlace()
    {
        Game.Play(Microgames.SkeletonBoss);
        foreach (MG_SkeletonBoss_Piece bone in Object.FindObjectsOfType<MG_SkeletonBoss_Piece>())
        {
            // The target is the _completeSprites renderer whose name equals the bone's name.
            Transform place = Build.Get<SpriteRenderer[]>(MG_SkeletonBoss.Instance, "_completeSprites").First(x => x.name == bone.name).transform;
            PullBone(bone, place.position.x, place.position.y);
        }
        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
        // Health still at 3 after the win shows no bone cost a life.
        Assert.Equal(3, Game.Controller.GetHealth());
    }

    [Fact]
    public void SkeletonBossIsLostByBumpingTheBonesIntoTheWalls()
    {
        Game.Play(Microgames.SkeletonBoss);
        // Pulls the bone back and forth five times between x -8.5 and -4 at y -2, so it bumps into
        // the walls on each pass.
        PullBone(Object.FindObjectOfType<MG_SkeletonBoss_Piece>(), -8.5f, -2, -4, -2, -8.5f, -2, -4, -2, -8.5f, -2);
        Assert.Equal(GameState.Lost, Game.RunUntilOver(1));
    }

    [Fact]
    public void InspectIsWonByTurningTheCluesSparkleToTheMagnifier()
    {
        // The message is set only for this Play and is cleared right after, so later tests start
        // with an empty one.
        MicrogameController.MicroGameMessage = "ring";
        Game.Play(Microgames.Inspect);
        MicrogameController.MicroGameMessage = "";
        Game.Player.SetAxis("Mouse Click", 1);
        Host.Step();
        // With the click held, a small leftward Mouse Horizontal of -0.1 is kept until the game is
        // won, and the Hand object must then be active.
        Game.Player.SetAxis("Mouse Horizontal", -0.1f);
        Assert.Equal(GameState.Won, Game.RunUntilOver(4));
        Assert.True(Game.Find("Hand").gameObject.activeSelf);
    }

    // Seed 13 rolls neither salt nor pepper: the recipe shown calls for salt.
    [Theory]
    [InlineData(5)]
    [InlineData(13)]
    public void BossRecipeIsWonByCookingTheRecipeShown(int seed)
    {
        Game.Play(Microgames.BossRecipe, seed);
        Game.Click(Game.Find("Faucet"));
        Game.Click(Game.Find("Stove"));
        // Each TextMeshPro text is treated as a recipe step, and a step that ends in a space plus
        // an ingredient's upper-case name picks that ingredient, so "CHOPPED ONION" matches an
        // object named Onion.
        foreach (string step in Object.FindObjectsOfType<TMPro.TextMeshPro>().Select(x => x.text))
        {
            MG_BossRecipe_Ingredient ingredient = Object.FindObjectsOfType<MG_BossRecipe_Ingredient>().FirstOrDefault(x => step.EndsWith(" " + x.name.ToUpper()));
            if (ingredient && step.Contains("CHOPPED"))
            {
                // Chopped ingredients go first to (-2, -2.5) for the knife, and are then dragged
                // to (3, -1) like the rest.
                Game.Drag(ingredient, -2, -2.5f);
                Game.Click(Game.Find("Knife"));
            }
            if (ingredient)
            {
                Game.Drag(ingredient, 3, -1);
            }
            // Salt and Pepper are clicked whenever the step contains SALT or PEPPER, whether or
            // not an ingredient matched.
            Array.FindAll(new[] { "Salt", "Pepper" }, x => step.Contains(x.ToUpper())).ToList().ForEach(x => Game.Click(Game.Find(x)));
        }
        Game.Click(Game.Find("Spoon"));
        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
    }

    [Fact]
    public void BossRecipeIsLostByStirringAnotherSoup()
    {
        Game.Play(Microgames.BossRecipe);
        // The spoon is clicked at once, without the faucet, stove or any ingredient.
        Game.Click(Game.Find("Spoon"));
        Assert.Equal(GameState.Lost, Game.RunUntilOver(1));
    }
}
