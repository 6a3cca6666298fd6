/*
 * Lets the player carry a second, copied weapon on a second Spine skeleton that acts alongside the
 * primary one. SetupSecondWeapon hands the weapon to a second attacker and attaches it to the
 * second skeleton's sockets. ResetSecondWeapon returns it to the primary attacker and the primary
 * sockets. While copyWeapon is set, attack start, attack, attack end and reload are repeated on
 * the second attacker, and weapon switching is refused. Setup and reset run locally and through
 * ClientRpcs, whose handlers return early on the server. On the server, animation starts on the
 * second skeleton are forwarded to clients.
 */
using UnityEngine;
using Mirror;
using Spine.Unity;
using Spine;
using NorbeVex;

public class LilyPlayerObject : PlayerObject
{
    public SkeletonAnimation secondSpine;
    public HumanoidAttacker secondAttacker;

    public Transform secondAimpivot;
    public Transform secondOneHand;
    public Transform secondTwoHand;
    public Transform secondMask;
    public Transform secondBody;
    public GameObject secondWeaponParticle;
    public GameObject secondWeaponFXPrefab;

    /// <summary>
    /// Null means no second weapon is held; every second-weapon path checks it before acting.
    /// </summary>
    private Weapon copyWeapon;

    protected override void Awake()
    {
        base.Awake();
        // Runs after base.Awake and replaces any attacker assigned in the inspector.
        secondAttacker = new HumanoidAttacker(false);
    }

    protected override void UpdateLogic()
    {
        base.UpdateLogic();
        // Checked on every logic update, but only while a second weapon is held.
        if (copyWeapon != null && copyWeapon.NeedReload())
        {
            secondAttacker.Reload(this, secondSpine, copyWeapon);
        }
    }

    protected override void RegistSpineEvent()
    {
        base.RegistSpineEvent();
        // Removing the handler first stops repeated registration from adding duplicates. Because
        // removal comes before the server check, a client never keeps the handler.
        secondSpine.state.Start -= SyncSecondAnimation;
        if (!NetworkServer.active) return;
        secondSpine.state.Start += SyncSecondAnimation;
        // Tracks that were already playing will not raise Start, so each one is sent once here.
        // Null entries are empty track slots.
        foreach (TrackEntry entry in secondSpine.state.Tracks)
        {
            if (entry != null)
                SyncSecondAnimation(entry);
        }
    }

    private void SyncSecondAnimation(TrackEntry t)
    {
        RpcSecondPlayAnimation(t.TrackIndex, t.Animation.Name, t.Loop);
    }

    [ClientRpc]
    protected void RpcSecondPlayAnimation(int trackId, string aniName, bool isLoop)
    {
        SpineAnimationHelper.SyncAnimation(secondSpine, trackId, aniName, isLoop);
    }

    public override void Aim(Vector2 v2, bool isDir)
    {
        base.Aim(v2, isDir);
        // Copies the pivot after base.Aim has rotated it, so both skeletons aim the same way.
        secondAimpivot.rotation = aimPivot.rotation;
    }

    protected override bool SwitchWeapon()
    {
        if (copyWeapon != null)
        {
            // Switching is refused while the second weapon is held.
            return false;
        }
        else
        {
            return base.SwitchWeapon();
        }
    }

    public override void AttackStart()
    {
        base.AttackStart();
        if (copyWeapon != null)
        {
            secondAttacker.AttackStart(copyWeapon);
        }
    }

    public override void Attack()
    {
        base.Attack();
        // The second attack is gated by the primary's CanAttack, checked after base.Attack has
        // run.
        if(CanAttack() && copyWeapon != null)
        {
            secondAttacker.Attack(this, secondSpine, copyWeapon);
        }
    }

    public override void AttackEnd()
    {
        base.AttackEnd();
        if (copyWeapon != null)
        {
            secondAttacker.AttackEnd(this, secondSpine, copyWeapon);
        }
    }

