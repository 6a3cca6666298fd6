/*
 * On the server, starts the game through LogicManager, in boss-rush mode when isBossRush is set.
 * This happens the first time a non-trigger collider with a PlayerController in its children stays
 * in this trigger. hadTrigger limits it to once per instance.
 */
using UnityEngine;
using Mirror;
using NorbeVex;

public class StartGameTrigger : MonoBehaviour
{
    public bool isBossRush;
    private bool hadTrigger;
    private void OnTriggerStay2D(Collider2D other)
    {
        if (!NetworkServer.active)
        {
            return;
        }

        if (other.isTrigger)
        {
            return;
        }

        if (other.GetComponentInChildren<PlayerController>() != null && !hadTrigger)
        {
            hadTrigger = true;
            GameManager.GetManager<LogicManager>().WaitStartGame(isBossRush);
        }
    }
}
