/*
 * Plays each rhythm microgame by timing Drum Left and Drum Right presses and holds against the
 * playback time of the RhythmSection's _track AudioSource, then checks the outcome. Drum and Hold
 * both wait through At for the track to reach each time, so every input schedule is in track
 * seconds rather than frames. Survive asserts a win with health still at 3. The lose test shows
 * health falls to 0 when no note is hit.
 */
using System.Linq;
using GamePlayer;
using UnityEngine;
using Xunit;
using GameState = MicrogameController.GameState;
using Object = UnityEngine.Object;

public class RhythmMicrogamesTests
{
    private static Rewired.Player Player => Game.Player;

    // Runs until the track reaches that time.
    private static void At(float time)
    {
        AudioSource track = Build.Get<AudioSource>(RhythmSection.Instance, "_track");
        // Waits up to 5 seconds for the track to be playing and at or past the time. A time
        // already passed returns at once.
        Assert.True(Host.RunUntil(() => track.isPlaying && track.time >= time, 5));
    }

    // Presses each drum when the track reaches its beat.
    private static void Drum(params (string drum, float at)[] hits)
    {
        // Hits run in the order given. In WoodChop both hits at 1.5 fall in the same frame,
        // because the second At finds the time already reached.
        foreach ((string drum, float at) in hits)
        {
            At(at);
            Player.Press(drum);
        }
    }

    private static void Hold(string drum, float from, float to)
    {
        At(from);
        // The axis stays at 1 from the start time to the end time, covering a held note.
        Player.SetAxis(drum, 1);
        At(to);
        Player.SetAxis(drum, 0);
    }

    private static void Survive(float maxSeconds)
    {
        Assert.Equal(GameState.Won, Game.RunUntilOver(maxSeconds));
        // Health must still be 3 after the win, so a won run that lost health fails the test.
        Assert.Equal(3, Game.Controller.GetHealth());
    }

    [Fact]
    public void BoatIsWonByGrabbingEachBoatOnItsBeat()
    {
        Game.Start();
        Game.Play(Microgames.Boat());
        Drum(("Drum Left", 0.5f), ("Drum Right", 1f), ("Drum Left", 1.5f));
        Survive(5);
    }

    [Fact]
    public void ARhythmMicrogameIsLostWhenMissedNotesTakeAllHealth()
    {
        Game.Start();
        Game.Play(Microgames.Boat());

        // With no input at all, the tape must end Lost with health 0.
        Assert.Equal(GameState.Lost, Game.RunUntilOver(5));
        Assert.Equal(0, Game.Controller.GetHealth());
    }

    [Fact]
    public void BossConcertRunsItsCameraAndLightCuesOnTheSong()
    {
        Game.Start();
        Game.Play(Microgames.BossConcert());
        // Kept before the run so its children can be checked once it ends: red light on, blue off,
        // and the concert camera at the stage.
        Transform concert = Game.Controller.CurrentMicroGameObject.transform;

        Assert.Equal(GameState.Won, Game.RunUntilOver(4));
        Assert.True(concert.Find("red").gameObject.activeSelf);
        Assert.False(concert.Find("blue").gameObject.activeSelf);
        Assert.True(Vector3.Distance(concert.Find("stage").position, concert.Find("Concert Camera").position) < 0.1f);
    }

    [Fact]
    public void BoxingIsWonByPunchingEachHandOnItsBeat()
    {
        Game.Start();
        Game.Play(Microgames.Boxing());
        Drum(("Drum Left", 0.5f), ("Drum Right", 1f), ("Drum Left", 1.5f));
        Survive(5);
    }

    [Fact]
    public void BrewIsWonByFlippingEachBodyPartOffItsPedalOnTheBeat()
    {
        Game.Start();
        Game.Play(Microgames.Brew());
        Drum(("Drum Left", 0.5f), ("Drum Right", 1f), ("Drum Left", 1.5f));
        Survive(5);
    }

