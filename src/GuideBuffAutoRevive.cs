/*
 * Tutorial buff that, just before the player would be killed, revives them, heals 20 HP, shows the
 * heal effect and moves them to a set position.
 */
using Mirror;
using UnityEngine;

public class GuideBuffAutoRevive : Buff
{
    private Transform revivePos;

    public GuideBuffAutoRevive(Transform revivePos)
    {
        this.revivePos = revivePos;
        Priority = 1;
    }
    public override void BeforeKilled()
    {
        (target as PlayerObject).Revive();
        target.HealHp(20);
        target.RpcAttachFollowFX(GlobalConstant.KeyFXHeal);
        ClientManager.Instance.RpcSetPosition(target.gameObject, revivePos.position);
    }
}
