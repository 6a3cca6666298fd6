using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Puts the engine back at its start, with a save folder of the test's own.
/// </summary>
public static class TestGame
{
    public static string Reset()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        EngineHost.Reset();
        return dir;
    }
}
