/*
 * Keeps each saved room's state in one JSON object keyed by save key, and drives scene loads
 * through SceneTransition. StorageItems register while a scene runs. SaveCurrentSceneFunction
 * writes the scene name and each item's data under a key, then empties the registry. Loading a
 * visited room sets currentSceneKey so items in the new scene can read their data back. On the
 * server, saves and key changes are also sent to clients through ClientManager RPCs.
 */
using L = I2.Loc.LocalizationManagerUtils;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class SceneStorageManager : MonoBehaviour {

    static SceneStorageManager m_sharedInstance;
    JSONObject data;
    List<StorageItem> m_storageItemList;
    
    
    private string currentSceneKey;

    SceneTransition sceneTransition;

    /// <summary>
    /// Created on first use from the "SceneStorageManager" prefab in Resources and kept across
    /// scene loads. That prefab must also carry a SceneTransition. Returns null outside play mode.
    /// </summary>
    public static SceneStorageManager SharedInstance {
        get {
            if (!Application.isPlaying) {
                return null;
            }
            if (m_sharedInstance == null) {
                GameObject obj = GameObject.Instantiate<GameObject>(Resources.Load<GameObject>("SceneStorageManager"));
                GameObject.DontDestroyOnLoad(obj);
                m_sharedInstance = obj.GetComponent<SceneStorageManager>();
                m_sharedInstance.data = new JSONObject();
                m_sharedInstance.m_storageItemList = new List<StorageItem>();
                m_sharedInstance.sceneTransition = obj.GetComponent<SceneTransition>();
            }

            return m_sharedInstance;
        }
    }

    /// <summary>
    /// True only when a key is set and data holds an entry for it, as when re-entering a room that
    /// was saved earlier.
    /// </summary>
    public bool NeedDeserialize {
        get {
            return currentSceneKey != null && data[currentSceneKey] != null;
        }
    }

    /// <summary>
    /// Busy while a fade runs or while any key still holds the loading lock.
    /// </summary>
    public bool IsLoading {
        get{
            return sceneTransition.IsFading || isLoading;
        }
    }

    /// <summary>
    /// The lock is held per string key, and every scene load clears all keys.
    /// </summary>
    private MultiBool isLoading = new MultiBool();

    void Awake() {
        NorbeVex.EventDispatcher.Instance.AddListener<NorbeVex.GamePrepairEvent>(OnGamePrepair);
        SceneManager.sceneLoaded += ChangeScene;


        
    }

    void OnDestroy()
    {
        NorbeVex.EventDispatcher.Instance.RemoveListener<NorbeVex.GamePrepairEvent>(OnGamePrepair);
        SceneManager.sceneLoaded -= ChangeScene;
    }

    public void LockLoading(string key) {
        isLoading.SetTrue(key);
    }

    public void CancelLoading(string key) {
        isLoading.SetFalse(key);
    }

    private void ChangeScene(Scene arg0, LoadSceneMode arg1)
    {
        isLoading.Clear();
    }

    /// <summary>
    /// Saves locally and, on the server, asks clients to run the same save under the same key.
    /// </summary>
    public void SaveCurrentScene(string _saveKey) {
        SaveCurrentSceneFunction(_saveKey);
        if (Mirror.NetworkServer.active) {
            ClientManager.Instance.RpcSaveCurrentScene(_saveKey);
        }
    }
    
    /// <summary>
    /// Any earlier save under the same key is replaced. Each registered item gets a fresh child
    /// object as its Data before its serialize callback runs, so the callback writes into that
    /// child. Clearing the list afterwards means only items that register again in the next scene
    /// take part in the next save.
    /// </summary>
    public void SaveCurrentSceneFunction(string _saveKey) {
        data[_saveKey] = null;
        data.Add(_saveKey, new JSONObject());
        data[_saveKey].Add("SceneName", SceneManager.GetActiveScene().name);
        for (int i = 0; i < m_storageItemList.Count; i++) {
            //debug 重载关卡后ismutex的代码会产生未知错误
            if(m_storageItemList[i] != null){
                data[_saveKey].Add(m_storageItemList[i].StorageID, new JSONObject());
                m_storageItemList[i].Data = data[_saveKey][m_storageItemList[i].StorageID];
                m_storageItemList[i].OnSerialize();
            }
        }
        m_storageItemList.Clear();
    }

    /// <summary>
    /// A visited room reloads under the key sceneName + pos, which has to match the key its state
    /// was saved under. An unvisited room loads fresh with no key.
    /// </summary>
    public void LoadScene(RoomNode nextRoom, Action callback = null) {
        if (nextRoom.HadLoad) {
            LoadUsedScene(nextRoom.sceneName + nextRoom.pos, callback);
        } else {
            LoadNewScene(nextRoom.sceneName, callback);
        }
        
    }

    //debug,现在不进行pause，不使用loading条，去转场界面实现
    private void LoadUsedScene(string _saveKey, Action callback = null) {
        // Calls made during a fade or while locked are dropped, and their callback never runs.
        if (IsLoading) {
            return;
        }
        if (data[_saveKey] == null) {
            Debug.LogError("没有这个存档");
        }
        // The key is set before the scene loads, so items in the new scene see NeedDeserialize as
        // true during Setup.
        currentSceneKey = _saveKey;

        if (Mirror.NetworkServer.active) {
            ClientManager.Instance.RpcSetSceneKey (_saveKey);
        }

        sceneTransition.LoadScene(data[_saveKey]["SceneName"].Value, callback);
    }

    /// <summary>
    /// Sets the key without loading anything, so items set up afterwards read from that save.
    /// </summary>
    public void SetScenekey(string _saveKey) {
        currentSceneKey = _saveKey;
    }

    public void LoadNewScene(string _sceneName, Action callback = null) {
        if (IsLoading) {
            return;
        }
        // A null key makes NeedDeserialize false and GetData return null, so items start with
        // their default state.
        currentSceneKey = null;

        if (Mirror.NetworkServer.active) {
            ClientManager.Instance.RpcSetSceneKey (null);
        }

        sceneTransition.LoadScene(_sceneName, callback);
    }

    /// <summary>
    /// Preparing a game throws away every saved room.
    /// </summary>
    private void OnGamePrepair(NorbeVex.GamePrepairEvent e) {
        data = new JSONObject();
    }

    public void AddStorageItem(StorageItem _item) {
        if (m_storageItemList.Contains(_item)) {
            return;
        }
        m_storageItemList.Add(_item);
    }
    
    /// <summary>
    /// Returns null when no key is set. _id is the caller's StorageID.
    /// </summary>
    public JSONNode GetData(string _id) {
        if (currentSceneKey == null) {
            return null;
        }
        return data[currentSceneKey][_id];
    }

    /// <summary>
    /// Returns the live data object itself, and LoadData replaces it wholesale.
    /// </summary>
    public JSONNode Serialize() {
        return data;
    }

    public void LoadData(JSONNode json) {
        data = json.AsObject;
    }

    //一般用于新游戏时
    public void ClearData() {
        data = new JSONObject();
    }
}
