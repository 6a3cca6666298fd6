/*
 * A creature that cannot be repelled and uses a sand-hiding run animation while it has a target,
 * and "run" otherwise.
 */
using UnityEngine;

public class MangoObject : CreatureObject
{

    protected override void Awake()
    {
        base.Awake();
        this.canRepel = false;
    }

    public override void SeekTo(Vector2 endPos, System.Action callback, bool isInterrupt)
    {
        if (this.target != null)
        {
            this.moveAnimation = "run_hide_in_sand";
        }
        else
        {
            this.moveAnimation = "run";
        }

        // Always forwards isInterrupt as false, whatever the caller passed.
        base.SeekTo(endPos, callback, false);
    }
}
