/*
 * Base for creatures that hold weapons. It keeps up to two weapons in a list whose entry at index
 * 0 is the one in use. It attaches each weapon to a hand, head or body transform and passes attack
 * and reload calls to a HumanoidAttacker. Server methods change the list, then repeat the same
 * change on clients through ClientRpcs. Those RPCs return early when NetworkServer is active, so a
 * host does not apply a change twice. doingAction and canNotSwitch are keyed flags that gate
 * attacks and weapon switching. Non-player instances aim at their target every logic update.
 */
using System;
using System.Linq;
using Mirror;
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;
using DG.Tweening;
using Behavior = BehaviorDesigner.Runtime.BehaviorTree;

using Random = UnityEngine.Random;

using NorbeVex;


public class HumanoidObject : CreatureObject
{
    public GameObject weapon;
    public GameObject weapon2;

    [HideInInspector]
    public List<Weapon> weaponList;

    protected Transform aimPivot;
    protected Transform oneHand;
    protected Transform twoHand;
    protected Transform mask;
    protected Transform body;

    protected Shader attachmentShader;

    protected Vector3 attackDirection;

    protected MultiBool doingAction = new MultiBool();
    protected MultiBool canNotSwitch = new MultiBool();

    protected HumanoidAttacker attacker;

    /// <summary>
    /// Null while the list is unset or empty. This is why the code below can read it before the
    /// list exists.
    /// </summary>
    public Weapon CurrentWeapon => weaponList == null || weaponList.Count == 0 ? null : weaponList[0];

    public virtual float RecoilRatio
    {
        get { return 1; }
    }

    public virtual string GetAttackAnimation(Weapon weapon)
    {
        return weapon.AttackAnimation;
    }

    public virtual string GetIdleAnimation(Weapon weapon)
    {
        return weapon.IdleAnimation;
    }

    public virtual string GetReloadAnimation(Weapon weapon)
    {
        return weapon.ReloadAnimation;
    }

    public Vector3 AttackDirection
    {
        get { return attackDirection; }
    }

    protected override void Awake()
    {
        base.Awake();

        // The paths must match the prefab hierarchy, because Find returns null for a missing
        // child.
        aimPivot = transform.Find("SkeletonUtility-Root/root/MAIN_CTRL/AimPivot");

        oneHand = transform.Find("OneHand");
        twoHand = transform.Find("TwoHand");
        mask = transform.Find("Mask");
        body = transform.Find("Body");

        attachmentShader = Shader.Find("Spine/Skeleton Tint");

        attacker = new HumanoidAttacker(this is PlayerObject);
    }

    public override void Init(int? id = null)
    {
        base.Init(id);

        // With isDir true, Aim only stores the direction and never reads CurrentWeapon, which
        // matters because no weapon is attached yet.
        Aim(faceDirection, true);

        // Removes weapons left from an earlier life. Each DropCurrentWeapon removes index 0 from
        // the list, so the loop ends once the list is empty.
        while (CurrentWeapon != null)
        {
            var comp = CurrentWeapon as Component;
            DropCurrentWeapon();
            NetworkServer.UnSpawn(comp.gameObject);
            Destroy(comp.gameObject);
        }

        weaponList = new List<Weapon>();

        // weapon2 is added before weapon, and each add inserts at index 0, so weapon ends up as
        // the current one.
        if (weapon2 != null)
        {
            var w = GameObject.Instantiate(weapon2).GetComponent<Weapon>();
            NetworkServer.Spawn(w.gameObject);
            AddWeapon(w);
        }

        if (weapon != null)
        {
            var w = GameObject.Instantiate(weapon).GetComponent<Weapon>();
            NetworkServer.Spawn(w.gameObject);
            AddWeapon(w);
        }

        // Uses the same key that Dead hides with.
        ShowCurrentWeapon("Dead");
        canNotSwitch.Clear();
    }

    protected override void UpdateLogic()
    {
        base.UpdateLogic();

        // A stunned humanoid neither re-aims nor auto-reloads.
        if (isStun) return;

        if (!(this is PlayerObject))
        {
            if (target != null)
            {
                Aim(target.position, false);
                NetworkfaceDirection = target.position - transform.position;
                // FlipX turns the sprite toward the target after facing is updated.
                this.FlipX(faceDirection);
            }
            else
            {
                aimPivot.localRotation = Quaternion.identity;
            }
        }

        if (CurrentWeapon != null)
        {
            CurrentWeapon.UpdateAimDirection(AttackDirection);
        }

        if (CurrentWeapon != null && CurrentWeapon.NeedReload())
        {
            Reload();
        }
    }

