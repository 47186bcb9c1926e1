/*
 * Tests for the microgames played by typing keys. Each test resets through Game.Start, plays one
 * microgame through Game.Play, sends key actions through Press and reads the result from
 * Game.RunUntilOver. Where the answer is laid out at random, CableKeys and SafeCode read the
 * solution from the running microgame's private fields with Build.Get. The losing tests send the
 * same keys in reverse order. A zero limit to RunUntilOver means the game must already have ended
 * by the last press.
 */
using System.Collections.Generic;
using System.Linq;
using GamePlayer;
using Melnero.MicroGames;
using UnityEngine;
using Xunit;
using GameState = MicrogameController.GameState;

public class KeyMicrogamesTests
{
    private static void Press(params string[] keys)
    {
        foreach (string key in keys)
        {
            // Keys are sent as "Key_" actions, 0.1 s apart, so the microgame takes in one key
            // before the next.
            Game.Player.Press("Key_" + key);
            Host.Run(0.1f);
        }
    }

    [Fact]
    public void CloseDoorIsWonByTypingItsKeyCombo()
    {
        Game.Start();
        Game.Play(Microgames.CloseDoor());
        Press("D", "F", "J", "K");
        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
    }

    [Fact]
    public void CloseDoorIsLostWhenWrongKeysCostAllHealth()
    {
        Game.Start();
        Game.Play(Microgames.CloseDoor());
        // One right key and two wrong ones leave 1 health, so the next wrong key ends the game.
        Press("D", "R", "R");
        Assert.Equal(1, Game.Controller.GetHealth());
        Press("T");
        Assert.Equal(GameState.Lost, Game.RunUntilOver(0));
    }

    // The combo's sprite set holds a keyboard sprite, then a controller one: each takes the place of the key's sprite of its name.
    [Fact]
    public void AKeyComboShowsTheControllerSpriteOfItsSpriteSetAfterAKeyboardOne()
    {
        Game.Start();
        MicroGame closeDoor = Microgames.CloseDoor();
        KeyCombo combo = closeDoor.Prefab.transform.Find("Combo").GetComponent<KeyCombo>();
        KeyCap cap = Build.Get<GameObject>(combo, "_keyPrefab").GetComponent<KeyCap>();
        // Named sprites replace the first key's sprites so the assertion can tell which one was
        // used.
        Build.Get<Sprite[]>(cap, "_sprites")[0] = Named("key D");
        Build.Get<Sprite[]>(cap, "_consoleSprites")[0] = Named("button D");
        combo.SpriteSet = new[] { Named("key D"), Named("button D") };
        // Marking a joystick as the last controller makes the key caps take the controller sprite.
        Rewired.ReInput.controllers.SetLastController(Rewired.ControllerType.Joystick);
        Game.Play(closeDoor);

        KeyCap d = Object.FindObjectsOfType<KeyCap>().Single(x => x.Key == KeyCombo.ComboKey.D);
        // Assert.Same checks the reference, so only the sprite-set entry itself passes.
        Assert.Same(combo.SpriteSet[1], Build.Get<SpriteRenderer>(d, "_rend").sprite);
    }

    private static Sprite Named(string name)
    {
        Sprite sprite = Build.Sprite();
        sprite.name = name;
        return sprite;
    }

    [Fact]
    public void ZombieTypingIsWonWhenEveryZombieIsShot()
    {
        Game.Start();
        Game.Play(Microgames.ZombieTyping());
        Press("D", "R");
        Host.Run(0.3f);
        // Two zombies are shot but the game is still active, so shooting only some of them is not
        // a win.
        Assert.Equal(GameState.Active, Game.Controller.CurrentGameState);
        Press("F", "T");
        Assert.Equal(GameState.Won, Game.RunUntilOver(1));
    }

    [Fact]
    public void ZombieTypingIsLostWhenTheVaseIsShot()
    {
        Game.Start();
        Game.Play(Microgames.ZombieTyping());
        Press("G");
        Assert.Equal(GameState.Lost, Game.RunUntilOver(0));
    }

    [Fact]
    public void MainframeIsWonByKeepingTheBarBetweenTheCables()
    {
        Game.Start();
        // A fixed seed keeps the cable positions the same on every run.
        Random.InitState(1);
        Game.Play(Microgames.Mainframe());
        Transform root = Game.Controller.CurrentMicroGameObject.transform;
        // The midpoint between the two cables: cables at x -2 and 4 give 1.
        float middle = (root.Find("Min Cable").position.x + root.Find("Max Cable").position.x) / 2;
        while (Game.Controller.IsGameBusy())
        {
            // J is pressed only while the bar is left of the midpoint; otherwise the loop waits
            // 0.1 s, which keeps the bar near the middle until the game ends.
            if (root.Find("Progress Bar").position.x < middle) Press("J");
            else Host.Run(0.1f);
        }
        Assert.Equal(GameState.Won, Game.RunUntilOver(0));
    }

