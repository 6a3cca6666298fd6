/*
 * Keeps this object at the main camera's x and y, leaving its own z. It scales the object with
 * orthographic size, so size 8 gives scale 1 and 16 gives 2.
 */
using UnityEngine;

public class FollowCamera : MonoBehaviour {
    private void Update()
    {
        var camera = Camera.main;
        if (camera != null)
        {
            var cameraPos = camera.transform.position;
            transform.position = new Vector3(cameraPos.x, cameraPos.y, transform.position.z);

            transform.localScale = camera.orthographicSize / 8 * Vector3.one;
        }
    }
}
