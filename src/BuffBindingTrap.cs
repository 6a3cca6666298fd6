/*
 * A QTE buff that holds the target at a binding trap. It stops the target and blocks movement
 * under the key "BindingTrap", pulls it toward the trap each frame, and ends when the trap is gone
 * or inactive. Removal frees movement and kills the trap.
 */
using UnityEngine;

public class BuffBindingTrap : BuffQTE {
    public BindingTrap source;

    public BuffBindingTrap(BindingTrap source, float blockTime) : base(blockTime) {
        this.source = source;
    }

    /// <summary>
    /// Empty on purpose, so a second trap neither restarts the timer nor replaces the source.
    /// </summary>
    public override void Merge(Buff sameBuff) { }

    public override void Update(float time) {
        base.Update(time);

        if (source == null || !source.isActiveAndEnabled) {
            target.RemoveBuff(this);
            return;
        }
        var dir = source.BindingPos - target.transform.position;
        // Moves a tenth-of-a-second share of the gap per second: 1 unit away with deltaTime 0.02
        // moves 0.2 units this frame.
        target.transform.Translate(dir / 0.1f * Time.deltaTime);
    }

    public override bool OnCast(CreatureObject target) {
        if (!base.OnCast(target)) {
            return false;
        }
        source.Trap();
        target.Idle();
        target.SetCanNotMove("BindingTrap");
        return true;
    }

    public override void OnRemoveInside() {
        base.OnRemoveInside();
        target.SetCanMove("BindingTrap");
        if (source != null) source.Dead();
    }
}
