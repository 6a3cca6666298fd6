using UnityEngine;

/// <summary>
/// 对玩家的QTE，减慢玩家动画速度，每点位移键让玩家回复动作流畅
/// </summary>
public class BuffQTE : Buff
{
    /// <summary>
    /// The count is truncated when it is stored, so 2.9 becomes 2.
    /// </summary>
    private int blockTime;
    private PlayerController playerController;

    public BuffQTE(float blockTime)
    {
        isUnique = true;
        this.blockTime = (int)blockTime;
    }

    /// <summary>
    /// Registers BlockControl with the controller's OnBlockAction, blocks the player, marks a
    /// player target as in trouble, and adds the QTE icon; OnRemoveInside reverses each of these
    /// steps.
    /// </summary>
    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target))
        {
            return false;
        }
        playerController = target.GetComponent<PlayerController>();
        PlayerObject po = target as PlayerObject;
        if (po != null) po.InTrouble();
        playerController.OnBlockAction += BlockControl;
        playerController.RpcBlock();
        target.AddFX(GlobalConstant.KeyIconQTE);
        return true;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        if (target is PlayerObject) (target as PlayerObject).OutTrouble();
        playerController.OnBlockAction -= BlockControl;
        playerController.RpcUnBlock();
        target.RemoveFX(GlobalConstant.KeyIconQTE);
    }

    public override void BeforeKilled()
    {
        base.BeforeKilled();
        target.RemoveBuff(this);
    }

    private void BlockControl()
    {
        blockTime--;
        // The buff ends only when the count hits exactly 0, so a starting count of 0 or less is
        // never removed here.
        if (blockTime == 0)
        {
            target.RemoveBuff(this);
        }
    }

}
