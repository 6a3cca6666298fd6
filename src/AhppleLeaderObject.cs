/*
 * A humanoid enemy that carries a separate gadget item besides its weapons. On Init the server
 * spawns the gadget, and an RPC parents it, hidden, to the one-hand transform on each client. Each
 * logic update ticks the gadget's cooldown. MainSkillStart fires the gadget through a coroutine.
 * The coroutine marks the action busy, hides the held weapon, and plays a two-hands attack
 * animation on track 1. It waits for that animation's duration, then clears the busy mark and
 * shows the weapon again.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using BehaviorDesigner.Runtime;
using DG.Tweening;
using NorbeVex;
using Random = UnityEngine.Random;
using Mirror;
using Event = Spine.Event;
using TrackEntry = Spine.TrackEntry;

public class AhppleLeaderObject : HumanoidObject
{
    public GameObject gadget;

    [HideInInspector]
    public SkillItem currentGadget;

    public override void Init(int? id = null)
    {
        base.Init(id);

        // Runs on every Init, so each Init spawns a new gadget.
        SetupActiveItem(gadget);
    }

    protected override void UpdateLogic()
    {
        base.UpdateLogic();

        // currentGadget is set only in SetupActiveItem, so Init has to run before the first logic
        // update.
        currentGadget.UpdateCD(Time.deltaTime, false);
    }

    public void SetupActiveItem(GameObject prefab)
    {
        var newItem = Instantiate(prefab);
        // The object is spawned before the RPC so that clients can resolve the GameObject argument
        // when the RPC arrives.
        NetworkServer.Spawn(newItem);
        RpcSetupActiveItem(newItem);

        var activeItem = newItem.GetComponent<SkillItem>();

        currentGadget = activeItem;

        activeItem.ownerID = ID;

        activeItem.timer = 0;
    }

    [ClientRpc]
    void RpcSetupActiveItem(GameObject itemGO)
    {
        var item = itemGO.GetComponent<SkillItem>();

        item.transform.SetParent(oneHand);

        item.transform.localPosition = Vector3.zero;
        item.transform.localRotation = Quaternion.identity;
        item.GetComponent<Renderer>().enabled = false;
    }

    IEnumerator ActiveItem()
    {
        doingAction.SetTrue("ActiveItem");

        var para = new Hashtable();
        para.Add("Direction", faceDirection);
        para.Add("SpeedRatio", 0.5f);

        currentGadget.Active(this, para);

        HideCurrentWeapon("ActiveItem");

        var t = spine.state.SetAnimation(1, "noweapon_twohands_attack", false);

        // doingAction stays set for the whole animation, so MainSkillStart refuses to start
        // another use until it ends.
        yield return new WaitForSeconds(t.Animation.Duration);

        doingAction.SetFalse("ActiveItem");

        ShowCurrentWeapon("ActiveItem");
    }

    public override void MainSkillStart()
    {
        if (currentGadget == null || !currentGadget.CanUse() || doingAction)
        {
            return;
        }

        StartCoroutine(ActiveItem());
    }
}
