/*
 * Plays direction-controlled microgames by setting or pressing Rewired axes on Game.Player and
 * advancing time with Host, then asserts the end state. Every test calls Game.Start before
 * Game.Play. Some tests seed Unity's Random with InitState just before Play so that the random
 * rolls repeat from run to run. Find looks up a Transform by exact name under the current
 * microgame object, and several tests time their input from those positions, for example swinging
 * once the ball passes x 4. PlayIcecubeWithTheHandOverTheDrink sets up the two Icecube win tests.
 */
using System.Linq;
using GamePlayer;
using UnityEngine;
using Xunit;
using GameState = MicrogameController.GameState;

public class DirectionMicrogamesBaseballToIcecubeTests
{
    private static Rewired.Player Player => Game.Player;

    /// <summary>
    /// Returns the first Transform with exactly this name. The root is included, only active
    /// objects are searched, and First throws InvalidOperationException if no name matches.
    /// </summary>
    private static Transform Find(string name)
    {
        return Game.Controller.CurrentMicroGameObject.GetComponentsInChildren<Transform>().First(x => x.name == name);
    }

    [Fact]
    public void BaseballIsWonBySwingingAsTheBallComes()
    {
        Game.Start();
        Game.Play(Microgames.Baseball());
        Transform ball = Find("Ball");
        // The wait must succeed within 4.5, which proves the ball came past x 4 before the swing.
        Assert.True(Host.RunUntil(() => ball.position.x < 4, 4.5f));
        Player.Press("Move Horizontal");

        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
    }

    [Fact]
    public void BaseballIsLostBySwingingTooEarlyOrNotAtAll()
    {
        Game.Start();
        Game.Play(Microgames.Baseball());
        // The first half swings on the vertical axis right after Play; the second half gives no
        // input at all and waits up to 5 for the loss.
        Player.Press("Move Vertical");
        Assert.Equal(GameState.Lost, Game.RunUntilOver(1));

        Game.Start();
        Game.Play(Microgames.Baseball());
        Assert.Equal(GameState.Lost, Game.RunUntilOver(5));
    }

    [Fact]
    public void ClassroomIsWonByTurningTheHeadUntilTheBell()
    {
        Game.Start();
        Game.Play(Microgames.Classroom());
        for (int i = 0; i < 20; i++)
        {
            // Alternates 1 and -1 every 0.3 for 20 turns, about 6 in all, so the head keeps
            // turning until the bell.
            Player.SetAxis("Move Horizontal", i % 2 == 0 ? 1 : -1);
            Host.Run(0.3f);
        }

        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
    }

    [Fact]
    public void ClassroomIsLostWhenLeftToSleep()
    {
        Game.Start();
        Game.Play(Microgames.Classroom());
        Assert.Equal(GameState.Lost, Game.RunUntilOver(3));
    }

    [Fact]
    public void EggIsWonByFlippingItUntilItCracks()
    {
        Game.Start();
        Game.Play(Microgames.Egg());
        for (int i = 0; i < 3; i++)
        {
            Host.Run(1);
            Player.Press("Move Vertical");
        }

        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
    }

    [Fact]
    public void EggIsLostWhenItSlidesOffThePan()
    {
        Game.Start();
        Game.Play(Microgames.Egg());
        // Move Horizontal stays at 1 for the whole game, pushing the egg off the pan.
        Player.SetAxis("Move Horizontal", 1);

        Assert.Equal(GameState.Lost, Game.RunUntilOver(4));
    }

    [Fact]
    public void FingerChopIsWonByChoppingAndDraggingEachFinger()
    {
        Game.Start();
        Game.Play(Microgames.FingerChop());
        Host.Run(1.5f);
        // After 1.5 of waiting, two rounds of down-left held for 0.6 and then released for 1 chop
        // and drag the fingers.
        for (int i = 0; i < 2; i++)
        {
            Player.SetAxis("Move Vertical", -1);
            Player.SetAxis("Move Horizontal", -1);
            Host.Run(0.6f);
            Player.SetAxis("Move Vertical", 0);
            Player.SetAxis("Move Horizontal", 0);
            Host.Run(1);
        }

        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
    }