    public virtual bool GetLoot(GameObject obj)
    {
        var li = obj.GetComponent<ItemObject>();

        if (li == null)
        {
            return false;
        }

        // Every ItemObject gets OnLoot, and only a Weapon is also added to the list.
        li.OnLoot(this);

        if (li is Weapon)
        {
            var weapon = li as Weapon;
            AddWeapon(weapon);
        }

        return true;
    }

    public virtual void AddWeapon(Weapon weapon)
    {
        // Holding two weapons drops the current one to make room. Example: with [A, B], adding C
        // drops A, leaving [B], and the insert gives [C, B].
        if (weaponList.Count >= 2)
        {
            DropCurrentWeapon();
        }
        else
        {
            ResetCurrentWeapon();
        }

        // The buff list is copied so that buffs can change it inside their callbacks.
        foreach (var b in buffList.ToArray())
        {
            b.OnAddWeapon(weapon);
        }

        AddWeaponFunction(weapon.gameObject);
        // The server attaches the weapon locally first, and the RPC repeats the attachment on
        // clients only.
        RpcAddWeapon(weapon.gameObject);

        attacker.Take(this, spine, weapon);

        // Reset runs again because CurrentWeapon is now the newly inserted weapon.
        ResetCurrentWeapon();

        SetupCurrentWeapon();

        EventDispatcher.Instance.Raise(new WeaponSetupEvent(weapon));
    }

    [ClientRpc]
    void RpcAddWeapon(GameObject go)
    {
        // A null go means the client could not resolve the weapon object, so nothing is attached.
        if (NetworkServer.active || go == null) return;

        AddWeaponFunction(go);
    }

    void AddWeaponFunction(GameObject go)
    {
        if (go == null) return;

        var weapon = go.GetComponent<Weapon>();
        weapon.ownerID = ID;
        weapon.owner = this;

        // Inserting at index 0 makes the new weapon the current one.
        weaponList.Insert(0, weapon);

        // A holdMode with no case here leaves the weapon's parent unchanged.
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
                break;
            case HoldMode.body:
                weapon.transform.SetParent(body);
                break;
        }

        var dy = weapon.GetComponent<DynamicY>();

        if (dy == null)
        {
            dy = weapon.gameObject.AddComponent<DynamicY>();
        }

        dy.SetTransformTarget(transform);

        weapon.transform.localPosition = Vector3.zero;
        weapon.transform.localRotation = Quaternion.identity;
        weapon.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Needs a current weapon. Both callers here call it only while one is held.
    /// </summary>
    protected void DropCurrentWeapon()
    {
        ResetCurrentWeapon();

        foreach (var b in buffList.ToArray())
        {
            b.OnDropWeapon(CurrentWeapon);
        }

        var weapon = CurrentWeapon;
        weapon.owner = null;

        // Clients drop the weapon through the RPC while the server drops it directly.
        RpcDropCurrentWeapon(weapon.gameObject);
        DropCurrentWeaponFunction(weapon.gameObject);

        weapon.gameObject.GetComponent<LootObject>().enabled = true;
    }

    [ClientRpc]
    void RpcDropCurrentWeapon(GameObject go)
    {
        if (NetworkServer.active) return;

        DropCurrentWeaponFunction(go);
    }

    void DropCurrentWeaponFunction(GameObject go)
    {
        var weapon = go.GetComponent<Weapon>();
        weapon.owner = null;

        weapon.transform.parent = null;
        weapon.transform.position = transform.position;
        weapon.transform.rotation = Quaternion.identity;
        weapon.transform.localScale = Vector3.one;
        weapon.Drop();

        var renderer = weapon.GetComponent<Renderer>();

        Destroy(renderer.GetComponent<DynamicY>());

        // Lower positions draw in front: y = 1.5 gives -150, and y = -2 gives 200.
        renderer.sortingOrder = -(int)(weapon.transform.position.y * 100);

        // CurrentWeapon is still the dropped weapon here, because the Remove below runs afterward.
        NorbeVex.GameManager.GetManager<LootManager>().AddLootObject(CurrentWeapon.gameObject);

        weaponList.Remove(weapon);
    }

    protected virtual bool SwitchWeapon()
    {
        // Returns false when there is nothing to switch to.
        if (weaponList.Count <= 1)
        {
            return false;
        }

        ResetCurrentWeapon();

        var weapon = CurrentWeapon;

        // Rotates the list, so [A, B] becomes [B, A].
        weaponList.Remove(weapon);
        weaponList.Add(weapon);

        RpcSwitchWeapon();

        SetupCurrentWeapon();

        return true;
    }

    [ClientRpc]
    void RpcSwitchWeapon()
    {
        if (NetworkServer.active) return;

        var weapon = CurrentWeapon;

        weaponList.Remove(weapon);
        weaponList.Add(weapon);
    }

