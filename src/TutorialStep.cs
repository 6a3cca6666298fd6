/*
 * Shows tipUI when a non-trigger collider enters this trigger and hides it when one leaves.
 * Showing happens only on the server, while hiding happens anywhere.
 */
using UnityEngine;
using Mirror;

public class TutorialStep : MonoBehaviour 
{
    public Transform tipUI;
    private void OnTriggerEnter2D(Collider2D collision) {

        if (!NetworkServer.active) {
            return;
        }
        if (collision.isTrigger) {
            return;
        }
        tipUI.gameObject.SetActive(true);
    }

    private void OnTriggerExit2D(Collider2D collision) {
        if (collision.isTrigger) {
            return;
        }
        tipUI.gameObject.SetActive(false);
    }
}
