/*
 * Gives an object a save slot inside SceneStorageManager's data, identified by its name plus its
 * position scaled and rounded. Setup adds the serialize callback. If the current scene has a saved
 * entry, Setup restores Data and runs the deserialize callback at once. It then registers the item
 * for the next save.
 */
using SimpleJSON;
using UnityEngine;

public class StorageItem : MonoBehaviour {

    public string StorageID { get; private set; }
    public JSONNode Data { get; set; }
    public System.Action OnSerialize;

    void Awake() {
        // Each axis is multiplied by 100 and rounded. For example, "Chest" at (1.234, 2, 0) gives
        // "Chest(123, 200, 0)". Two same-named objects whose positions round to the same values
        // share an ID.
        StorageID = name + new Vector3Int(Mathf.RoundToInt((transform.position*100).x), 
        				Mathf.RoundToInt((transform.position*100).y),
						Mathf.RoundToInt((transform.position*100).z));
    }

    public void Setup(System.Action OnSerialize, System.Action OnDeserialize) {
        this.OnSerialize += OnSerialize;
        if (SceneStorageManager.SharedInstance.NeedDeserialize) {
            Data = SceneStorageManager.SharedInstance.GetData(StorageID);
            OnDeserialize();
        }
        SceneStorageManager.SharedInstance.AddStorageItem(this);
    }

    /// <summary>
    /// Data is null until a save or a restore assigns it.
    /// </summary>
    public void SetData(string key, JSONNode value) {
        Data[key] = value;
    }

    public JSONNode GetData(string key) {
        if (Data == null) {
            return null;
        }
        return Data[key];
    }
}