    [Fact]
    public void GhostIsWonByHoppingAroundItUntilTheEnd()
    {
        Game.Start();
        Random.InitState(1);
        Game.Play(Microgames.Ghost());
        Host.Run(1.2f);
        // Each character is one move. R and U give +1, and L and D give -1, on their own axis. A
        // dot sets Move Vertical to 0, which only waits. Each input lasts one step and is followed
        // by 0.25 of rest, and the route fits the layout given by seed 1.
        foreach (char c in "RR...D..LLLL...UU..RRRR")
        {
            string axis = c == 'L' || c == 'R' ? "Move Horizontal" : "Move Vertical";
            Player.SetAxis(axis, c == 'R' || c == 'U' ? 1 : c == '.' ? 0 : -1);
            Host.Step();
            Player.SetAxis(axis, 0);
            Host.Run(0.25f);
        }

        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
    }

    [Fact]
    public void GhostIsLostWhenItCatchesThePawn()
    {
        Game.Start();
        Random.InitState(1);
        Game.Play(Microgames.Ghost());
        Assert.Equal(GameState.Lost, Game.RunUntilOver(4));
    }

    [Fact]
    public void GhostsPawnFiresNoBounceWhileItRests()
    {
        Game.Start();
        Game.Play(Microgames.Ghost());
        int bounces = 0;
        BouncerScript bouncer = Game.Controller.CurrentMicroGameObject.GetComponentInChildren<BouncerScript>();
        // Counts every _onBounce invocation during 1 with no input, when the pawn is at rest.
        Build.Get<UnityEngine.Events.UnityEvent>(bouncer, "_onBounce").AddListener(() => bounces++);
        Host.Run(1);

        Assert.Equal(0, bounces);
    }

    [Fact]
    public void GrabMilkIsWonByLiftingTheMilkWithTheCrane()
    {
        Game.Start();
        Random.InitState(2);
        Game.Play(Microgames.GrabMilk());
        Transform crane = Find("Crane"), milk = Find("Milk(Clone)");
        // side is +1 when the milk is right of the crane and -1 when it is left. With the milk at
        // x 3 and the crane at 0, side is 1 and the wait ends once the crane passes 2.65.
        float side = Mathf.Sign(milk.position.x - crane.position.x);
        Player.SetAxis("Move Horizontal", side);
        Assert.True(Host.RunUntil(() => (milk.position.x - crane.position.x) * side < 0.35f, 2));
        Player.SetAxis("Move Horizontal", 0);
        Host.Run(0.3f);
        Player.SetAxis("Move Vertical", -1);

        Assert.Equal(GameState.Won, Game.RunUntilOver(2));
        // The milk ends three levels under the crane in the hierarchy, which shows it was lifted.
        Assert.Equal(crane, milk.parent.parent.parent);
    }

    [Fact]
    public void GraterIsWonByGratingDownAndUpAgain()
    {
        Game.Start();
        Game.Play(Microgames.Grater());
        Host.Run(0.2f);
        for (int i = 0; i < 3; i++)
        {
            // Three strokes of down for 0.9 then up for 0.2; the axis is left at 1 afterwards.
            Player.SetAxis("Move Vertical", -1);
            Host.Run(0.9f);
            Player.SetAxis("Move Vertical", 1);
            Host.Run(0.2f);
        }

        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
    }

    [Fact]
    public void GraveIsWonByDiggingEachPatch()
    {
        Game.Start();
        Game.Play(Microgames.Grave());
        for (int i = 0; i < 3; i++)
        {
            Player.SetAxis("Move Vertical", -1);
            Host.Run(0.2f);
            Player.SetAxis("Move Vertical", 0);
            Host.Run(0.2f);
        }

        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
    }

