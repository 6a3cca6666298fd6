/*
 * Moves the renderer to the "Shadow" sorting layer once changeTime seconds have passed. This
 * happens only once, because neither the timer nor the flag is ever reset.
 */
using UnityEngine;

public class FallToShadow : MonoBehaviour {
    public float changeTime;
    private float timer;
    private bool isChanged;

    void Update() {
        timer += Time.deltaTime;

        if(isChanged == false && timer > changeTime) {
            isChanged = true;
            GetComponent<Renderer>().sortingLayerName = "Shadow";
        }
    }

}
