/*
 * On activation, adds an auto-track weapon buff with the range ratio to the caster for the active
 * duration. It then stores the caster's buff of that type in skillBuff.
 */
using System.Collections;
using UnityEngine;
using Mirror;

public class AutoTrackItem : SkillItem
{
    public float increaseRangeRatio;

    public GameObject fxPrefab;

    private GameObject fx;

    public override void Active(HumanoidObject caster, Hashtable data = null)
    {
        base.Active(caster, data);

        BuffSetupWeaponAutoTrack buff = new BuffSetupWeaponAutoTrack(activeDuration, increaseRangeRatio);
        caster.AddBuff(buff);
        // This holds the instance the caster reports after AddBuff, not necessarily the local buff
        // object.
        skillBuff = caster.GetBuff<BuffSetupWeaponAutoTrack>();
    }

    [ClientRpc]
    private void RpcActive(GameObject caster, float duration)
    {
        if(fx == null)
        {
            fx = Instantiate(fxPrefab);
            fx.AddComponent<AutoHide>();
        }
        fx.SetActive(false);
        fx.SetActive(true);
        fx.transform.parent = caster.transform;
        fx.transform.localPosition = new Vector3(0,2,0);
        fx.GetComponent<AutoHide>().duration = duration;
    }
}
