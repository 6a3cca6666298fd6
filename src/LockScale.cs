/*
 * Captures world scale on Awake, then each LateUpdate recomputes local scale from the parent and
 * that value.
 */
using UnityEngine;

public class LockScale : MonoBehaviour {
    private Vector3 scale;
    void Awake() {
        this.scale = transform.lossyScale;
    }
    void LateUpdate() {
        transform.localScale = GlobalFunction.GetLocalScale(transform.parent, this.scale);
    }
}
