/*
 * Keeps this object unrotated while it follows its parent, and runs in edit mode too. At Awake it
 * records its offset from the parent in the parent's unrotated frame. Each LateUpdate then clears
 * its rotation and moves it to that offset turned by the parent's local rotation.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LockRotation : MonoBehaviour
{
    public Vector2 offset;

    private void Awake()
    {
        // Stored in a Vector2, so the z part of the offset is dropped.
        offset = Quaternion.Inverse(transform.parent.localRotation) * (transform.position - transform.parent.position);
    }

    private void LateUpdate()
    {
        transform.rotation = Quaternion.identity;

        Vector3 newPos = transform.parent.position + transform.parent.localRotation * offset;
        // z is taken from the current position because the stored offset has none.
        newPos.z = transform.position.z;
        transform.position = newPos;
    }
}
