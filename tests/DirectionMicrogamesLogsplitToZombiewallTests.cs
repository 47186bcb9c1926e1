/*
 * Drives more direction microgames with axis input on Game.Player and checks their end states.
 * Some tests also check side effects: health, a saved prefs counter, label text, a playing sound
 * and signature pixels. Tap sets an axis for exactly one Host step and then zeroes it, so repeated
 * taps read as separate presses. Find searches the current microgame's children, inactive ones
 * included. The NosferatuBoss tests share DrawnCard, which waits for the highlighted card, and
 * DropOn, which steps that card across the stacks ordered by x and drops it, optionally holding
 * down first. Microwave reads its mm:ss labels through Seconds.
 */
using System.Linq;
using GamePlayer;
using UnityEngine;
using Xunit;
using GameState = MicrogameController.GameState;

public class DirectionMicrogamesLogsplitToZombiewallTests
{
    private static Rewired.Player Player => Game.Player;

    private static void Tap(string axis, float value)
    {
        Player.SetAxis(axis, value);
        Host.Step();
        Player.SetAxis(axis, 0);
    }

    /// <summary>
    /// Generic over the component type; includeInactive true also searches disabled children, and
    /// First throws if no name matches.
    /// </summary>
    private static T Find<T>(string name) where T : Component
    {
        return Game.Controller.CurrentMicroGameObject.GetComponentsInChildren<T>(true).First(x => x.name == name);
    }

    /// <summary>
    /// Parses an mm:ss label into seconds, so "1:30" gives 90. Text without a colon throws
    /// IndexOutOfRangeException at time[1], and int.Parse throws on non-numeric parts.
    /// </summary>
    private static int Seconds(string text)
    {
        string[] time = Find<TMPro.TMP_Text>(text).text.Split(':');
        return int.Parse(time[0]) * 60 + int.Parse(time[1]);
    }

    [Fact]
    public void LogsplitIsWonByChoppingUntilTheLogSplits()
    {
        Game.Start();
        Game.Play(Microgames.Logsplit());
        // At most 5 chops of 0.4 down and 0.4 up, stopping early once the game is no longer busy.
        for (int i = 0; i < 5 && Game.Controller.IsGameBusy(); i++)
        {
            Player.SetAxis("Move Vertical", -1);
            Host.Run(0.4f);
            Player.SetAxis("Move Vertical", 1);
            Host.Run(0.4f);
        }
        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
    }

    [Fact]
    public void MeatGrinderIsWonByCrankingUpRightDownLeft()
    {
        Game.Start();
        Game.Play(Microgames.MeatGrinder());
        // Each turn taps up, right, down and left once, one step each, for three full cranks.
        for (int turn = 0; turn < 3; turn++)
        {
            Tap("Move Vertical", 1);
            Tap("Move Horizontal", 1);
            Tap("Move Vertical", -1);
            Tap("Move Horizontal", -1);
        }
        Assert.Equal(GameState.Won, Game.RunUntilOver(0.1f));
    }

    [Fact]
    public void MicrowaveIsWonBySettingTheRecipesTime()
    {
        Game.Start();
        Game.Play(Microgames.Microwave());
        int target = Seconds("Recipe Text");
        Player.SetAxis("Move Horizontal", 1);
        // Holds right until the timer reaches or passes the recipe time, with a limit of 3. Left
        // is then tapped every 0.1 while the timer is still over, so a target of 45 and a timer at
        // 50 keep tapping until it reads 45 or less.
        Host.RunUntil(() => Seconds("Timer Text") >= target, 3);
        Player.SetAxis("Move Horizontal", 0);
        while (Seconds("Timer Text") > target)
        {
            Tap("Move Horizontal", -1);
            Host.Run(0.1f);
        }
        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
    }

    private static MG_NosferatuBoss_Card DrawnCard()
    {
        // Asserts a highlighted card appears within 2 and returns the first highlighted one.
        Assert.True(Host.RunUntil(() => Object.FindObjectsOfType<MG_NosferatuBoss_Card>().Any(x => x.Highlighted), 2));
        return Object.FindObjectsOfType<MG_NosferatuBoss_Card>().First(x => x.Highlighted);
    }

