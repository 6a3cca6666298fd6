/*
 * Adds moneyRatio to the LootManager's UpgradeMoney while active and subtracts it on removal.
 */
using Mirror;
using UnityEngine;

public class BuffLootMoreMoney : ResidentBuff
{
    public float moneyRatio = 0.3f;

    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target)) return false;
        // The manager value is global, so two active copies stack, e.g. 0.3 + 0.3 = 0.6.
        NorbeVex.GameManager.GetManager<NorbeVex.LootManager>().UpgradeMoney += moneyRatio;
        return true;
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        NorbeVex.GameManager.GetManager<NorbeVex.LootManager>().UpgradeMoney -= moneyRatio;
    }
}