    public virtual void SetupCurrentWeapon()
    {
        if (CurrentWeapon != null)
        {
            CurrentWeapon.Setup();
        }
    }

    public void ShowCurrentWeapon(string key)
    {
        if (CurrentWeapon != null)
        {
            CurrentWeapon.Show(key);
        }
    }

    public void HideCurrentWeapon(string key)
    {
        if (CurrentWeapon != null)
        {
            CurrentWeapon.Hide(key);
        }
    }

    public void ResetCurrentWeapon()
    {
        if (CurrentWeapon != null)
        {
            CurrentWeapon.Reset();
        }
    }

    public virtual bool Reload()
    {
        // Returns whatever the attacker reports for the current weapon.
        if (attacker.Reload(this, spine, CurrentWeapon))
        {
            return true;
        }

        return false;
    }

    public override void Dead(bool isKilled = false)
    {
        base.Dead(isKilled);

        // Dead resets the weapon, straightens the aim pivot, hides the weapon under the Dead key
        // and clears every pending action key.
        if (CurrentWeapon != null) CurrentWeapon.Reset();

        aimPivot.localRotation = Quaternion.identity;

        HideCurrentWeapon("Dead");

        doingAction.Clear();
    }

    public override bool CanAttack()
    {
        return !doingAction ? true : false;
    }

    public void SetDoingAction(string key)
    {
        doingAction.SetTrue(key);
    }

    public void SetNotDoingAction(string key)
    {
        doingAction.SetFalse(key);
    }

    public void SetCanSwitch(string key)
    {
        canNotSwitch.SetFalse(key);
    }

    public void SetCanNotSwitch(string key)
    {
        canNotSwitch.SetTrue(key);
    }

    /// <summary>
    /// With isDir true, v2 is a direction and becomes the attack direction. Otherwise v2 is a world
    /// point, and facing points from the aim pivot toward it.
    /// </summary>
    public override void Aim(Vector2 v2, bool isDir)
    {
        base.Aim(v2, isDir);

        if (!isDir)
        {
            NetworkfaceDirection = (v2 - (Vector2)aimPivot.position).normalized;
        }
        else
        {
            attackDirection = v2;
        }

        // Skips near-zero facing, whose angle would be unstable.
        if (faceDirection.sqrMagnitude > 0.01f)
        {
            // Example: facing (-1, 1) gives 135°. When the sprite is flipped the pivot gets 180 -
            // 135 = 45°, because the mirrored rig reverses the angle.
            var r = Mathf.Atan2(faceDirection.y, faceDirection.x) * Mathf.Rad2Deg;

            aimPivot.localRotation = Quaternion.AngleAxis(isFlipX ? 180 - r : r, Vector3.forward);
        }

        if (!isDir)
        {
            // Within 3 units of Center (squared 9), the attack follows the facing. Farther away it
            // aims from the weapon's fire position, which needs a current weapon.
            if ((v2 - (Vector2)Center.position).sqrMagnitude < 9f)
            {
                attackDirection = faceDirection;
            }
            else
            {
                attackDirection = (v2 - (Vector2)CurrentWeapon.FirePosition).normalized;
            }
        }
    }

    public override void AttackStart()
    {
        base.AttackStart();
        attacker.AttackStart(CurrentWeapon);
    }

    public override void Attack()
    {
        base.Attack();

        if (CanAttack())
        {
            attacker.Attack(this, spine, CurrentWeapon);
        }
    }

    public override void AttackEnd()
    {
        base.AttackEnd();

        attacker.AttackEnd(this, spine, CurrentWeapon);
    }

    public override void Switch()
    {
        if (!canNotSwitch && weaponList.Count > 1)
        {
            SwitchWeapon();
        }
    }

    public override void Prepair()
    {
        // Only ranged weapons reload here, and only when CanReload allows it.
        if (CurrentWeapon == null || !(CurrentWeapon is RangedWeapon))
        {
            return;
        }

        if (CurrentWeapon.CanReload())
        {
            Reload();
        }
    }

    public AttackInfo GetAttackInfo(int accumulatedLevel = 0, Vector3? attackDir = null)
    {
        var attackInfo = new AttackInfo();
        attackInfo.ownerID = ID;
        attackInfo.faction = Faction;
        attackInfo.aimPivot = aimPivot.position;
        // An explicit attackDir overrides the stored attack direction.
        attackInfo.direction = attackDir ?? AttackDirection;
        attackInfo.accumulatedLevel = accumulatedLevel;

        foreach (var b in buffList.ToArray())
        {
            // Buffs modify the same AttackInfo in place before it is returned.
            b.OnAttack(attackInfo);
        }

        return attackInfo;
    }
}
