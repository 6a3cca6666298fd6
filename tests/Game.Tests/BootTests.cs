using System;
using System.IO;
using System.Reflection;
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
            Directory.Delete(dataDir, true);
        }
    }

    /// <summary>
    /// Starts the game the way start/Program.cs does, as a new process in dataDir would, and
    /// returns the scene it loads after Splash, once that scene has run a frame.
    /// </summary>
    static string Boot(string dataDir)
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
        EngineHost.Reset();
        // Static state that a new process starts without.
        SetStatic(typeof(GameManager), "managerPool", null);
        GameManager.IsIniting = false;
        SetStatic(typeof(NorbeVexPlayerPrefs), "json", null);
        SetStatic(typeof(BGMManager), "applicationIsQuitting", false);

        string nextScene = null;
        UnityAction<Scene, LoadSceneMode> onLoaded = (scene, mode) =>
        {
            if (scene.name == "Splash")
                CreateSceneScript<SplashScene>();
            else
                nextScene = scene.name;
        };
        SceneManager.sceneLoaded += onLoaded;
        try
        {
            CreateSceneScript<EmptyScene>();
            Assert.True(EngineHost.RunUntil(() => nextScene != null, 30f), "no scene loaded after Splash");
            EngineHost.Step(1f / 60f);
        }
        finally
        {
            SceneManager.sceneLoaded -= onLoaded;
        }
        Assert.Equal(nextScene, SceneManager.GetActiveScene().name);
        return nextScene;
    }

    /// <summary>
    /// The script an absent scene holds, with a blank object for each of its UI fields, set before
    /// Awake runs.
    /// </summary>
    static void CreateSceneScript<T>() where T : MonoBehaviour
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        T script = go.AddComponent<T>();
        foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (!typeof(Component).IsAssignableFrom(field.FieldType))
                continue;
            GameObject blank = new GameObject(field.Name, typeof(RectTransform));
            blank.transform.SetParent(go.transform, false);
            Component blankComponent = blank.GetComponent(field.FieldType);
            if (blankComponent == null)
                blankComponent = blank.AddComponent(field.FieldType);
            field.SetValue(script, blankComponent);
        }
        go.SetActive(true);
    }

    static void SetStatic(Type type, string name, object value)
    {
        type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
    }
}