    [Fact]
    public void MainframeIsLostWhenTheBarIsPushedPastTheCablesEvenAfterAWin()
    {
        Game.Start();
        MicroGame game = Microgames.Mainframe();
        game.IsTimeTrial = true; // as a win earlier in the session leaves the asset
        Game.Play(game);
        while (Game.Controller.IsGameBusy()) Press("J");
        Assert.Equal(GameState.Lost, Game.RunUntilOver(0));
    }

    // The keys the shown level's cables lead to, in plug order, as the player reads them.
    private static string[] CableKeys()
    {
        // The level is read as a plain object because only its _solution field is needed.
        object level = Build.Get<object>(Game.Controller.CurrentMicroGameObject.GetComponent<MG_Cables>(), "_currentLevel");
        // The enum name of each key, such as ComboKey.D giving "D", matches the action name Press
        // builds.
        return Build.Get<KeyCap[]>(level, "_solution").Select(key => key.Key.ToString()).ToArray();
    }

    [Fact]
    public void CablesIsWonByTypingTheKeysTheCablesLeadTo()
    {
        Game.Start();
        Game.Play(Microgames.Cables());
        Press(CableKeys());
        Assert.Equal(GameState.Won, Game.RunUntilOver(0));
    }

    [Fact]
    public void CablesIsLostByTypingTheKeysInTheWrongOrder()
    {
        Game.Start();
        Game.Play(Microgames.Cables());
        Press(CableKeys().Reverse().ToArray());
        Assert.Equal(GameState.Lost, Game.RunUntilOver(0));
    }

    [Fact]
    public void NuclearCodeIsWonByTypingTheCodeAndBombingTheCity()
    {
        Game.Start();
        Game.Play(Microgames.NuclearCode());
        MG_NuclearCode game = Game.Controller.CurrentMicroGameObject.GetComponent<MG_NuclearCode>();
        Press("D", "U", "H");
        Host.Run(0.3f);
        Transform city = Build.Get<Transform>(game, "_city"), aim = Build.Get<Transform>(game, "_aimPos");
        // Waits until the city lines up with the aim point within 0.3 on x; K then drops the bomb.
        Assert.True(Host.RunUntil(() => Mathf.Abs(city.position.x - aim.position.x) < 0.3f, 2));
        Press("K");
        Assert.Equal(GameState.Won, Game.RunUntilOver(1.5f));
    }

    [Fact]
    public void NuclearCodeIsLostOnAWrongCode()
    {
        Game.Start();
        Game.Play(Microgames.NuclearCode());
        Press("D", "U", "R");
        Assert.Equal(GameState.Lost, Game.RunUntilOver(0));
        // The loss message is read from the controller's own text field.
        Assert.Equal("WRONG CODE", Build.Get<TMPro.TextMeshProUGUI>(Game.Controller, "_text").text);
    }

    // The keypad keys at the places of the post-its' digits, in the digits' order, as the player reads them.
    private static string[] SafeCode()
    {
        MG_CrackCode game = Game.Controller.CurrentMicroGameObject.GetComponent<MG_CrackCode>();
        List<Transform> postIts = Build.Get<List<Transform>>(game, "_postItLocations"), places = Build.Get<List<Transform>>(game, "_buttonLocations");
        // For each digit sprite in order, finds the post-it showing it and takes the key under the
        // button location at the same index: if the first digit's sprite is on post-it 2, the key
        // at button location 2 is pressed first.
        return Build.Get<List<Sprite>>(game, "_numberSprites")
            .Select(digit => places[postIts.FindIndex(postIt => postIt.GetComponent<SpriteRenderer>().sprite == digit)].GetComponentInChildren<KeyCap>().Key.ToString()).ToArray();
    }

    [Fact]
    public void CrackCodeIsWonByPressingTheKeysWhereThePostItsSit()
    {
        Game.Start();
        Game.Play(Microgames.CrackCode());
        Press(SafeCode());
        Assert.Equal(GameState.Won, Game.RunUntilOver(0));
    }

    [Fact]
    public void CrackCodeIsLostOnAWrongPassword()
    {
        Game.Start();
        Game.Play(Microgames.CrackCode());
        Press(SafeCode().Reverse().ToArray());
        Assert.Equal(GameState.Lost, Game.RunUntilOver(0));
    }
}
