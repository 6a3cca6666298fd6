/*
 * Swaps between two GameObjects as solid colliders enter or leave this trigger: entering shows
 * nearObject and hides farObject, and leaving does the reverse.
 */
using Mirror;
using UnityEngine;

public class NearObject : MonoBehaviour
{
    public GameObject nearObject;
    public GameObject farObject;

    public virtual void OnTriggerEnter2D(Collider2D targetCollider)
    {
        // Trigger colliders are ignored, so only solid bodies switch the objects.
        if (targetCollider.isTrigger) return;
        nearObject.SetActive(true);
        farObject.SetActive(false);
    }

    public void OnTriggerExit2D(Collider2D targetCollider)
    {
        // There is no count of bodies inside, so the first solid body to leave switches back to
        // farObject even if another is still inside.
        if (targetCollider.isTrigger) return;
        nearObject.SetActive(false);
        farObject.SetActive(true);
    }
}
