/*
 * Hand grenade whose thrown charges stay alive until a reload or Reset, and both of those detonate
 * every charge through Boom. InitDamage tracks each charge in dmgObjs on the server, and an RPC
 * does the same on clients. Every Update links the live charges with pooled chain-lightning damage
 * entities.
 */
using Mirror;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TelecontrolGrenade : HandGrenade
{
    public GameObject childDamagePrefab;

    private List<DamageObject> dmgObjs = new List<DamageObject>();
    private List<GameObject> childDamages = new List<GameObject>();

    public override void Reset()
    {
        base.Reset();
        Boom();
    }

    public override bool NeedReload()
    {
        // A reload is only requested once no thrown charge is still tracked.
        return dmgObjs.Count == 0 && base.NeedReload();
    }

    public override bool Reload(Action callback = null)
    {
        bool re = base.Reload(callback);
        if (re) {
            Boom();
        }
        return re;
    }

    protected override void ReloadFinish(Action callback)
    {
        base.ReloadFinish(callback);
        attackTime = AttackTime.end;
    }

    private void Boom() {
        foreach (var item in dmgObjs)
        {
            if (item!=null&&item.gameObject.activeInHierarchy) {
                item.EndDamage();
            }
        }
        dmgObjs.Clear();
        RpcClearDmgObj();
    }


    [ClientRpc]
    private void RpcClearDmgObj() {
        // On a host the server already cleared the list in Boom, so only pure clients act here.
        if (NetworkServer.active) return;
        dmgObjs.Clear();
    }

    public override void AttackStart()
    {
        // With no ammo left, an attack press goes to owner.Prepair instead of throwing.
        if (bulletRemains == 0) { owner.Prepair(); return; }
        base.AttackStart();
    }

    public override void Update()
    {
        base.Update();

        attackTime = bulletRemains == 0 ? AttackTime.start : AttackTime.ready;

        UpdateChainLightning();
    }

    protected override void InitDamage(GameObject obj, AttackInfo info)
    {
        base.InitDamage(obj, info);
        dmgObjs.Add(obj.GetComponent<DamageObject>());
        RpcAddDmgObj(obj);
    }

    [ClientRpc]
    private void RpcAddDmgObj(GameObject dmgObj)
    {
        // The host skips this because InitDamage already added the object on the server side.
        if (NetworkServer.active||dmgObj==null) return;
        dmgObjs.Add(dmgObj.GetComponent<DamageObject>());
    }

    private void UpdateChainLightning() {
        foreach (var item in dmgObjs.ToArray())
        {
            if (item == null||!item.gameObject.activeInHierarchy) {
                dmgObjs.Remove(item);
            }
        }

        // Segments needed: 0 or 1 charges give 0, 2 charges give 1, and 3 or more give one per
        // charge, so the chain closes into a loop.
        int count = Mathf.Max(0, dmgObjs.Count <= 2 ? dmgObjs.Count-1 : dmgObjs.Count);
        while (childDamages.Count < count)
        {
            GameObject g = PoolManager.SharedInstance.GetEntity(childDamagePrefab);
            childDamages.Add(g);
            if (owner != null)
            {
                // Segments get initialised only while an owner exists, and each deals a tenth of
                // the weapon's Damage.
                g.GetComponent<DamageObject>().Init(ownerID, owner.Faction, dmg: Damage/10);
            }
        }

        while (childDamages.Count > count) {
            GameObject g = childDamages.Last();
            g.SetActive(false);
            childDamages.Remove(g);
        }

        for (int i = 0; i < dmgObjs.Count; i++)
        {
            int index = (i + 1) % dmgObjs.Count;
            // Ends the pass: with 1 charge i equals index, and with 2 charges i=1 would link back
            // to 0 and repeat the segment from 0 to 1.
            if (i == index||(index==0&&i==1)) return;
            childDamages[i].transform.position = (dmgObjs[i].transform.position + dmgObjs[index].transform.position) / 2f;
            Vector3 forward = dmgObjs[index].transform.position - dmgObjs[i].transform.position;
            // Flipping keeps forward pointing rightward, so the rotation stays within ±90 degrees;
            // the collider's length is set to the distance between the two charges.
            if (forward.x < 0) forward = -forward;
            childDamages[i].transform.rotation = Quaternion.FromToRotation(Vector2.right, forward);
            childDamages[i].GetComponent<BoxCollider2D>().size = new Vector2(forward.magnitude, 0.5f);
            childDamages[i].GetComponent<UVChainLightning>().SetPos(dmgObjs[i].transform.position,dmgObjs[index].transform.position);
        }
    }

}
