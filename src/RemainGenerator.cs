/*
 * Empty base hook for leaving remains at a given rotation.
 */
using UnityEngine;

public class RemainGenerator : MonoBehaviour {
    public virtual void Generate(Quaternion rotation) {

    }
}
