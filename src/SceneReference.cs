/*
 * A serializable scene path string that converts implicitly to that string, so it can be passed
 * wherever a path is expected; its serialization callbacks do nothing.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;


[Serializable]
public class SceneReference : ISerializationCallbackReceiver {
    [SerializeField] private string scenePath = string.Empty;
    public string ScenePath {
        get { return scenePath; }
        set { this.scenePath = value; }
    }

    public static implicit operator string(SceneReference sceneReference) {
        return sceneReference.ScenePath;
    }

    public void OnBeforeSerialize() {
    }

    public void OnAfterDeserialize() {
    }
}
