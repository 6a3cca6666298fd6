/*
 * A leader peach that forwards every hit to its behavior tree as a Hurt event. It summons one
 * minion whenever its animation fires spawn_deadFruit, and three more after its hide coroutine
 * finishes.
 */
using System;
using BehaviorDesigner.Runtime;
using UnityEngine;
using Random = UnityEngine.Random;

public class PeachLeaderObject : PeachObject
{
    protected override void Hurt(DamageInfo damageInfo)
    {
        base.Hurt(damageInfo);

        behavior.SendEvent("Hurt");
    }

    protected override void OnSpineEvent(Spine.TrackEntry trackEntry, Spine.Event e)
    {
        base.OnSpineEvent(trackEntry, e);

        if (e.Data.Name == "spawn_deadFruit")
        {
            SummonMinion();
        }
    }

    protected override System.Collections.IEnumerator HideCoroutine()
    {
        yield return base.HideCoroutine();

        for(int i = 0; i < 3; i++)
        {
            SummonMinion();
        }
    }
}
