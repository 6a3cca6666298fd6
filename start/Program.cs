using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays the engine's part for the first scenes of the game. Scenes are not written, so the start
/// puts in the one script each of the first two scenes holds: EmptyScene, and SplashScene once the
/// game loads "Splash", each with blank stand-ins for its UI fields. Everything else is the game's
/// own code. The player loop then runs until the game has loaded its next scene (OpeningScene on a
/// first launch, Basement after) and run a frame there.
/// </summary>
public static class Program
{
    const float FrameTime = 1f / 60f;
    const float MaxSeconds = 30f;

    public static int Main(string[] args)
    {
        Console.WriteLine("Saves in " + Application.persistentDataPath);
        string nextScene = null;
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            Console.WriteLine("Scene loaded: " + scene.name);
            if (scene.name == "Splash")
                CreateSceneScript<SplashScene>();
            else
                nextScene = scene.name;
        };

        CreateSceneScript<EmptyScene>();
        bool loaded = EngineHost.RunUntil(() => nextScene != null, MaxSeconds, FrameTime);
        if (!loaded)
        {
            Console.WriteLine("No scene after Splash loaded within " + MaxSeconds + " s; the scene is " + SceneManager.GetActiveScene().name + ".");
            return 1;
        }
        // The first frame of the new scene.
        EngineHost.Step(FrameTime);
        Console.WriteLine("Booted into " + nextScene + ".");
        return 0;
    }

    /// <summary>
    /// Makes the scene's object holding script T, with a blank object for every UI field the scene
    /// would have wired. The object is activated only after the fields are set, since a scene's
    /// fields are in place before Awake.
    /// </summary>
    static T CreateSceneScript<T>() where T : MonoBehaviour
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        T script = go.AddComponent<T>();
        foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (!typeof(Component).IsAssignableFrom(field.FieldType) || field.GetValue(script) != null)
                continue;
            GameObject blank = new GameObject(field.Name, typeof(RectTransform));
            blank.transform.SetParent(go.transform, false);
            Component blankComponent = blank.GetComponent(field.FieldType);
            if (blankComponent == null)
                blankComponent = blank.AddComponent(field.FieldType);
            field.SetValue(script, blankComponent);
        }
        go.SetActive(true);
        return script;
    }
}
