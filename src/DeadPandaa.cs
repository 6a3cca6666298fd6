/*
 * Corpse marker for a player: Setup subscribes it to the player's revive event, which puffs smoke
 * here and destroys it, and OnDestroy unsubscribes.
 */
using UnityEngine;

public class DeadPandaa : MonoBehaviour
{
    private PandaaPlayerObject player;

    public void Setup(PandaaPlayerObject player)
    {
        this.player = player;
        player.OnRevice += OnPlayerRevice;
    }

    private void OnDestroy() {
        if (player != null)
        {
            player.OnRevice -= OnPlayerRevice;
        }
    }

    void OnPlayerRevice()
    {
        PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyFXSmokeM).transform.position = transform.position;
        Destroy(gameObject);
    }
}
