/*
 * Drives a jumping creature's attack from Spine animation events. A "jump" event tweens the
 * physics body toward the target, nudged to a safe spot when one is found. Alarm events toggle a
 * warning marker on clients, and "landing_aoe" creates the area damage. Init and death both hide
 * the warning, so the marker is not left showing.
 */
using DG.Tweening;
using UnityEngine;
using Spine;
using Mirror;

public class PomeloObject : CreatureObject
{
    public AOECreater aoe;
    public Transform aoeAlarm;
    public MeshRenderer bodyRender;

    public override void Init(int? id = null)
    {
        base.Init(id);

        aoeAlarm.gameObject.SetActive(false);
        bodyRender.sortingLayerName = "Default";
    }

    protected override void OnSpineEvent(TrackEntry trackEntry, Spine.Event e)
    {
        base.OnSpineEvent(trackEntry, e);
        if (e.Data.Name == "landing_aoe")
        {
            LandingAOE();
        }
        else if (e.Data.Name == "jump")
        {
            if (target == null) return;
            Vector3 targetPos = target.position;
            // FindSafePos can return null, and the raw target position is then kept.
            targetPos = GlobalFunction.FindSafePos(targetPos, 0.3f) ?? targetPos;
            body2D.DOMove(targetPos, 0.5f).SetEase(Ease.OutCubic);
        }
        else if (e.Data.Name == "attack_alarm_start")
        {
            RpcActiveWarning(true);
        }
        else if (e.Data.Name == "attack_alarm_end")
        {
            RpcActiveWarning(false);
        }
    }

    public override void Dead(bool isKilled = false)
    {
        base.Dead(isKilled);
        RpcActiveWarning(false);
    }


    [ClientRpc]
    void RpcActiveWarning(bool active)
    {
        aoeAlarm.gameObject.SetActive(active);
        // The body sits on the Cover sorting layer only while the warning is up, and goes back to
        // Default afterwards.
        bodyRender.sortingLayerName = active ? "Cover" : "Default";
    }

    void LandingAOE()
    {
        // The AOE takes this creature's ID and faction before Create, and its FX is sent to
        // clients separately.
        aoe.Init(ID, Faction);
        aoe.Create();

        RpcAoeCreateFX();
    }

    [ClientRpc]
    void RpcAoeCreateFX()
    {
        aoe.CreateFX();
    }
}
