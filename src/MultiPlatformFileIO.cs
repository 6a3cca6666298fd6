/*
 * Saves and loads JSON as binary files under Application.persistentDataPath, named after the given
 * key with a .sav extension. Every successful load also rewrites a "Backups" copy of the key. If
 * reading the main file throws, the backup is loaded instead and also saved under the key plus
 * "Date" and the day in yyyyMMdd form. Saving null writes an empty object, which is how Clear
 * empties a file.
 */
using System.IO;
using UnityEngine;
using SimpleJSON;

using NorbeVex;

public class MultiPlatformFileIO {
    public static void Save(string file, JSONNode json, bool willShowTip = true) {
        if (json == null) {
            json = new JSONObject();
        }

        DefaultSave(file, json);

        // The saving tip is shown only when the caller allows it and GameManager is no longer
        // initializing.
        if (willShowTip == true && GameManager.IsIniting == false) {
            GameManager.GetManager<UIManager>().ShowSavingTip();
        }
    }

    public static JSONNode Load(string file) {
        return DefaultLoad(file).AsObject;
    }

    public static void Clear(string file) {
        Save(file, null);
    }

    private static void DefaultSave(string file, JSONNode json) {
        string fileName = Application.persistentDataPath + Path.DirectorySeparatorChar + file + ".sav";
        json.SaveToBinaryFile(fileName);
    }

    private static JSONNode DefaultLoad(string file) {
            try {
                var json = DefaultLoadFile(file);
                // Refreshing the backup on each load keeps it at the last state that could be
                // read.
                DefaultSave(file + "Backups", json);
                return json;
            } catch {
                // If the backup also fails to load, the exception reaches the caller.
                var json = DefaultLoadFile(file + "Backups");
                DefaultSave(file + "Date" + System.DateTime.Now.ToString("yyyyMMdd"), json);
                return json;
            }
        }

    private static JSONNode DefaultLoadFile(string file) {

        string filePath = Application.persistentDataPath + Path.DirectorySeparatorChar + file + ".sav";
        // Tries "<key>.sav" first, then the bare key with no extension, and finally returns an
        // empty object. A missing file is therefore not an error and does not trigger the backup
        // path.
        if (File.Exists(filePath)) {
            return JSONNode.LoadFromBinaryFile(filePath);
        } else {
            filePath = Application.persistentDataPath + Path.DirectorySeparatorChar + file;
            if (File.Exists(filePath)) {
                return JSONNode.LoadFromBinaryFile(filePath);
            } else {
                return new JSONObject();
            }
        }
    }

}
