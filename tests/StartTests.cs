using System;
using System.IO;
using GamePlayer;
using UnityEngine;
using Xunit;

// The program's start: where the save is kept from one launch to the next, and the scene a launch opens.
public class StartTests
{
    [Fact]
    public void TheSaveIsKeptInTheUsersConfigFolderFromOneLaunchToTheNext()
    {
        // A fresh config folder, so an earlier save can't make the test pass.
        string config = Directory.CreateTempSubdirectory().FullName;
        string before = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
        try
        {
            string save = Path.Combine(config, "unity3d", "Melnero", "MicroGames");
            Game.Start();
            // Game.Start sets a path of its own, which isn't the user's save folder.
            Assert.NotEqual(save, Application.persistentDataPath);
            // A launch of the program sets no path of its own.
            Application.persistentDataPath = null;
            Assert.Equal(save, Application.persistentDataPath);
            FileBasedPrefs.SetString("HasPlayedIntro", "true");

            Game.Start();
            // Cleared again after the second start, so the save is read back from the user folder.
            Application.persistentDataPath = null;
            Assert.Equal("true", FileBasedPrefs.GetString("HasPlayedIntro"));
            Assert.True(File.Exists(Path.Combine(save, "saveData.txt")));
        }
        finally
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", before);
            // Reset before the folder is deleted, so the save in it is released first.
            Host.Reset();
            Directory.Delete(config, true);
        }
    }

    [Fact]
    public void ALaunchOpensTheIntroUntilTheSaveSaysItWasPlayedThenTheTitle()
    {
        Game.Start();
        Assert.Equal(Scenes.Intro, Program.FirstScene());
        FileBasedPrefs.SetString("HasPlayedIntro", "true");
        // Only the "HasPlayedIntro" pref changes between the two calls.
        Assert.Equal(Scenes.TitleScreen, Program.FirstScene());
    }
}
