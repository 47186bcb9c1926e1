/*
 * Plays the microgames that are won by moving an object, steering it with the Move axes as a
 * player would and checking the state each game ends in. Steer computes one step of axis input
 * toward a target and reports when the target is reached or the game is over, so Host.RunUntil can
 * call it every step. MoveTo wraps Steer and zeroes the axes afterwards. Find looks up named parts
 * under the running microgame, inactive ones included. Some tests seed UnityEngine.Random before
 * Play, so the level and fruit picked are the same on every run.
 */
using System.Linq;
using GamePlayer;
using UnityEngine;
using Xunit;
using GameState = MicrogameController.GameState;

public class MoverMicrogamesTests
{
    private static Rewired.Player Player => Game.Player;

    // Steers a moved object toward a point with the Move axes, as a player would.
    private static bool Steer(Transform mover, Vector3 to)
    {
        // The offset is scaled by 4 and clamped to [-1, 1], so input is full until the mover is
        // within 0.25 units and then eases off. For example, d.x = 0.1 gives 0.4.
        Vector3 d = to - mover.position;
        Player.SetAxis("Move Horizontal", Mathf.Clamp(d.x * 4, -1, 1));
        Player.SetAxis("Move Vertical", Mathf.Clamp(d.y * 4, -1, 1));
        // Only x and y are measured. The check also succeeds once the controller is no longer
        // busy, so a RunUntil built on it ends when the game does.
        return ((Vector2)d).magnitude < 0.05f || !Game.Controller.IsGameBusy();
    }

    private static void MoveTo(Transform mover, Vector3 to, float maxSeconds = 3)
    {
        // The result of RunUntil is ignored, so running out of time is not a failure here; the
        // tests assert the game's end state instead.
        Host.RunUntil(() => Steer(mover, to), maxSeconds);
        Player.SetAxis("Move Horizontal", 0);
        Player.SetAxis("Move Vertical", 0);
    }

    /// <summary>
    /// The true argument includes inactive parts, and First throws if no part has that name.
    /// </summary>
    private static GameObject Find(string name) => Game.Controller.CurrentMicroGameObject.GetComponentsInChildren<Transform>(true).First(x => x.name == name).gameObject;

    private static GameState CutWire(bool indicated)
    {
        Game.Start();
        Game.Play(Microgames.Defuse());
        Transform cutter = Find("Cutter").transform;
        // Picks the first of the three wires whose indicator activity equals indicated: the lit
        // one to win, an unlit one to lose.
        int wire = Enumerable.Range(0, 3).First(i => Find("Indicator " + i).activeSelf == indicated);
        float x = Find("Wire " + wire).transform.position.x;
        // The cutter goes to the wire's x at y -3 and then up to y 0 along it.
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
        // After a wrong cut, the Explosion shows within a second.
        Assert.True(Host.RunUntil(() => Find("Explosion").activeSelf, 1));
    }

    [Fact]
    public void GarlicHeldBeforeTheTrophyIsWonAtTimeOut()
    {
        Game.Start();
        Game.Play(Microgames.Garlic());
        Transform garlic = Find("Garlic").transform, pivot = Find("Pivot").transform;
        // The garlic is held at the point 2.5 units left of the pivot in the pivot's own space
        // until the game ends, and the win is only given at time-out.
        Host.RunUntil(() => Steer(garlic, pivot.TransformPoint(new Vector3(-2.5f, 0))) && !Game.Controller.IsGameBusy(), 7);
        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
    }

    [Fact]
    public void GarlicIsLostWhenNosferatuReachesTheTrophy()
    {
        Game.Start();
        Game.Play(Microgames.Garlic());
        // Left untouched, the game is already Lost after four seconds.
        Host.Run(4);
        Assert.Equal(GameState.Lost, Game.Controller.CurrentGameState);
    }

    [Fact]
    public void LivingFoodShotDownIsWonAtTimeOut()
    {
        Game.Start();
        // Seed 0 gives Level 0, as the next assert checks; seed 2 in the losing test gives Level
        // 1.
        Random.InitState(0);
        Game.Play(Microgames.LivingFood());
        Assert.True(Find("Level 0").activeSelf);
        // Twenty-five presses 0.2 seconds apart keep firing for about five seconds.
        for (int i = 0; i < 25; i++)
        {
            Player.Press("Move Horizontal");
            Host.Run(0.2f);
        }
        Assert.Equal(GameState.Won, Game.RunUntilOver(2));
    }

    [Fact]
    public void LivingFoodIsLostWhenABulletHitsTheFork()
    {
        Game.Start();
        Random.InitState(2);
        Game.Play(Microgames.LivingFood());
        Assert.True(Find("Level 1").activeSelf);
        // With no input in Level 1, a bullet reaches the fork and the game ends Lost within seven
        // seconds.
        Assert.Equal(GameState.Lost, Game.RunUntilOver(7));
    }

    [Fact]
    public void SharkIsWonByEatingEveryFish()
    {
        Game.Start();
        Game.Play(Microgames.Shark());
        Transform shark = Find("Shark").transform;
        MG_Shark_Fish[] fishes = Game.Controller.CurrentMicroGameObject.GetComponentsInChildren<MG_Shark_Fish>();
        Host.RunUntil(() =>
        {
            // Each step re-targets the nearest fish that is still alive, and the loop ends when
            // none is left.
            MG_Shark_Fish fish = fishes.Where(x => !x.Dead).OrderBy(x => Vector3.Distance(x.transform.position, shark.position)).FirstOrDefault();
            // Unity's object truth test treats a null or destroyed fish as no fish.
            if (fish)
            {
                Steer(shark, fish.transform.position);
            }
            return !fish;
        }, 6);
        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
    }

