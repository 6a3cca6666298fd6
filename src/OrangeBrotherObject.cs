/*
 * A creature that plays a "born" animation on each Init with its behavior disabled until the
 * animation ends. SeekTo picks a run animation depending on whether a target exists.
 */
using System.Collections;
using UnityEngine;

public class OrangeBrotherObject : CreatureObject
{
    public override void Init(int? id = null)
    {
        base.Init(id);
        this.StartCoroutine(this.BornCoroutine());
    }

    private IEnumerator BornCoroutine()
    {
        var te = this.spine.state.SetAnimation(0, "born", false);
        this.behavior.enabled = false;
        // If SetAnimation returns null, the wait is skipped and behavior is re-enabled at once.
        if (te != null)
        {
            yield return new WaitForSeconds(te.Animation.Duration);
        }

        this.behavior.enabled = true;
    }

    public override void SeekTo(Vector2 endPos, System.Action callback, bool isInterrupt)
    {
        if (this.target != null)
        {
            this.moveAnimation = "run_with_attack";
        }
        else
        {
            this.moveAnimation = "run";
        }

        base.SeekTo(endPos, callback, false);
    }
}
