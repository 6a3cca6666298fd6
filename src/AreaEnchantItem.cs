/*
 * On activation, has clients play an effect at the caster's position and gives an enchant buff to
 * enemies found within radius 8 of the caster, up to count of them.
 */
using System.Collections;
using UnityEngine;
using Rewired;
using Mirror;

public class AreaEnchantItem : SkillItem
{
    public GameObject fxPrefab;

    public int count = 2;

    private GameObject fx;

    public override void Active(HumanoidObject caster, Hashtable data = null)
    {
        base.Active(caster, data);

        RpcActive(caster.transform.position);

        CreatureObject[] targets = GlobalFunction.GetAreaEnemy(caster.transform.position, 8);

        // Stops at the smaller of the enemy total and count: with count 2 and five enemies found,
        // only the first two in the returned array are enchanted.
        for (int i = 0; i < targets.Length && i < count; i++)
        {
            BuffEnchant buffEnchant = new BuffEnchant(15, 0);
            targets[i].AddBuff(buffEnchant);
        }
    }

    [ClientRpc]
    private void RpcActive(Vector3 pos)
    {
        if (fx == null)
        {
            // Each client creates the effect once and reuses it on later activations.
            fx = Instantiate(fxPrefab);
        }

        fx.transform.position = pos;
        // Deactivating before activating restarts the reused effect even if it is still showing.
        fx.SetActive(false);
        fx.SetActive(true);
    }
}