    [Fact]
    public void GuillotineIsWonBySlicingEachMelonUnderTheBlade()
    {
        Game.Start();
        Random.InitState(3);
        Game.Play(Microgames.Guillotine());
        // Runs at most 400 steps while the game is busy, pressing whenever an unsliced melon is
        // within 0.3 of x 0.
        for (int i = 0; i < 400 && Game.Controller.IsGameBusy(); i++)
        {
            if (Object.FindObjectsOfType<MG_Guillotine_Melon>().Any(x => !x.Sliced && Mathf.Abs(x.transform.position.x) < 0.3f))
            {
                Player.Press("Move Horizontal");
            }
            Host.Step();
        }

        // A limit of 0 is used because the loop only stops early once the game is no longer busy.
        Assert.Equal(GameState.Won, Game.RunUntilOver(0));
        // At least two melons must have been sliced.
        Assert.True(Object.FindObjectsOfType<MG_Guillotine_Melon>().Count(x => x.Sliced) >= 2);
    }

    [Fact]
    public void GuillotineIsLostWhenAMelonGetsThrough()
    {
        Game.Start();
        Game.Play(Microgames.Guillotine());
        Assert.Equal(GameState.Lost, Game.RunUntilOver(4));
    }

    [Fact]
    public void HangmanMovesTheChalkToTheLetterAndIsWonAtTheEnd()
    {
        Game.Start();
        Game.Play(Microgames.Hangman());
        Player.Press("Move Horizontal");
        Host.Run(0.2f);
        Player.Press("Move Horizontal");
        Host.Run(1);

        // After two presses 0.2 apart, the chalk must sit within 0.1 of Letter 2 on x.
        Assert.Equal(Find("Letter 2").position.x, Find("Chalk").position.x, 0.1);
        Assert.Equal(GameState.Won, Game.RunUntilOver(4));
    }

    [Fact]
    public void HotDogIsWonByPushingTheScissorsAlongTheCut()
    {
        Game.Start();
        Game.Play(Microgames.HotDog());
        Host.Run(1.5f);
        Player.SetAxis("Move Horizontal", 1);

        Assert.Equal(GameState.Won, Game.RunUntilOver(3));
        // The scissor past x 2 shows that it was pushed along the cut.
        Assert.True(Find("Scissor").position.x > 2);
    }

    // Plays Icecube and moves the hand with the cube over the drink.
    private static void PlayIcecubeWithTheHandOverTheDrink()
    {
        Game.Start();
        Game.Play(Microgames.Icecube());
        Transform hand = Find("Hand");
        Player.SetAxis("Move Horizontal", 1);
        // The assertion requires the hand to pass x 1.5 within 2, and the hand then rests 0.5
        // before any drop.
        Assert.True(Host.RunUntil(() => hand.position.x > 1.5f, 2));
        Player.SetAxis("Move Horizontal", 0);
        Host.Run(0.5f);
    }

    [Fact]
    public void IcecubeIsWonByDroppingTheCubeIntoTheDrink()
    {
        PlayIcecubeWithTheHandOverTheDrink();
        Player.SetAxis("Move Vertical", -1);

        Assert.Equal(GameState.Won, Game.RunUntilOver(2));
    }

    [Fact]
    public void IcecubeIsWonWhenDownIsPressedAgainWhileTheCubeFalls()
    {
        PlayIcecubeWithTheHandOverTheDrink();
        // The hand moves back left while down is tapped four times, 0.1 apart, and the win must
        // still hold.
        Player.SetAxis("Move Horizontal", -1);
        for (int i = 0; i < 4; i++)
        {
            Player.SetAxis("Move Vertical", -1);
            Host.Run(0.1f);
            Player.SetAxis("Move Vertical", 0);
            Host.Run(0.1f);
        }

        Assert.Equal(GameState.Won, Game.RunUntilOver(2));
    }

    [Fact]
    public void IcecubeIsLostWhenTheCubeMissesTheGlass()
    {
        Game.Start();
        Game.Play(Microgames.Icecube());
        // Dropping after only 0.2, before the hand has moved over the drink, misses the glass.
        Host.Run(0.2f);
        Player.SetAxis("Move Vertical", -1);

        Assert.Equal(GameState.Lost, Game.RunUntilOver(3));
    }
}
