/*
 * Hides the ceiling and shows the interior objects while a player in the trigger is above this
 * object's local origin. When the player leaves below the origin, it restores them and fires the
 * GetOut animation. The activeInHierarchy checks make each switch happen once per crossing.
 */
using UnityEngine;

public class IndoorBuilding : MonoBehaviour
{
    public GameObject ceiling;

    public GameObject[] hideList;

    public void OnTriggerStay2D(Collider2D sender)
    {
        var playerController = sender.GetComponentInChildren<PlayerController>();

        if (playerController != null)
        {
            // This is checked on every stay callback, so the ceiling hides on the first frame the
            // player's local y becomes positive.
            if (transform.InverseTransformPoint(playerController.transform.position).y > 0
             && ceiling.activeInHierarchy)
            {
                ceiling.SetActive(false);
                for (int i = 0; i < hideList.Length; i++)
                    hideList[i].SetActive(true);
            }
        }
    }

    public void OnTriggerExit2D(Collider2D sender)
    {
        var playerController = sender.GetComponentInChildren<PlayerController>();

        if (playerController != null)
        {
            if (transform.InverseTransformPoint(playerController.transform.position).y < 0
             && !ceiling.activeInHierarchy)
            {
                ceiling.SetActive(true);
                for (int i = 0; i < hideList.Length; i++)
                    hideList[i].SetActive(false);
                // GetOut fires only when the ceiling is actually restored, not on every exit.
                GetComponent<Animator>().SetTrigger("GetOut");
            }
        }
    }
}
