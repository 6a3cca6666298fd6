/*
 * Spin-up gun whose effective interval, dynamicInterval divided by attackRateMultiple, starts at
 * maxAttackInterval and shrinks with each shot until it reaches attackInterval. The interval
 * resets on Setup, AttackStart and a successful Reload. Each shot replays an animation lasting
 * half the interval, locally and through an RPC for pure clients. Setup binds a child DynamicY to
 * the owner's body StaticY, and Reset unbinds it.
 */
using NorbeVex.Mixed;
using UnityEngine;
using System;
using Mirror;
using NorbeVex;

public class GatlinRangedWeapon : AutomaticRangedWeapon
{
    public float maxAttackInterval = 1.5f;

    public float intervalChangeRatio = 0.8f;

    public override float AttackInterval { get { return dynamicInterval / attackRateMultiple; } }

    public BiboxAnimation biboxAnimation;

    public float dynamicInterval;

    public override void Setup()
    {
        base.Setup();
        dynamicInterval = maxAttackInterval;
        var dynamicY = GetComponentInChildren<DynamicY>();
        if (dynamicY != null)
        {
            dynamicY.SetTarget(owner.bodyRenderer.GetComponent<StaticY>());
        }
    }

    public override void Reset()
    {
        base.Reset();
        var dynamicY = GetComponentInChildren<DynamicY>();
        if (dynamicY != null)
        {
            dynamicY.SetTarget(null);
        }
    }

    public override void AttackStart()
    {
        base.AttackStart();
        dynamicInterval = maxAttackInterval;
    }

    protected override void AttackInside(AttackInfo info)
    {
        base.AttackInside(info);
        // With max 1.5, ratio 0.8 and attackInterval 0.5, the interval goes 1.5, 1.2, 0.96, 0.768,
        // 0.614, 0.492, and on the next shot it settles at 0.5.
        if (dynamicInterval > attackInterval)
        {
            dynamicInterval *= intervalChangeRatio;
        }
        else
        {
            dynamicInterval = attackInterval;
        }
        biboxAnimation.duration = dynamicInterval / 2;
        biboxAnimation.Replay();
        RpcAttackInside();
    }

    [ClientRpc]
    private void RpcAttackInside()
    {
        // A host has already replayed the animation in AttackInside.
        if (NetworkServer.active)
        {
            return;
        }

        biboxAnimation.duration = dynamicInterval / 2;
        biboxAnimation.Replay();
    }

    public override bool Reload(Action callback = null)
    {
        bool result = base.Reload(callback);
        // The spin-up resets only when the reload actually started.
        if (result)
            dynamicInterval = maxAttackInterval;
        return result;
    }

}