    public void SetupSecondWeapon(Weapon weapon)
    {
        // The weapon is stored and taken by the second attacker before the visuals are applied.
        // Then track 4 plays the start animation once and queues the looping idle with no delay.
        copyWeapon = weapon;
        secondAttacker.Take(this, secondSpine, weapon);
        weapon.Setup();
        RpcSetupSecondWeapon(weapon.gameObject);
        SetupSecondWeaponFunction(weapon.gameObject);
        PlayAnimation(4, "use_second_weapon_start", false, false, false);
        AddAnimation(4, "use_second_weapon_idle", true, 0);
    }

    [ClientRpc]
    private void RpcSetupSecondWeapon(GameObject weaponObj)
    {
        // A host is both server and client and has already run this locally in SetupSecondWeapon,
        // so returning here stops it from running twice.
        if (NetworkServer.active)
            return;
        SetupSecondWeaponFunction(weaponObj);
    }

    private void SetupSecondWeaponFunction(GameObject weaponObj)
    {
        var obj = PoolManager.SharedInstance.GetEntity(secondWeaponFXPrefab, 1, false);
        obj.transform.position = this.Center.position;

        secondWeaponParticle.SetActive(true);
        Weapon weapon = weaponObj.GetComponent<Weapon>();
        switch (weapon.holdMode)
        {
            case HoldMode.onehand:
                weapon.transform.SetParent(secondOneHand);
                break;
            case HoldMode.twohands:
                weapon.transform.SetParent(secondTwoHand);
                break;
            case HoldMode.head:
                weapon.transform.SetParent(secondMask);
                weapon.transform.localScale = Vector3.one;
                break;
            case HoldMode.body:
                weapon.transform.SetParent(secondBody);
                break;
        }
        // After reparenting, the local transform is zeroed so the weapon sits exactly on its
        // socket. If holdMode matches no case, the weapon keeps its old parent but is still
        // zeroed.
        weapon.transform.localPosition = Vector3.zero;
        weapon.transform.localRotation = Quaternion.identity;
        weapon.transform.localScale = Vector3.one;
    }

    public void ResetSecondWeapon()
    {
        if (copyWeapon != null)
        {
            Weapon temp = copyWeapon;
            // The weapon is reset and taken back by the primary attacker on the primary skeleton.
            temp.Reset();
            attacker.Take(this, spine, temp);
        }
        // With no second weapon, null is sent, so receivers only hide the particle.
        var obj = copyWeapon != null ? copyWeapon.gameObject : null;
        RpcResetSecondWeapon(obj);
        ResetSecondWeaponFunction(obj);
        PlayAnimation(4, "use_second_weapon_end", false, true, false);
        // Cleared last so the earlier steps still see the weapon.
        copyWeapon = null;
    }

    [ClientRpc]
    private void RpcResetSecondWeapon(GameObject weaponObj)
    {
        if (NetworkServer.active)
            return;
        ResetSecondWeaponFunction(weaponObj);
    }

    private void ResetSecondWeaponFunction(GameObject weaponObj)
    {
        Weapon weapon = weaponObj != null ? weaponObj.GetComponent<Weapon>() : null;

        // The particle is hidden even when no weapon is passed.
        secondWeaponParticle.SetActive(false);
        if (weapon != null)
        {
            switch (weapon.holdMode)
            {
                case HoldMode.onehand:
                    weapon.transform.SetParent(oneHand);
                    break;
                case HoldMode.twohands:
                    weapon.transform.SetParent(twoHand);
                    break;
                case HoldMode.head:
                    weapon.transform.SetParent(mask);
                    weapon.transform.localScale = Vector3.one;
                    break;
                case HoldMode.body:
                    weapon.transform.SetParent(body);
                    break;
            }
            weapon.transform.localPosition = Vector3.zero;
            weapon.transform.localRotation = Quaternion.identity;
            weapon.transform.localScale = Vector3.one;
        }
    }
}
