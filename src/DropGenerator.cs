/*
 * Empty base hook for generating drops from a force vector.
 */
using UnityEngine;

public class DropGenerator : MonoBehaviour {
    public virtual void Generate(Vector2 force) {

    }
}
