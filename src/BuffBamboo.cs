/*
 * Turns a PandaaPlayerObject target into bamboo when cast and back into the panda form when
 * removed.
 */
using Mirror;
using UnityEngine;

public class BuffBamboo : ResidentBuff
{
    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target)) return false;
        (target as PandaaPlayerObject).TurnToBamboo();
        return true;
    }

    /// <summary>
    /// The target is taken through an as-cast, so it must be a PandaaPlayerObject.
    /// </summary>
    public override void OnRemoveInside()
    {
        (target as PandaaPlayerObject).TurnToPandaa();
    }
}
