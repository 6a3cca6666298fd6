/*
 * Creature that fires its bullet emitter at the target on the attack animation event and alerts
 * nearby creatures on the call_help event.
 */
using Spine;
using UnityEngine;

public class GrapefruitObject : CreatureObject {
    public BulletEmitter emitter;

    public override void Init(int? id = null) {
        base.Init(id);
        emitter.Init(ID, Faction);
    }

    protected override void OnSpineEvent(TrackEntry trackEntry, Spine.Event e) {
        base.OnSpineEvent(trackEntry, e);
        if (e.Data.Name == "attack") {
            // With no target, the attack frame does nothing.
            if (target == null) return;
            var direction = target.position - emitter.transform.position;
            FlipX(direction);
            emitter.Emit(direction);
        } else if (e.Data.Name == "call_help") {
            // The search covers only this object's own layer, in a radius of twice alertDistance;
            // for example, alertDistance 3 gives a radius of 6.
            int mask = 1 << gameObject.layer;
            foreach (var item in Physics2D.OverlapCircleAll(transform.position, alertDistance * 2, mask)) {
                var creature = item.GetComponentInParent<CreatureObject>();
                if (creature == null) continue;
                creature.SendAlert();
            }
        }
    }
}
