using System;
using System.IO;
using System.Reflection;
using NorbeVex;
using UnityEngine;

/// <summary>
/// Puts the engine back at its start, with a save folder of the test's own, and clears the game's
/// static state that a new process starts without (the managers, the event listeners, the cached
/// preferences, the Basement's intro and restart flags, the queued tips, the explored-map flag).
/// </summary>
public static class TestGame
{
    /// <summary>
    /// With a save folder given, the game starts again on it, as a new process would after a quit.
    /// </summary>
    public static string Reset(string dir = null)
    {
        if (dir == null)
            dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        EngineHost.Reset();
        SetStatic(typeof(GameManager), "managerPool", null);
        SetStatic(typeof(EventDispatcher), "instance", null);
        GameManager.IsIniting = false;
        SetStatic(typeof(NorbeVexPlayerPrefs), "json", null);
        SetStatic(typeof(BGMManager), "applicationIsQuitting", false);
        BasementScene.WillShowIntro = false;
        BasementScene.IsRestart = false;
        TipScene.tips.Clear();
        LevelMap.HadExplored = false;
        return dir;
    }

    static void SetStatic(Type type, string name, object value)
    {
        type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
    }
}
