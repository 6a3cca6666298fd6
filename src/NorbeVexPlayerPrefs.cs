/*
 * Key-value settings are kept in one SimpleJSON object that is loaded lazily from the
 * "PLAYERPREFS" store through MultiPlatformFileIO and written back only by Save or DeleteAll. If
 * nothing is loaded or the key is absent, the getters return the default the caller passes in. If
 * loading produced nothing, the setters first create an empty object. Set and DeleteKey change
 * only the in-memory object, so Save must be called for changes to persist.
 */
using UnityEngine;
using SimpleJSON;

public static class NorbeVexPlayerPrefs
{
    static readonly string PLAYERPREFS = "PLAYERPREFS";

    static SimpleJSON.JSONNode json;
    /// <summary>
    /// Loads on first access; while the load keeps returning null, each access tries loading again,
    /// until a setter or DeleteAll assigns an object.
    /// </summary>
    static SimpleJSON.JSONNode JSON
    {
        get
        {
            if (json == null)
            {
                json = MultiPlatformFileIO.Load(PLAYERPREFS);
            }
            return json;
        }
    }        

    public static bool HasKey(string key)
    {
        if (JSON == null)
        {
            return false;
        }
        return JSON[key] != null;
    }

    public static void DeleteKey(string key)
    {
        if (JSON == null)
        {
            return;
        }
        JSON[key] = null;
    }

    /// <summary>
    /// Returns defalutValue both when no store could be loaded and when the indexer result compares
    /// equal to null for this key.
    /// </summary>
    public static string GetString(string key, string defalutValue = null)
    {
        if (JSON == null || JSON[key] == null)
        {
            return defalutValue;
        }
        return JSON[key];
    }

    public static void SetString(string key, string value)
    {
        if (JSON == null)
        {
            json = new SimpleJSON.JSONObject();
        }
        JSON[key] = value;
    }

    public static int GetInt(string key, int defalutValue = 0)
    {
        if (JSON == null || JSON[key] == null)
        {
            return defalutValue;
        }
        return JSON[key];
    }

    public static void SetInt(string key, int value)
    {
        if (JSON == null)
        {
            json = new SimpleJSON.JSONObject();
        }
        JSON[key] = value;
    }

    public static bool GetBool(string key, bool defalutValue = false)
    {
        if (JSON == null || JSON[key] == null)
        {
            return defalutValue;
        }
        return JSON[key];
    }

    public static void SetBool(string key, bool value)
    {
        if (JSON == null)
        {
            json = new SimpleJSON.JSONObject();
        }
        JSON[key] = value;
    }

    public static float GetFloat(string key, float defalutValue = 0)
    {
        if (JSON == null || JSON[key] == null)
        {
            return defalutValue;
        }
        return JSON[key];
    }

    public static void SetFloat(string key, float value)
    {
        if (JSON == null)
        {
            json = new SimpleJSON.JSONObject();
        }
        JSON[key] = value;
    }

    public static void Save(bool willShowTip = true)
    {
        // With nothing loaded or set, an empty object is saved instead of null; willShowTip is
        // passed through unchanged.
        MultiPlatformFileIO.Save(PLAYERPREFS, JSON ?? new SimpleJSON.JSONObject(), willShowTip);
    }

    public static void DeleteAll()
    {
        // Replaces all keys with an empty object and writes it at once, using Save's default
        // willShowTip of true.
        json = new SimpleJSON.JSONObject();
        Save();
    }
}
