/*
 * On activation, instantiates the heal zone prefab at this item's position and passes it the
 * configured heal amount and duration.
 */
using System.Collections;
using UnityEngine;
using Rewired;

public class AreaHealItem : SkillItem
{
    public GameObject fxPrefab;
    public float healValue;
    public float duration;

    public override void Active(HumanoidObject caster, Hashtable data = null)
    {
        base.Active(caster, data);

        GameObject healObj = Instantiate(fxPrefab);
        healObj.transform.position = transform.position;
        healObj.GetComponent<AreaHeal>().Setup(healValue, duration);
    }
}