    [Fact]
    public void BrewFlipsALeftBodyPartWithTheLeftPedalsSound()
    {
        Game.Start();
        Game.Play(Microgames.Brew());
        Drum(("Drum Left", 0.5f));
        // One frame lets the left flip's sound start before its AudioSource is checked.
        Host.Step();
        Assert.True(Game.Find("flip left").GetComponent<AudioSource>().isPlaying);
        Assert.False(Game.Find("flip right").GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void GhostFlashIsWonByFlashingEachGhostOnTheBeatAfterItAppears()
    {
        Game.Start();
        Game.Play(Microgames.GhostFlash());
        Drum(("Drum Left", 0.5f), ("Drum Right", 1f), ("Drum Left", 1.5f));
        Survive(5);
    }

    [Fact]
    public void KarateChopIsWonByChoppingEachBlockAndHoldingThroughTheBar()
    {
        Game.Start();
        Game.Play(Microgames.KarateChop());
        Drum(("Drum Left", 0.5f), ("Drum Right", 1f));
        // Drum Left is held from 1.5 to 2.15 seconds of the track.
        Hold("Drum Left", 1.5f, 2.15f);
        Survive(5);
    }

    [Fact]
    public void RecruitIsWonByPlayingTheWholeSongAndAPerfectRunCountsTowardsItsAchievement()
    {
        Game.Start();
        SteamManager.HostStart();
        Game.Play(Microgames.Recruit());
        Drum(("Drum Left", 0.5f), ("Drum Right", 1f));
        Hold("Drum Right", 1.5f, 1.9f);
        Survive(5);
        // One more frame passes before BonesPERFECT and the CH1_RECRUIT_PERFECT stat are read;
        // both must be 1.
        Host.Step();

        Assert.Equal(1, FileBasedPrefs.GetInt("BonesPERFECT"));
        Steamworks.SteamUserStats.GetStat("CH1_RECRUIT_PERFECT", out int progress);
        Assert.Equal(1, progress);
    }

    [Fact]
    public void RecruitLightsAHeldNoteWithTheTextShader()
    {
        Game.Start();
        Game.Play(Microgames.Recruit());
        Drum(("Drum Left", 0.5f), ("Drum Right", 1f));
        At(1.5f);
        Player.SetAxis("Drum Right", 1);
        Host.Step();
        // Single requires exactly one bar note with an active _holdMask, the one being held. Its
        // _rend material must use GUI/Text Shader.
        MG_Recruit_BarNote held = Object.FindObjectsOfType<MG_Recruit_BarNote>().Single(x => Build.Get<GameObject>(x, "_holdMask").activeSelf);
        Assert.Equal("GUI/Text Shader", Build.Get<SpriteRenderer>(held, "_rend").material.shader.name);
    }

    [Fact]
    public void SpiderDrumsIsWonByCopyingTheCpuPatternOnItsBeats()
    {
        Game.Start();
        Game.Play(Microgames.SpiderDrums());
        // Inputs here start at 1.2 seconds of the track, later than in the other tapes; after the
        // win RhythmNote.CantFail must be false.
        Drum(("Drum Left", 1.2f), ("Drum Right", 1.5f), ("Drum Left", 1.8f));
        Survive(5);
        Assert.False(RhythmNote.CantFail);
    }

    [Fact]
    public void XylophoneIsWonByCopyingTheCpuSticksOnTheirBeats()
    {
        Game.Start();
        Game.Play(Microgames.Xylophone());
        Drum(("Drum Left", 1.2f), ("Drum Right", 1.5f), ("Drum Left", 1.8f));
        Survive(5);
        Assert.False(RhythmNote.CantFail);
    }

    [Fact]
    public void StopLightIsWonByDrivingOffOnEachGreenBeat()
    {
        Game.Start();
        Game.Play(Microgames.StopLight());
        Drum(("Drum Left", 0.5f), ("Drum Right", 1f), ("Drum Left", 1.5f));
        Survive(5);
    }

    [Fact]
    public void WoodChopIsWonByChoppingEachCutWithTheAxeOfItsSide()
    {
        Game.Start();
        Game.Play(Microgames.WoodChop());
        Drum(("Drum Left", 0.5f), ("Drum Right", 1f), ("Drum Left", 1.5f), ("Drum Right", 1.5f));
        Survive(5);
    }
}
