/*
 * Spins the object about z at speed degrees per second, adding for anticlockwise and subtracting
 * otherwise, rebuilt from Euler angles each frame.
 */
using UnityEngine;


public class SelfRotation : MonoBehaviour
{
    public bool isAnticlockwise;
    public float speed;

    // Update is called once per frame
    void Update () {
        var rotation = transform.rotation.eulerAngles;
        if (isAnticlockwise)
            rotation.z += speed * Time.deltaTime;
        else
            rotation.z -= speed * Time.deltaTime;        
        transform.rotation = Quaternion.Euler(rotation);
    }
}
