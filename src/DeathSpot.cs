/*
 * Shows the dead character named by key, loading its avatar sprite from Resources and its ghost
 * Spine skin, and keeping the current one when either is missing. It then plays out_from_body once
 * and queues a looping idle after it.
 */
using NorbeVex;
using UnityEngine;
using Spine.Unity;
using UnityEngine.UI;

public class DeathSpot : MonoBehaviour
{
    public Image player;
    public SkeletonGraphic ghost;

    public void SetPlayer(string key)
    {
        var sprite = Resources.Load<Sprite>("Textures/PlayerDeathAvatar/" + key);
        if (sprite != null)
        {
            player.sprite = sprite;
        }

        Spine.Skin skin = ghost.SkeletonData.FindSkin(key);
        if (skin != null)
        {
            ghost.Skeleton.SetSkin(skin);
            ghost.Skeleton.SetToSetupPose();
        }
        ghost.AnimationState.SetAnimation(0, "out_from_body", false);
        ghost.AnimationState.AddAnimation(0, "idle", true, 0);
    }
}
