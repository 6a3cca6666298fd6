/*
 * Fills a UI image each frame with the ratio of the target's BuffPoisonProcess.
 */
using Mirror;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class FXPoisonProcess : MonoBehaviour, IFXTarget
{
    public Image image;

    private CreatureObject target;

    public void SetTarget(CreatureObject target)
    {
        this.target = target;
    }

    void LateUpdate()
    {
        // Without a target or the buff the fill is left at its last value.
        if (target == null)
        {
            return;
        }
        var buff = target.GetBuff<BuffPoisonProcess>();

        if (buff == null)
        {
            return;
        }

        image.fillAmount = buff.Ratio;
    }


}
