/*
 * Keeps a child upright by flipping it 180° about X while its parent's Z rotation faces left; it
 * runs in the editor too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FlipX : MonoBehaviour
{
    private void LateUpdate()
    {
        if (transform.parent == null)
        {
            Debug.LogError("FlipX脚本必须有父物体");
            return;
        }
        var angle = transform.parent.rotation.eulerAngles.z;
        // eulerAngles.z is 0 to 360, so 270 becomes -90 and the ±90 test works.
        if (angle > 180)
            angle -= 360;
        if (angle > 90 || angle < -90)
            transform.localRotation = Quaternion.Euler(180, 0, 0);
        else
            transform.localRotation = Quaternion.Euler(0, 0, 0);
    } 
}
