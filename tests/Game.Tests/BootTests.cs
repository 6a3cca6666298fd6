/*
 * Boots the game twice on one fresh data directory. The first launch must reach OpeningScene with
 * all managers, the config's player_alpha row, the main camera and the network manager up. The
 * second, sharing the directory, must reach Basement. Boot follows each launch from the empty
 * start scene through Splash, attaching SplashScene when Splash loads and recording the name of
 * the scene loaded after it.
 */
using System;
using System.IO;
using NorbeVex;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests
{
    [Fact]
    public void FirstLaunchBootsIntoTheOpeningAndTheNextIntoTheBasement()
    {
        // A new directory per run, so no files from an earlier run are present.
        string dataDir = Path.Combine(Path.GetTempPath(), "boot-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dataDir);
        try
        {
            Assert.Equal("OpeningScene", Boot(dataDir));
            Assert.NotNull(GameManager.GetManager<DataManager>());
            Assert.NotNull(GameManager.GetManager<LogicManager>());
            Assert.NotNull(GameManager.GetManager<LevelManager>());
            Assert.NotNull(GameManager.GetManager<LootManager>());
            Assert.NotNull(GameManager.GetManager<AchievementManager>());
            Assert.NotNull(GameManager.GetManager<UIManager>());
            Assert.NotNull(GameManager.GetManager<StatisticManager>());
            Assert.NotNull(GameManager.GetManager<PlatformManager>());
            Assert.Contains(GameManager.GetManager<DataManager>().config.Player, row => row.Character == Character.player_alpha);
            Assert.NotNull(CameraController.Main);
            Assert.NotNull(JRNetworkManager.Instance);

            Assert.Equal("Basement", Boot(dataDir));
        }
        finally
        {
            // Removed with its contents even when an assertion fails.
            Directory.Delete(dataDir, true);
        }
    }

    /// <summary>
    /// Starts the game the way start/Program.cs does, as a new process in dataDir would, and
    /// returns the scene it loads after Splash, once that scene has run a frame.
    /// </summary>
    static string Boot(string dataDir)
    {
        TestGame.Reset(dataDir);

        string nextScene = null;
        UnityAction<Scene, LoadSceneMode> onLoaded = (scene, mode) =>
        {
            // Splash gets its scene script on load; any other scene is the one after it.
            if (scene.name == "Splash")
                TestGame.CreateSceneScript<SplashScene>();
            else
                nextScene = scene.name;
        };
        SceneManager.sceneLoaded += onLoaded;
        try
        {
            TestGame.CreateSceneScript<EmptyScene>();
            Assert.True(EngineHost.RunUntil(() => nextScene != null, 30f), "no scene loaded after Splash");
            EngineHost.Step(1f / 60f);
        }
        finally
        {
            // Unhooked even on failure, so the handler does not outlive this boot.
            SceneManager.sceneLoaded -= onLoaded;
        }
        // The recorded scene must also be the active one.
        Assert.Equal(nextScene, SceneManager.GetActiveScene().name);
        return nextScene;
    }
}
