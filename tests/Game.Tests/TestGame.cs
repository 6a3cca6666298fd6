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

    /// <summary>
    /// The script an absent scene holds, with a blank object for each of its component,
    /// GameObject and array fields, set before Awake runs as a scene's fields are.
    /// </summary>
    public static T CreateSceneScript<T>() where T : MonoBehaviour
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        T script = go.AddComponent<T>();
        foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (field.FieldType == typeof(GameObject))
                field.SetValue(script, BlankChild(go, field.Name));
            else if (field.FieldType.IsArray)
                field.SetValue(script, Array.CreateInstance(field.FieldType.GetElementType(), 0));
            // A room exit is a scene piece of its own, placed by the tests that use one.
            else if (typeof(Component).IsAssignableFrom(field.FieldType) && field.FieldType != typeof(RoomExit))
            {
                GameObject blank = BlankChild(go, field.Name);
                Component c = blank.GetComponent(field.FieldType);
                field.SetValue(script, c != null ? c : blank.AddComponent(field.FieldType));
            }
        }
        go.SetActive(true);
        return script;
    }

    static GameObject BlankChild(GameObject parent, string name)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static void SetStatic(Type type, string name, object value)
    {
        type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
    }
}
