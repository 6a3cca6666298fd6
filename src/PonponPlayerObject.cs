/*
 * Player variant whose shield starts at 1 and whose heal progress is kept in ShieldHealSign. Its
 * item plays the PonponFist animation with the body locked, and the skill itself fires only when
 * that animation raises its PonponFist Spine event.
 */
using System.Collections;
using UnityEngine;

public class PonponPlayerObject : PlayerObject
{
    public float healCooldown = 10;
    
    public override void Init(int? id = null)
    {
        base.Init(id);
        CurrentShield = 1;
    }
    
    protected override void UpdateLogic()
    {
        base.UpdateLogic();
        // Progress grows by deltaTime/healCooldown, so with 10 it climbs 0.1 per second; once
        // nonzero it keeps growing even at full shield.
        if (CurrentShield < 1 || ShieldHealSign != 0)
        {
            ShieldHealSign += Time.deltaTime / healCooldown;
        }
        else
        {
            ShieldHealSign = 0;
        }
    }
    
    protected override void Hurt(DamageInfo damageInfo)
    {
        base.Hurt(damageInfo);
        if (ShieldHealSign != 0)
        {
            // Restarts progress near zero but keeps it nonzero, so accumulation continues after
            // the hit.
            ShieldHealSign = 0.001f;
        }
    }
    
    protected override IEnumerator ActiveItem()
    {
        Networkvelocity = Vector3.zero;
        HideCurrentWeapon("PonponFist");
        LockBody("PonponFist");
        ClientManager.Instance.ClearTrack(spine,1);
        var trackEntry=spine.state.SetAnimation(0, "PonponFist", false);
        // Waits the animation's full length before unlocking, so the body stays locked throughout.
        yield return new WaitForSeconds(trackEntry.Animation.Duration);
        UnlockBody("PonponFist");
        ShowCurrentWeapon("PonponFist");
    }
    
    
    protected override void OnSpineEvent(Spine.TrackEntry trackEntry, Spine.Event e)
    {
        base.OnSpineEvent(trackEntry, e);
        if(e.Data.Name=="PonponFist")
        {
            currentSkill.Active(this,null);
            return;
        }
    }
}
