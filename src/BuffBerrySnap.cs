/*
 * A QTE buff tied to one or more blueberries that changes the target's move speed. Merging adds
 * the other buff's berries and restarts the timer. The buff removes itself once no berry in the
 * list is alive, and on removal it drops every berry and takes the speed change back off.
 */
using System.Collections.Generic;
public class BuffBerrySnap : BuffQTE {
    public List<BlueberryObject> snapBerryList;
    private float changePercent;

    public BuffBerrySnap(BlueberryObject source, float speedChange, float blockTime) : base(blockTime) {
        snapBerryList = new List<BlueberryObject>() { source };
        changePercent = speedChange;
    }

    public override void Merge(Buff sameBuff) {
        base.Merge(sameBuff);
        BuffBerrySnap buff = sameBuff as BuffBerrySnap;
        // Merged berries join the list, so all of them must die before the buff ends on its own.
        snapBerryList.AddRange(buff.snapBerryList);
    }

    public override void Update(float time) {
        base.Update(time);

        bool isRemove = true;
        foreach (var berry in snapBerryList) {
            if (berry.isAlive) {
                isRemove = false;
            }
        }
        if (isRemove) {
            target.RemoveBuff(this);
        }
    }

    public override bool OnCast(CreatureObject target) {
        if (!base.OnCast(target)) {
            return false;
        }
        // Keeps the amount ChangeMoveSpeed reports as applied, so OnRemoveInside subtracts exactly
        // that amount.
        changePercent = target.ChangeMoveSpeed(changePercent);
        return true;
    }

    public override void OnRemoveInside() {
        base.OnRemoveInside();
        for (int i = 0; i < snapBerryList.Count; i++) {
            if (snapBerryList[i] != null) {
                snapBerryList[i].Drop();
            }
        }
        target.ChangeMoveSpeed(-changePercent);
    }
}