    // Moves the drawn card from its stack to stack `to` (stacks counted from the left) and drops it, holding down `hold` seconds.
    private static void DropOn(MG_NosferatuBoss_Card card, int to, float hold = 0)
    {
        // Sorting by x makes index 0 the leftmost stack, matching the `to` argument.
        MG_NosferatuBoss_Stack[] stacks = Object.FindObjectsOfType<MG_NosferatuBoss_Stack>().OrderBy(x => x.transform.position.x).ToArray();
        // Moves one tap per stack from the card's current stack index toward `to`, with the sign
        // giving the direction. From 0 to 2 taps right twice, and from 3 to 1 taps left twice.
        for (int i = System.Array.IndexOf(stacks, card.Stack); i != to; i += System.Math.Sign(to - i))
        {
            Tap("Move Horizontal", System.Math.Sign(to - i));
            Host.Step();
        }
        // Down is held for `hold`, then tapped once more and followed by a step to drop the card.
        Player.SetAxis("Move Vertical", -1);
        Host.Run(hold);
        Tap("Move Vertical", -1);
        Host.Step();
    }

    [Fact]
    public void NosferatuBossIsWonBySortingEveryCardByItsFirstLetter()
    {
        Game.Start();
        Game.Play(Microgames.NosferatuBoss());
        // letters records each new first letter in order of first sight, so a letter's index is
        // its stack: cards B, A, B go to stacks 0, 1, 0.
        string letters = "";
        for (int n = 0; n < 6; n++)
        {
            MG_NosferatuBoss_Card card = DrawnCard();
            int stack = letters.IndexOf(card.Sprite.name[0]);
            if (stack < 0)
            {
                stack = letters.Length;
                letters += card.Sprite.name[0];
            }
            DropOn(card, stack);
        }
        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
        // Health 3 at the end shows no drop cost a life.
        Assert.Equal(3, Game.Controller.GetHealth());
    }

    [Fact]
    public void NosferatuBossIsLostWhenCardsAreDroppedOnAnotherLettersStack()
    {
        Game.Start();
        Game.Play(Microgames.NosferatuBoss());
        MG_NosferatuBoss_Card first = DrawnCard();
        DropOn(first, 0);
        MG_NosferatuBoss_Card card = DrawnCard();
        // wrong is stack 1 when the second card shares the first card's letter, and stack 0,
        // holding the first card, when it does not.
        int wrong = card.Sprite.name[0] == first.Sprite.name[0] ? 1 : 0;
        // DropOn is repeated three times with the same card reference and stack, and the game must
        // then be lost within 0.1.
        for (int n = 0; n < 3; n++)
        {
            DropOn(card, wrong);
        }
        Assert.Equal(GameState.Lost, Game.RunUntilOver(0.1f));
    }

    [Fact]
    public void NosferatuBossTakesOneLifeForADropHeldOnAnotherLettersStack()
    {
        Game.Start();
        Game.Play(Microgames.NosferatuBoss());
        MG_NosferatuBoss_Card first = DrawnCard();
        DropOn(first, 0);
        MG_NosferatuBoss_Card card = DrawnCard();
        // Uses the same stack choice as above but holds down 0.3 before the drop, which must take
        // health from 3 to 2.
        DropOn(card, card.Sprite.name[0] == first.Sprite.name[0] ? 1 : 0, 0.3f);
        Assert.Equal(2, Game.Controller.GetHealth());
    }

    [Fact]
    public void OctopusIsWonByCuttingTentaclesOnBothSides()
    {
        Game.Start();
        Game.Play(Microgames.Octopus());
        Host.Run(0.2f);
        for (int i = 0; i < 4; i++)
        {
            // Alternates right and left taps, each followed by a down tap to cut, for four cuts.
            Tap("Move Horizontal", i % 2 == 0 ? 1 : -1);
            Host.Run(0.8f);
            Tap("Move Vertical", -1);
            Host.Run(0.3f);
        }
        Assert.Equal(GameState.Won, Game.RunUntilOver(0.1f));
    }