    [Fact]
    public void SkeletonIsWonByMovingEachHighlightedBoneOntoItsOutline()
    {
        Game.Start();
        Game.Play(Microgames.Skeleton());
        MG_Skeleton_Piece[] bones = Game.Controller.CurrentMicroGameObject.GetComponentsInChildren<MG_Skeleton_Piece>(true);
        Host.RunUntil(() =>
        {
            // The first bone that is active with its MoveableObjectScript enabled is steered onto
            // the object whose name has Bone replaced by Outline.
            MG_Skeleton_Piece bone = bones.FirstOrDefault(x => x.isActiveAndEnabled && x.GetComponent<MoveableObjectScript>().enabled);
            if (bone)
            {
                Steer(bone.transform, Find(bone.name.Replace("Bone", "Outline")).transform.position);
            }
            return !Game.Controller.IsGameBusy();
        }, 8);
        Assert.Equal(GameState.Won, Game.RunUntilOver(0));
        // All three bones end up Fitted.
        Assert.Equal(3, bones.Count(x => x.Fitted));
    }

    [Fact]
    public void TempleBitterFollowedToTheEndIsWonAtTimeOut()
    {
        Game.Start();
        Game.Play(Microgames.TempleBitter());
        Transform screen = Find("Screen").transform, target = Find("Screen Target").transform;
        // The screen keeps following its target until the game ends, which is a win at time-out.
        Host.RunUntil(() => Steer(screen, target.position) && !Game.Controller.IsGameBusy(), 8);
        Assert.Equal(GameState.Won, Game.RunUntilOver(0));
    }

    [Fact]
    public void TempleBitterIsLostWhenTheScreenFallsBehind()
    {
        Game.Start();
        Game.Play(Microgames.TempleBitter());
        // Left alone, the screen falls behind and the game is Lost by four seconds.
        Host.Run(4);
        Assert.Equal(GameState.Lost, Game.Controller.CurrentGameState);
    }

    [Fact]
    public void TempleSaltIsWonAtTimeOutOnceEveryFishIsSlashed()
    {
        Game.Start();
        Game.Play(Microgames.TempleSalt());
        // Twelve one-step flicks down, about 0.55 seconds apart.
        for (int i = 0; i < 12; i++)
        {
            Player.SetAxis("Move Vertical", -1);
            Host.Step();
            Player.SetAxis("Move Vertical", 0);
            Host.Run(0.55f);
        }
        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
    }

    [Fact]
    public void TempleSaltIsLostWhenAFishFinishesItsJump()
    {
        Game.Start();
        Game.Play(Microgames.TempleSalt());
        Host.Run(4.5f);
        Assert.Equal(GameState.Lost, Game.Controller.CurrentGameState);
    }

    [Fact]
    public void TempleSourIsWonByFlappingUpToThePomegranate()
    {
        Game.Start();
        Game.Play(Microgames.TempleSour());
        // Presses stop as soon as the game is over, with at most 20 presses 0.2 seconds apart.
        for (int i = 0; i < 20 && Game.Controller.IsGameBusy(); i++)
        {
            Player.Press("Move Vertical");
            Host.Run(0.2f);
        }
        Assert.Equal(GameState.Won, Game.RunUntilOver(0));
    }

    [Fact]
    public void TempleSourIsLostWhenTheCrowFallsOntoTheLady()
    {
        Game.Start();
        Game.Play(Microgames.TempleSour());
        // Without flapping, the game ends Lost within four seconds.
        Assert.Equal(GameState.Lost, Game.RunUntilOver(4));
    }

    [Fact]
    public void TempleSweetIsWonAtTimeOutWhenEveryFruitIsCaught()
    {
        Game.Start();
        Random.InitState(0);
        Game.Play(Microgames.TempleSweet());
        Transform bowl = Find("Bowl").transform;
        Host.RunUntil(() =>
        {
            // Targets the lowest fruit that is falling and has not hit the bowl. With no such
            // fruit, the bowl waits at x 0, and it always stays at y -2.
            MG_TempleSweet_Fruit fruit = Game.Controller.CurrentMicroGameObject.GetComponentsInChildren<MG_TempleSweet_Fruit>()
                .Where(x => !x.HitBowl && x.GetComponent<Rigidbody2D>().velocity.y < 0).OrderBy(x => x.transform.position.y).FirstOrDefault();
            Steer(bowl, new Vector3(fruit ? fruit.transform.position.x : 0, -2));
            return !Game.Controller.IsGameBusy();
        }, 9);
        Assert.Equal(GameState.Won, Game.RunUntilOver(0));
        // All three fruits end with HitBowl set.
        Assert.Equal(3, Game.Controller.CurrentMicroGameObject.GetComponentsInChildren<MG_TempleSweet_Fruit>().Count(x => x.HitBowl));
    }

    [Fact]
    public void TempleSweetIsLostWhenAFruitFallsToTheFloor()
    {
        Game.Start();
        Random.InitState(0);
        Game.Play(Microgames.TempleSweet());
        // Same seed as the winning test, so the same fruit fall, but this time none is caught.
        Assert.Equal(GameState.Lost, Game.RunUntilOver(7));
    }

    [Fact]
    public void TempleUmamiIsWonBySlicingEveryMushroom()
    {
        Game.Start();
        Game.Play(Microgames.TempleUmami());
        Transform blade = Find("Blade").transform;
        // The blade visits each mushroom in turn, with up to three seconds for each.
        foreach (MG_TempleUmami_Mushroom mushroom in Game.Controller.CurrentMicroGameObject.GetComponentsInChildren<MG_TempleUmami_Mushroom>())
        {
            MoveTo(blade, mushroom.transform.position);
        }
        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
    }
}
