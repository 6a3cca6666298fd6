using System;
using System.IO;
using System.Reflection;
using NorbeVex;
using UnityEngine;

/// <summary>
/// Puts the engine back at its start, with a save folder of the test's own, and clears the game's
/// static state that a new process starts without (the managers, the cached preferences).
/// </summary>
public static class TestGame
{
    public static string Reset()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        EngineHost.Reset();
        SetStatic(typeof(GameManager), "managerPool", null);
        GameManager.IsIniting = false;
        SetStatic(typeof(NorbeVexPlayerPrefs), "json", null);
        SetStatic(typeof(BGMManager), "applicationIsQuitting", false);
        return dir;
    }

    static void SetStatic(Type type, string name, object value)
    {
        type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
    }
}