    [Fact]
    public void RaiseDeskIsWonByThrowingPlanksWhenTheHandIsLevelWithTheDesk()
    {
        Game.Start();
        Game.Play(Microgames.RaiseDesk());
        Transform hand = Find<Transform>("Hand Pivot");
        for (int i = 0; i < 3; i++)
        {
            // Before each throw, waits until the hand pivot drops below y -2, with a limit of 2.
            Host.RunUntil(() => hand.position.y < -2, 2);
            Tap("Move Horizontal", -1);
            Host.Run(0.2f);
        }
        Assert.Equal(GameState.Won, Game.RunUntilOver(0.5f));
        // ConsecRaiseDeskWins reads 1 after this win and -1 after the loss below.
        Assert.Equal(1, FileBasedPrefs.GetInt("ConsecRaiseDeskWins"));
    }

    [Fact]
    public void RaiseDeskIsLostWhenAPlankMissesTheDesk()
    {
        Game.Start();
        Game.Play(Microgames.RaiseDesk());
        // Throws at once, before the hand is level with the desk.
        Tap("Move Horizontal", -1);
        Assert.Equal(GameState.Lost, Game.RunUntilOver(0.5f));
        Assert.Equal(-1, FileBasedPrefs.GetInt("ConsecRaiseDeskWins"));
    }

    [Fact]
    public void RatIsWonByTurningItsSpotsThroughTheFlame()
    {
        Game.Start();
        Game.Play(Microgames.Rat());
        Player.SetAxis("Move Vertical", 1);
        Assert.Equal(GameState.Won, Game.RunUntilOver(5));
    }

    [Fact]
    public void SawIsWonBySawingBackAndForth()
    {
        Game.Start();
        Game.Play(Microgames.Saw());
        Host.Run(0.5f);
        for (int i = 0; i < 12; i++)
        {
            // i % 2 * 2 - 1 gives -1 for even i and 1 for odd i, so the saw alternates down and up
            // every 0.1 for 12 strokes.
            Player.SetAxis("Move Vertical", i % 2 * 2 - 1);
            Host.Run(0.1f);
        }
        Assert.Equal(GameState.Won, Game.RunUntilOver(0.1f));
    }

    [Fact]
    public void SawPopsNoHeadForAStrokeAfterTimeOut()
    {
        Game.Start();
        Game.Play(Microgames.Saw());
        Assert.Equal(GameState.Lost, Game.RunUntilOver(6));
        // A stroke after the timeout loss must not start the headpop sound.
        Tap("Move Vertical", 1);
        Host.Run(0.1f);
        Assert.False(Find<AudioSource>("headpop").isPlaying);
    }

    [Fact]
    public void SigningIsWonAtTimeOutWithTheSignatureInked()
    {
        Game.Start();
        Game.Play(Microgames.Signing());
        Player.SetAxis("Move Horizontal", 1);
        Host.Run(1);
        Player.SetAxis("Move Vertical", 1);
        Assert.Equal(GameState.Won, Game.RunUntilOver(5));
        // More than 4000 pixels with alpha above 0 in the signature's texture show that enough ink
        // was drawn.
        Assert.True(Find<SpriteRenderer>("Signature").sprite.texture.GetPixels().Count(x => x.a > 0) > 4000);
    }

    [Fact]
    public void SkewerIsWonByStabbingThreeEyeballs()
    {
        Game.Start();
        Game.Play(Microgames.Skewer());
        Host.Step();
        Transform skewer = Find<Transform>("Skewer");
        // Eyeballs are taken left to right. For each, the skewer moves toward its x until within
        // 0.25, with a limit of 3, rests 0.2, and stabs with a down tap.
        foreach (MG_Eyeball eyeball in Object.FindObjectsOfType<MG_Eyeball>().OrderBy(x => x.transform.position.x))
        {
            float x = eyeball.transform.position.x;
            Player.SetAxis("Move Horizontal", System.Math.Sign(x - skewer.position.x));
            Host.RunUntil(() => System.Math.Abs(x - skewer.position.x) < 0.25f, 3);
            Player.SetAxis("Move Horizontal", 0);
            Host.Run(0.2f);
            Tap("Move Vertical", -1);
            Host.Run(0.3f);
        }
        Assert.Equal(GameState.Won, Game.RunUntilOver(0.1f));
    }

