/*
 * Places a fog overlay at the room's centre, tints it for the level type, and primes the camera
 * that draws it. Reset averages the exit positions and picks the colour. It then starts a
 * coroutine that clears the camera once. After that, the camera stops clearing and draws only the
 * FogOfWar layer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NorbeVex;

public class FogOfWar : MonoBehaviour
{
    public GameObject fogItem;
    public Renderer fogRender;
    public FogSetting[] settings;

    Camera renderCamera;

    void Start()
    {
        renderCamera = GetComponent<Camera>();
        Reset();
        fogRender.sortingLayerName = "Top";
        fogRender.sortingOrder = 9999;
    }

    public void Reset()
    {
        var levelManager = GameManager.GetManager<LevelManager>();
        var exits = levelManager.GetRoomExits();
        Vector3 pos = Vector3.zero;
        foreach(var exit in exits)
        {
            var location = exit.exitLocation;
            // Up/Down exits add to y and Left/Right exits add to x, then everything is halved:
            // exits at y=10 and y=-4 give y=3.
            if (location == RoomExit.Location.Up ||
                location == RoomExit.Location.Down)
            {
                pos.y += exit.transform.position.y;
                continue;
            }
            if (location == RoomExit.Location.Left ||
                location == RoomExit.Location.Right)
            {
                pos.x += exit.transform.position.x;
                continue;
            }
        }
        pos /= 2f;

        // Fixed depth, independent of the exits.
        pos.z = 30;
        transform.position = pos;

        //set color
        var levelType = levelManager.LevelType;
        // Every match overwrites the colour, so the last setting for the level type wins.
        foreach (var setting in settings)
        {
            if (setting.levelType != levelType) continue;
            fogRender.material.color = setting.color;
        }

        StartCoroutine(ResetCoroutine());
    }

    IEnumerator ResetCoroutine()
    {
        // GetComponent may find no Camera, leaving nothing to prime.
        if (renderCamera == null) yield break;
        renderCamera.clearFlags = CameraClearFlags.SolidColor;
        renderCamera.backgroundColor = new Color(0, 0, 0, 0);
        // For one frame the camera draws nothing and clears to transparent black, wiping earlier
        // contents.
        renderCamera.cullingMask = 0;
        yield return new WaitForEndOfFrame();
        // With clearing off, each later frame draws over what earlier frames left, so the fog
        // image builds up until Reset runs again.
        renderCamera.clearFlags = CameraClearFlags.Nothing;
        renderCamera.cullingMask = 1 << LayerMask.NameToLayer("FogOfWar");
    } 
}
