using System;
using UnityEngine;

public class BuffCantHurtStatue : Buff {
	private string key;
	public BuffCantHurtStatue() {
		// ID is built from the clock milliseconds plus a random offset.
		ID = DateTime.Now.Millisecond + UnityEngine.Random.Range(0, 100000);
		key = "BuffCantHurtStatue" + UnityEngine.Random.Range(int.MinValue, int.MaxValue);
		fxName = GlobalConstant.KeyFXEnemyShield;
	}

    public override bool OnCast(CreatureObject target)
    {
        // Protection is applied only when the base cast succeeds, and the base result is returned as
        // is.
        var b = base.OnCast(target);
        if (b) target.SetCanNotBeHurt(key);
        return b;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        target.SetCanBeHurt(key);
    }
}