    // Stamps the next form and pushes it to its side (red right, green left) or, not correctly, to the other.
    private static void StampAndFile(int form, bool correctly)
    {
        Tap("Move Vertical", -1);
        Host.Step();
        // Red == correctly picks right: a red form filed correctly or a green one filed wrongly
        // goes right (1), and the other two cases go left (-1).
        Tap("Move Horizontal", Find<MG_Taxes_Form>("Form " + form).Red == correctly ? 1 : -1);
        Host.Run(0.2f);
    }

    [Fact]
    public void TaxesIsWonByFilingEachFormBySideOfItsStamp()
    {
        Game.Start();
        Game.Play(Microgames.Taxes());
        Host.Run(0.5f);
        for (int i = 0; i < 3; i++)
        {
            StampAndFile(i, true);
        }
        Assert.Equal(GameState.Won, Game.RunUntilOver(0.1f));
    }

    [Fact]
    public void TaxesIsLostWhenAFormIsFiledOnTheWrongSide()
    {
        Game.Start();
        Game.Play(Microgames.Taxes());
        Host.Run(0.5f);
        StampAndFile(0, false);
        Assert.Equal(GameState.Lost, Game.RunUntilOver(0.1f));
    }

    [Theory]
    [InlineData("", "A GENTLE PUSH")]
    [InlineData("pushhard", "POWERFUL PUSHING")]
    public void TrolleyIsWonByPumpingUntilThePushIsCharged(string message, string text)
    {
        Game.Start();
        // The message is set only around Play and cleared before the asserts, so later tests start
        // with an empty one.
        MicrogameController.MicroGameMessage = message;
        Game.Play(Microgames.Trolley());
        // Presses up to 40 times, 0.1 apart, while the game is busy.
        for (int i = 0; i < 40 && Game.Controller.IsGameBusy(); i++)
        {
            Player.Press("Move Horizontal");
            Host.Run(0.1f);
        }
        MicrogameController.MicroGameMessage = "";
        Assert.Equal(GameState.Won, Game.RunUntilOver(0.1f));
        // The controller's _text must read POWERFUL PUSHING for "pushhard" and A GENTLE PUSH for
        // the empty message.
        Assert.Equal(text, Build.Get<TMPro.TMP_Text>(Game.Controller, "_text").text);
    }

    [Fact]
    public void ZombiewallIsWonByShootingTheZombiesBackUntilTimeOut()
    {
        Game.Start();
        Game.Play(Microgames.Zombiewall());
        Transform gunner = Find<Transform>("Gunner");
        for (int i = 0; i < 400 && Game.Controller.IsGameBusy(); i++)
        {
            // OrderBy on -y puts the zombie with the greatest y first, and FirstOrDefault gives
            // null when there are none.
            MG_Zombiewall_Zombie nearest = Object.FindObjectsOfType<MG_Zombiewall_Zombie>().OrderBy(x => -x.transform.position.y).FirstOrDefault();
            // dx is 0 when the gunner stands 0.25 left of the zombie. With the zombie at x 1 and
            // the gunner at 0, dx is 0.75, so the gunner moves right without firing; at 0.5, dx is
            // 0.25, so it stops and fires.
            float dx = nearest ? nearest.transform.position.x - gunner.position.x - 0.25f : 0;
            Player.SetAxis("Move Horizontal", System.Math.Abs(dx) > 0.3f ? System.Math.Sign(dx) : 0);
            // Firing only on even steps puts Move Vertical back to 0 in between, so each shot is a
            // fresh press; between 0.3 and 0.4 of dx it both moves and fires.
            Player.SetAxis("Move Vertical", nearest && i % 2 == 0 && System.Math.Abs(dx) < 0.4f ? -1 : 0);
            Host.Step();
        }
        Assert.Equal(GameState.Won, Game.RunUntilOver(0.1f));
    }

    [Fact]
    public void ZombiewallIsLostWhenAZombieReachesTheWall()
    {
        Game.Start();
        Game.Play(Microgames.Zombiewall());
        // With no input at all, a zombie reaches the wall within 5.5.
        Assert.Equal(GameState.Lost, Game.RunUntilOver(5.5f));
    }
}
