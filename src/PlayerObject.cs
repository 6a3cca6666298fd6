/*
 * Player character built on Mirror networking. Server-side logic covers combat, energy, coins,
 * talents, weapon buffs and interaction, and each outcome is pushed to clients through ClientRpc
 * calls; Command methods carry client requests back to the server. Most ClientRpc handlers only
 * raise C# events for HUD code, and several return early when NetworkServer.active so a host does
 * not apply a change twice after running the server path itself. UpdateLogic picks the nearest
 * interactable and pulls in coins, and UpdateView regenerates energy. Hurt, Dead, AfterDead and
 * Revive drive the life cycle, and while IsRobotDriver is set, animation names, move speed, recoil
 * and damage routing change.
 */
using Mirror;
using NorbeVex;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using DG.Tweening;
using Spine;
using Spine.Unity.Examples;
using System;

public class PlayerObject : HumanoidObject
{
    /// <summary>
    /// Progress toward the next regenerated shield point; the ShieldHealSign setter turns each full
    /// 1.0 into one shield.
    /// </summary>
    protected float shieldHealSign = 0f;

    /// <summary>
    /// Not a SyncVar: clients learn the value from RpcMinorSkill after a dodge and otherwise
    /// regenerate it themselves in UpdateView.
    /// </summary>
    public float currentEnergy;
    [SyncVar]
    public float energyMax;

    [SyncVar]
    public float energyHealRateMultiple = 1;
    /// <summary>
    /// Plain accessor over the SyncVar field; assigning through it writes the field directly.
    /// </summary>
    public float NetworkenergyHealRateMultiple { get { return energyHealRateMultiple; } set { energyHealRateMultiple = value; } }

    private float itemCDSpeed = 1;
    /// <summary>
    /// Radius in world units within which UpdateLogic makes loose coins home in on this player;
    /// ChangeMagnetCoinRange adds to it.
    /// </summary>
    private float magnetCoinRange = 2.5f;

    #region Spine Setting

    public GameObject gadget;
    /// <summary>
    /// Filled by InitFunction with the starting collider, skeleton and sound so SetBodyForm can
    /// later restore the player's own body.
    /// </summary>
    public BodyFormData initalBodyData;

    #endregion

    [HideInInspector]
    public SkillItem currentSkill;

    private int coin;

    [HideInInspector]
    public int talentLevel;

    public PlayerGhost playerGhost;
    private SkeletonGhost ghost;

    [HideInInspector]
    public List<CreatureObject> petList = new List<CreatureObject>();

    [HideInInspector]
    public List<int> monumentList = new List<int>();

    [SyncVar, HideInInspector]
    public int weaponBuffCountMax = 4;
    /// <summary>
    /// Caps the weapon-buff slots; GetBuffWeaponBuffs also clamps the slot count to 9 whatever this
    /// holds.
    /// </summary>
    public int NetworkweaponBuffCountMax { get { return weaponBuffCountMax; } set { weaponBuffCountMax = value; } }

    private IInteraction currentInteraction;
    /// <summary>
    /// Fixed buffer for OverlapCircleNonAlloc, so at most 10 trigger colliders are examined per
    /// tick and any beyond that are ignored.
    /// </summary>
    private Collider2D[] colList = new Collider2D[10];
    /// <summary>
    /// Bit mask with one bit for the "Trigger" layer, built in Awake.
    /// </summary>
    private int triggerMask;
    /// <summary>
    /// Rebuilt from scratch every UpdateLogic tick, so it only holds interactables that are in
    /// range and accept this player right now.
    /// </summary>
    private List<IInteraction> interactionList = new List<IInteraction>();

    public event System.Action<float> OnShieldHealSignChanged;

    /// <summary>
    /// Fixed at 3 shield points whatever buffs are applied.
    /// </summary>
    public override float ShieldMax { get { return 3; } }
    public float ShieldHealSign
    {
        get { return shieldHealSign; }
        // Excess over 1 is discarded, not carried forward: 0.6 plus 0.5 gives 1.1, heals one
        // shield and resets to 0. Clients are told the new value after any reset.
        set
        {
            shieldHealSign = value;
            if (shieldHealSign >= 1)
            {
                HealShield(1);
                RpcAttachFollowFX(GlobalConstant.KeyFXGetShield);
                shieldHealSign = 0;
            }

            RpcShieldHealSignInvoke(ShieldHealSign);
        }
    }

    protected virtual float ItemCDSpeed { get { return itemCDSpeed; } set { itemCDSpeed = value; } }
    public int Coin
    {
        get { return coin; }
        // Both paths also set the local field. On the server the Rpc updates every client; on a
        // client the Command asks the server to broadcast the value. Because the Command ignores
        // authority, any client can set any player's coins this way.
        set
        {
            if (NetworkServer.active)
            {
                RpcSetCoin(value);
            }
            else
            {
                CmdSetCoin(value);
            }
            coin = value;
        }
    }

    [Command(ignoreAuthority = true)]
    void CmdSetCoin(int value)
    {
        RpcSetCoin(value);
    }

    [ClientRpc]
    void RpcSetCoin(int value)
    {
        coin = value;
        if (OnCoinChanged != null)
            OnCoinChanged(value);
    }

    public event Action<float, float> OnEnegryChanged;
    public event Action<float, float> OnRobotHpChanged;
    public event Action<bool> OnRobotChanged;
    public event Action<int> OnCoinChanged;
    public event Action OnCoinNotEnough;
    public event Action OnHpNotEnough;
    public event Action<Weapon, float, float> OnAmmoChanged;
    public event Action<SkillItem> OnSetupSkill;
    public event Action<float, float, int, float> OnSkillUpdate;
    public event Action<List<Weapon>> OnWeaponChanged;
    public event Action<UIPlayerHUD.HpUIMode> OnHpUIModeChanged;
    public event Action<int> OnUpdateTalent;
    public event Action<IInteraction, bool> OnUpdateInteraction;
    public event Action OnReloadStart;
    public event Action OnReloadEnd;
    public event Action OnAttack;
    public event Action<Sprite> OnAvatarChanged;
    public event Action OnRevice;
    public event Action<BuffAddWeaponBuff, int> OnWeaponBuffLevelUp;
    public event Action<bool> OnUIShow;
    public event Action OnBuffChange;
    public event Action<PlayerStatus> OnPlayerStatusChange;

    #region Behaviour

    protected Transform gunAim;

    private PanelCantDodgeTip panelCantDodgeTip;

    public override float RecoilRatio
    {
        // Driving a robot cuts recoil to a fifth of normal.
        get
        {
            if (!IsRobotDriver) return 1;
            return 0.2f;
        }
    }

    public override string GetAttackAnimation(Weapon weapon)
    {
        // While driving a robot, the skeleton may lack the weapon's own animation. It then falls
        // back to generic names: none for head-held weapons, "meleeAttack" for delay/endDelay
        // timing, "rangeAttack" for instant/end. Any other timing falls through to the base name
        // again.
        if (IsRobotDriver)
        {
            string aniKey = base.GetAttackAnimation(weapon);
            var ani = spine.skeleton.Data.FindAnimation(aniKey);
            if (ani != null)
            {
                return aniKey;
            }

            if (string.IsNullOrEmpty(aniKey))
            {
                return aniKey;
            }

            if (CurrentWeapon.holdMode == NorbeVex.HoldMode.head)
            {
                return "";
            }
            else if (CurrentWeapon.attackTime == Weapon.AttackTime.delay || CurrentWeapon.attackTime == Weapon.AttackTime.endDelay)
            {
                return "meleeAttack";
            }
            else if (CurrentWeapon.attackTime == Weapon.AttackTime.instant || CurrentWeapon.attackTime == Weapon.AttackTime.end)
            {
                return "rangeAttack";
            }
        }

        return base.GetAttackAnimation(weapon);
    }

    public override string GetIdleAnimation(Weapon weapon)
    {
        // Same fallback scheme as attack: keep the weapon's name if the skeleton has it, otherwise
        // "rangeIdle" or "meleeIdle" by weapon class, or none for head-held weapons.
        if (IsRobotDriver)
        {
            string aniKey = base.GetIdleAnimation(weapon);
            var ani = spine.skeleton.Data.FindAnimation(aniKey);
            if (ani != null)
            {
                return aniKey;
            }

            if (string.IsNullOrEmpty(aniKey))
            {
                return aniKey;
            }

            if (CurrentWeapon.holdMode == NorbeVex.HoldMode.head)
            {
                return "";
            }
            else if (CurrentWeapon as RangedWeapon)
            {
                return "rangeIdle";
            }
            else if (CurrentWeapon as MeleeWeapon)
            {
                return "meleeIdle";
            }
        }

        return base.GetIdleAnimation(weapon);
    }

    public override string GetReloadAnimation(Weapon weapon)
    {
        // Reload has a single generic fallback, "reload", whenever the weapon's named animation is
        // missing from the skeleton.
        if (IsRobotDriver)
        {
            string aniKey = base.GetReloadAnimation(weapon);
            var ani = spine.skeleton.Data.FindAnimation(aniKey);
            if (ani != null)
            {
                return aniKey;
            }

            if (string.IsNullOrEmpty(aniKey))
            {
                return aniKey;
            }

            return "reload";
        }

        return base.GetReloadAnimation(weapon);
    }

    public virtual Sprite Avatar
    {
        get
        {
            // Looks the sprite up by this creature's key under Resources; if no sprite exists at
            // that path the result is null.
            return Resources.Load<Sprite>("Textures/PlayerAvatar/" + key);
        }
    }

    public float DeadTime
    {
        // Set from Time.time when Dead runs; stays at its last value after revival.
        get;
        private set;
    }

    protected override void Awake()
    {
        // The ghost trail is created disabled and is switched on only for dodges through
        // RpcActiveGhost; at most 4 afterimages, one every 0.08 s.
        base.Awake();
        gunAim = transform.Find("SkeletonUtility-Root/root/MAIN_CTRL/AimPivot/gunaim");
        ghost = bodyRenderer.gameObject.AddComponent<SkeletonGhost>();
        ghost.spawnInterval = 0.08f;
        ghost.fadeSpeed = 10;
        ghost.maximumGhosts = 4;
        ghost.ghostingEnabled = false;

        triggerMask = 1 << LayerMask.NameToLayer("Trigger");

        // The "can't dodge" tip comes from the shared pool, is parented to the player and sits
        // half a unit below its origin so it follows the body.
        GameObject pool = PoolManager.SharedInstance.TakeOutEntity(GlobalConstant.KeyPanelCantDodgeTip);
        panelCantDodgeTip = pool.GetComponent<PanelCantDodgeTip>();
        panelCantDodgeTip.transform.SetParent(transform);
        panelCantDodgeTip.transform.localPosition = Vector3.down * 0.5f;

        // Attacker callbacks are turned into ClientRpcs so every client's HUD sees reload bars,
        // reload start/end and attack events.
        attacker.OnReset += () =>
        {
            RpcEndReloadBar();
        };

        attacker.OnAttack += () =>
        {
            RpcAttackInvoke();
        };

        attacker.OnReloadStart += () =>
        {
            RpcShowReloadBar(CurrentWeapon.ReloadTime);
            RpcReloadStartInvoke();
        };

        attacker.OnReloadEnd += () =>
        {
            RpcReloadEndInvoke();
        };
    }

    [ClientRpc]
    void RpcShowReloadBar(float duration)
    {
        GameManager.GetManager<UIManager>().ShowReloadBar(this, duration);
    }

    [ClientRpc]
    void RpcEndReloadBar()
    {
        GameManager.GetManager<UIManager>().EndReloadBar(this);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Only the server clears the highlight on the current interactable. Casting to
        // MonoBehaviour makes the null test use Unity's equality, so an interactable that was
        // already destroyed is skipped.
        if (!NetworkServer.active) return;
        if (currentInteraction as MonoBehaviour != null)
        {
            currentInteraction.OnCancelHighlight(this);
        }
    }

    #endregion
    #region Function

    [ClientRpc]
    void RpcInit()
    {
        // The host already ran InitFunction in Init, so it skips the Rpc copy.
        if (NetworkServer.active) return;
        InitFunction();
    }

    public override void Init(int? id = null)
    {
        base.Init(id);

        // A gadget skill is created only when no skill has been set up yet, so calling Init again
        // does not spawn a second one.
        if (currentSkill == null)
        {
            SetupActiveItem(gadget);
        }
        LoadTalent();
        RpcInit();
        InitFunction();
    }

    void InitFunction()
    {
        // Energy starts full, and the current collider and skeleton are captured as the default
        // body before SetBodyForm reapplies them.
        currentEnergy = energyMax;

        CapsuleCollider2D coll = GetComponent<CapsuleCollider2D>();
        initalBodyData.bodyColliderInfo = new Rect(coll.offset, coll.size);
        initalBodyData.skeletonData = spine.skeletonDataAsset;
        CreatureSound sound = GetComponent<CreatureSound>();
        initalBodyData.creatureSound = sound;
        SetBodyForm(initalBodyData);
    }

    /// <summary>
    /// Swaps the collider shape and the Spine skeleton and resets the bones. Weapon setup and Spine
    /// event registration run only on the server. The sound handler is subscribed to the freshly
    /// initialized animation state, and barOffset moves the overhead bars.
    /// </summary>
    public virtual void SetBodyForm(BodyFormData data)
    {
        Rect collInfo = data.bodyColliderInfo;
        var coll = GetComponent<CapsuleCollider2D>();
        coll.offset = collInfo.position;
        coll.size = collInfo.size;
        spine.skeletonDataAsset = data.skeletonData;
        spine.Initialize(true);
        spine.skeleton.SetBonesToSetupPose();

        if (NetworkServer.active)
        {
            SetupCurrentWeapon();
            RegistSpineEvent();
        }

        if (data.creatureSound != null)
        {
            spine.state.Event += data.creatureSound.HandleEventSound;
        }

        barOffset = data.barOffsetPos;
    }

    protected void AvatarChangedInvoke()
    {
        if (OnAvatarChanged != null)
            OnAvatarChanged.Invoke(Avatar);
    }

    public virtual void Revive()
    {
        StopAllCoroutines();
        // Revived players come back with at most 2 HP: HpMax 5 gives 2, HpMax 1 gives 1.
        CurrentHp = Mathf.Min(2, (int)HpMax);
        isAlive = true;
        canNotMove.Clear();
        SetupCurrentWeapon();
        ShowCurrentWeapon("Dead");
        GetComponent<PlayerController>().Enable("Alive");
        bodyRenderer.enabled = true;
        if (OnRevice != null)
            OnRevice.Invoke();

        // Colliders were all disabled by Dead, so they are turned back on here after the revive
        // events and Rpc are sent.
        StartCoroutine(SyncAnimationCoroutine());
        EventDispatcher.Instance.Raise(new CreatureReviveEvent(this));
        RpcReviveInvoke();

        Collider2D[] colliders = GetComponents<Collider2D>();
        foreach (var col in colliders)
        {
            col.enabled = true;
        }
        SetTrail(true);
    }

    [ClientRpc]
    void RpcReviveInvoke()
    {
        // Every client, host included, runs the post-revive invulnerability blink; non-host
        // clients also raise the revive event the server raised locally.
        StartCoroutine(IgnoreDamage());
        if (!NetworkServer.active)
        {
            EventDispatcher.Instance.Raise(new CreatureReviveEvent(this));
        }
    }

    protected override void UpdateView()
    {
        base.UpdateView();

        // Regenerates 0.2 energy per second times energyHealRateMultiple, clamped at energyMax.
        // With multiplier 1 an empty bar of 3 refills in 15 s.
        if (currentEnergy < energyMax)
        {
            currentEnergy += Time.deltaTime * 0.2f * energyHealRateMultiple;
            if (currentEnergy > energyMax)
            {
                currentEnergy = energyMax;
            }
        }
        // The tip shows while energy is below one dodge's cost and gets the fill ratio; for a cost
        // of 1 and 0.4 energy it shows 0.4.
        panelCantDodgeTip.gameObject.SetActive(currentEnergy < GlobalConstant.Setting_DodgeEnergyOnce);
        panelCantDodgeTip.UpdateTip(currentEnergy / GlobalConstant.Setting_DodgeEnergyOnce);
        if (OnEnegryChanged != null)
        {
            OnEnegryChanged(currentEnergy, energyMax);
        }
    }

    protected override void UpdateLogic()
    {
        base.UpdateLogic();
        if (currentSkill != null)
        {
            // Cooldown advances while the timer has not passed cd times the charge count, and
            // clients get the values each tick for the skill HUD.
            if (currentSkill.timer <= currentSkill.cd * currentSkill.countMax)
            {
                UpdateItemCd(ItemCDSpeed * UnityEngine.Time.deltaTime);
                RpcSkillUpdateInvoke(currentSkill.timer, currentSkill.cd, currentSkill.countMax, currentSkill.DurationRatio);
            }
        }

        RangedWeapon weapon = CurrentWeapon as RangedWeapon;
        if (weapon != null)
        {
            RpcAmmoInvoke(weapon.gameObject, weapon.bulletRemains, weapon.MagazineCapacity);
        }

        // Collects every IInteraction on trigger colliders within 1.5 units that accepts this
        // player; one collider can add several components.
        int count = Physics2D.OverlapCircleNonAlloc(transform.position, 1.5f, colList, triggerMask);
        interactionList.Clear();
        for (int i = 0; i < count; ++i)
        {
            var itemList = colList[i].GetComponents<IInteraction>();
            foreach (var item in itemList)
            {
                if (item != null)
                {
                    if (item.CanInteractive(this))
                    {
                        interactionList.Add(item);
                    }
                }
            }
        }

        // Coin homing runs before the stun check, so stunned players still attract coins.
        var coinList = NorbeVex.Coin.CoinList;
        for (int i = 0; i < coinList.Count; ++i)
        {
            Vector3 offsetVec = coinList[i].transform.position - transform.position;
            if (offsetVec.magnitude < magnetCoinRange)
            {
                coinList[i].SnapToTarget(this);
            }
        }

        // While stunned the current highlight is left unchanged.
        if (isStun)
        {
            return;
        }

        // Picks the nearest candidate by squared distance; the first one found wins a tie.
        IInteraction item2 = null;
        if (interactionList.Count > 0)
        {
            item2 = interactionList[0];
            foreach (var item3 in interactionList)
            {
                Vector3 offsetVec1 = ((item2 as MonoBehaviour).transform.position - transform.position);
                Vector3 offsetVec2 = ((item3 as MonoBehaviour).transform.position - transform.position);
                if (offsetVec2.sqrMagnitude < offsetVec1.sqrMagnitude)
                {
                    item2 = item3;
                }
            }
        }

        // Highlight and HUD are touched only when the nearest interactable differs from the last
        // one; an empty list clears it with null.
        if (item2 != currentInteraction)
        {
            UpdateInteraction(item2);
        }
    }

    public override void FlipX(Vector2 direction)
    {
        base.FlipX(direction);
        // Keeps the dodge tip's rotation in step with the facing flag.
        panelCantDodgeTip.transform.localRotation = Quaternion.Euler(0, isFlipX ? 180 : 0, 0);
    }

    public void UpdateInteraction(IInteraction newItem)
    {
        // Unity's null test on MonoBehaviour skips interactables that were destroyed, so only live
        // objects get the cancel and highlight calls.
        if (currentInteraction as MonoBehaviour != null)
        {
            currentInteraction.OnCancelHighlight(this);
        }

        if (newItem as MonoBehaviour != null)
        {
            newItem.OnHighlighted(this);
        }

        currentInteraction = newItem;

        UpdateInteractionInvoke();
    }

    bool isAttackOrInteractioning;
    /// <summary>
    /// Sends the interactable's GameObject, not the interface, because a ClientRpc can pass
    /// networked GameObjects; clients resolve IInteraction back from it.
    /// </summary>
    void UpdateInteractionInvoke()
    {
        GameObject btnGO = null;
        if (currentInteraction as MonoBehaviour != null)
        {
            btnGO = (currentInteraction as MonoBehaviour).gameObject;
        }

        RpcUpdateInteractionInvoke(btnGO, isAttackOrInteractioning);
    }

    public virtual void UpdateItemCd(float factor, bool isRatio = false)
    {
        currentSkill.UpdateCD(factor, isRatio);
    }

    public void LoadTalent()
    {
        // In single player the talent level comes straight from local save data. Otherwise the
        // server asks the owning client to read its own saved level, and the client sends it back
        // through CmdLoadTalent.
        if (JRNetworkManager.Instance.IsSinglePlayer)
        {
            var lev = GameManager.GetManager<DataManager>().GetTalentLevel(key);

            LoadTalentFunction(lev);
        }
        else
        {
            var connection = GameManager.GetManager<LogicManager>().GetPlayerConnection(this);
            if (connection != null)
            {
                TargetLoadTalent(connection);
            }
        }
    }

    [TargetRpc]
    void TargetLoadTalent(NetworkConnection connection)
    {
        int lev = GameManager.GetManager<DataManager>().GetTalentLevel(key);
        CmdLoadTalent(lev);
    }

    [Command]
    void CmdLoadTalent(int saveLevel)
    {
        LoadTalentFunction(saveLevel);
    }

    /// <summary>
    /// Applies one talent buff per level from the current level up to the saved one: current 1,
    /// saved 3 adds the buffs for levels 2 and 3. A saved level at or below the current one adds
    /// nothing but still updates clients.
    /// </summary>
    void LoadTalentFunction(int saveLevel)
    {
        var dataMgr = GameManager.GetManager<DataManager>();
        while (talentLevel < saveLevel)
        {
            talentLevel++;
            Buff buff = BuffCreater.GetBuff<Buff>(dataMgr.GetTalentBuff(key, talentLevel));
            if (buff != null)
            {
                AddBuff(buff);
            }
        }
        RpcTalentLevelUpdate(talentLevel);
        RpcUpdateTalentInvoke(talentLevel);
    }

    [ClientRpc]
    void RpcTalentLevelUpdate(int level)
    {

        // The server already holds the level it just computed.
        if (NetworkServer.active)
        {
            return;
        }
        talentLevel = level;
    }

    public List<Sprite> GetWeaponList()
    {
        List<Sprite> res = new List<Sprite>();

        // Assumes each weapon carries a SpriteRenderer; icons are returned in weaponList order.
        foreach (var item in weaponList)
        {
            res.Add(item.GetComponent<SpriteRenderer>().sprite);
        }

        return res;
    }

    public override void AddWeapon(Weapon weapon)
    {
        base.AddWeapon(weapon);
        WeaponChangeInvoke();
    }

    protected override bool SwitchWeapon()
    {
        if (!base.SwitchWeapon()) return false;

        WeaponChangeInvoke();

        return true;
    }

    public void ReplaceWeapon(Weapon newWeapon)
    {
        // With no weapon in hand the new one is simply added. Otherwise the held weapon is dropped
        // first so the player's lists no longer reference it, and its GameObject is then
        // destroyed.
        if (CurrentWeapon == null)
        {
            AddWeapon(newWeapon);
            return;
        }

        var oldWeapon = CurrentWeapon;
        DropCurrentWeapon();
        UnityEngine.Object.Destroy(oldWeapon.gameObject);

        AddWeapon(newWeapon);
    }

    public void UpdateCurrentWeaponStar(int star)
    {
        CurrentWeapon.InitalStarRate = star;
        WeaponChangeInvoke();
    }

    public void UpdateCurrentWeapon()
    {
        WeaponChangeInvoke();
    }

    void WeaponChangeInvoke()
    {
        // Only the first two weapon slots reach the HUD; missing slots go as null.
        GameObject w1 = weaponList.Count > 0 ? weaponList[0].gameObject : null;
        GameObject w2 = weaponList.Count > 1 ? weaponList[1].gameObject : null;
        RpcWeaponInvoke(w1, w2);

        var curWeapon = CurrentWeapon;
        RangedWeapon weapon = curWeapon as RangedWeapon;
        if (weapon != null)
        {
            RpcAmmoInvoke(weapon.gameObject, weapon.bulletRemains, weapon.MagazineCapacity);
        }
    }

    public void SetupActiveItem(GameObject prefab)
    {
        // The skill item is spawned on the network before the Rpc so clients can resolve the
        // GameObject argument, and the server sets it up last.
        var item = UnityEngine.Object.Instantiate(prefab);
        NetworkServer.Spawn(item);
        RpcSetupActiveItem(item);

        SetupActiveItemFunction(item);
    }

    [ClientRpc]
    void RpcSetupActiveItem(GameObject itemGO)
    {
        if (NetworkServer.active)
        {
            return;
        }

        SetupActiveItemFunction(itemGO);
    }

    /// <summary>
    /// Attaches the skill item at the player's origin with its renderer hidden, tags it with the
    /// owner's ID and tells listeners which skill is current.
    /// </summary>
    void SetupActiveItemFunction(GameObject itemGO)
    {
        var item = itemGO.GetComponent<SkillItem>();
        currentSkill = item;
        item.ownerID = ID;
        item.transform.SetParent(transform);
        item.transform.localPosition = Vector3.zero;
        item.transform.localRotation = Quaternion.identity;
        item.GetComponent<Renderer>().enabled = false;

        if (OnSetupSkill != null)
            OnSetupSkill(currentSkill);
    }

    public virtual void AddPet(GameObject petGO)
    {
        // The pet is bound to this master and initialised with this player's ID at damage multiple
        // 1. It is detached to the scene root before DontDestroyOnLoad because Unity only keeps
        // root objects across scene loads.
        var pet = petGO.GetComponent<PetObjectFollowAddon>();
        pet.SetMaster(this);
        var petCreature = petGO.GetComponent<CreatureObject>();
        petCreature.DamageMultiple = 1;
        petCreature.Init(ID);
        petGO.transform.parent = null;
        GameObject.DontDestroyOnLoad(petGO);
        petList.Add(petCreature);

        RpcAddPet(petGO);
    }

    [ClientRpc]
    void RpcAddPet(GameObject petGO)
    {
        if (petGO == null) return;
        petGO.transform.parent = null;
        GameObject.DontDestroyOnLoad(petGO);
    }

    public void RemovePet(GameObject petGO)
    {
        // Removes the pet from the list, then hands the object back through its follow addon.
        var pet = petGO.GetComponent<CreatureObject>();
        petList.Remove(pet);
        petGO.GetComponent<PetObjectFollowAddon>().PutBack();
    }

    public void CanNotBeHurtDuration(float duration)
    {
        StartCoroutine(CanNotBeHurtCoroutine(duration));
    }

    /// <summary>
    /// Uses the "Duration" key, so overlapping calls share one flag: the first one to finish
    /// restores damage even if a longer call is still waiting.
    /// </summary>
    IEnumerator CanNotBeHurtCoroutine(float duration)
    {
        SetCanNotBeHurt("Duration");
        yield return new WaitForSeconds(duration);
        SetCanBeHurt("Duration");
    }

    public virtual void UseActiveItem()
    {
        if (currentSkill == null || !currentSkill.CanUse())
        {
            return;
        }

        StartCoroutine(ActiveItem());
    }

    /// <summary>
    /// Marks the player busy under "ActiveItem" for one frame around activation. An exception
    /// thrown by the skill is logged instead of propagating, so the flag is still cleared.
    /// </summary>
    protected virtual IEnumerator ActiveItem()
    {
        doingAction.SetTrue("ActiveItem");

        Hashtable data = new Hashtable()
        {
            { "Direction", faceDirection },
            { "ID" , ID }
        };

        try
        {
            currentSkill.Active(this, data);
        }
        catch (Exception exception)
        {
            Debug.LogError(exception);
        }
        yield return null;

        doingAction.SetFalse("ActiveItem");
    }

    /// <summary>
    /// Speed is length divided by duration, so the defaults move 4 units over 0.3 s at about 13.3
    /// units per second. The player cannot be hurt, and trigger colliders are off until the move's
    /// callback runs.
    /// </summary>
    public void Dodge(Vector3 direction, float length = 4f, float duration = 0.3f)
    {
        StopMove();
        SetCanNotBeHurt("Dodge");

        RpcActiveGhost(true);

        var colliders = GetComponents<Collider2D>();
        foreach (var col in colliders)
        {
            if (col.isTrigger)
            {
                col.enabled = false;
            }
        }

        Move(direction.normalized * length / duration, duration, () =>
        {
            SetCanBeHurt("Dodge");

            // The ghost-off Rpc is deferred until clients are ready, and it runs on a global
            // coroutine host so it does not depend on this component's coroutines.
            GlobalFunction.StartCoroutine(WaitforRpcActiveGhost(false));

            foreach (var col in colliders)
            {
                if (col.isTrigger)
                {
                    col.enabled = true;
                }
            }
        });

        ClientManager.Instance.RpcPlaySound(GlobalConstant.KeySoundDash);
    }

    IEnumerator WaitforRpcActiveGhost(bool active)
    {
        yield return new WaitUntil(() => { return JRNetworkManager.Instance.IsClientsReady; });
        // Unity's overloaded null check catches a player destroyed while waiting.
        if (this == null)
        {
            yield break;
        }
        RpcActiveGhost(active);
    }

    [ClientRpc]
    void RpcActiveGhost(bool active)
    {
        if (ghost != null)
            ghost.ghostingEnabled = active;
    }

    protected override void Hurt(DamageInfo damageInfo)
    {
        // A shield point absorbs one whole hit whatever its damage. Without shields a robot
        // driver's robot takes the damage, and only otherwise does the player's own HP drop.
        bool isHitShield = false;
        if (CurrentShield > 0)
        {
            --CurrentShield;
            isHitShield = true;
        }
        else
        {
            if (IsRobotDriver)
            {
                robotObject.Hurt(damageInfo.damage);
                if (robotObject.IsBroken)
                {
                    RobotBreak();
                }
                else
                {
                    RobotHpChangedInvoke();
                }
            }
            else
            {
                base.Hurt(damageInfo);
            }
        }

        // Remote clients get the feedback through the Rpc while the server runs it directly;
        // RpcHurt skips on a host so effects don't play twice.
        RpcHurt(isHitShield, isAlive);

        HurtFunction(isHitShield, isAlive);
    }

    [ClientRpc]
    void RpcHurt(bool isHitShield, bool isAlive)
    {
        if (NetworkServer.active) return;

        HurtFunction(isHitShield, isAlive);
    }

    void HurtFunction(bool isHitShield, bool isAlive)
    {
        // Shield hits only flash the shield. Unshielded hits give vibration, camera shake and
        // screen FX, and only on the instance that has authority over this player.
        if (isHitShield)
        {
            HitShieldFX();
        }
        else if (hasAuthority)
        {
            PlayerController controller = GetComponent<PlayerController>();
            if (controller != null)
            {
                controller.JoystickVibrate();
            }

            ShakeCamera.StartShake(ShakeCamera.ShakeAmplitude.Normal);

            GameManager.GetManager<UIManager>().ShowHurtFX();
        }

        if (isAlive)
            StartCoroutine(IgnoreDamage());
    }

    /// <summary>
    /// Grants 1.5 s of invulnerability as 30 steps of 0.05 s with trigger colliders off. With flash
    /// on, the body alternates hidden and shown, starting hidden; it always ends visible.
    /// </summary>
    protected IEnumerator IgnoreDamage(bool flash = true)
    {
        SetCanNotBeHurt("IgnoreDamage");

        var colliders = GetComponents<Collider2D>();
        foreach (var col in colliders)
        {
            if (col.isTrigger)
            {
                col.enabled = false;
            }
        }

        bool isVisible = false;
        for (int i = 0; i < 30; i++)
        {
            yield return new WaitForSeconds(0.05f);
            if (flash)
            {
                SetBodyVisible(isVisible);
            }
            isVisible = !isVisible;
        }
        SetBodyVisible(true);

        foreach (var col in colliders)
        {
            if (col.isTrigger)
            {
                col.enabled = true;
            }
        }

        SetCanBeHurt("IgnoreDamage");
    }

    public void SetBodyVisible(bool isEnable)
    {
        // A batch queue, when present, owns renderer toggling in place of the body renderer.
        if (batchQueue != null)
        {
            batchQueue.SetRendererEnable(isEnable);
        }
        else
        {
            bodyRenderer.enabled = isEnable;
        }

        // A weapon flagged as hidden is left alone so the blink cannot reveal it.
        if (CurrentWeapon != null && !CurrentWeapon.isHide)
        {
            CurrentWeapon.GetComponent<Renderer>().enabled = isEnable;
        }

        shadow.gameObject.SetActive(isEnable);
    }

    public void OnDamageBetweenPlayers(Vector2 forceVector)
    {
        // Knockback from another player is five times the given force vector, plus a hurt
        // animation on layer 2.
        ClientManager.Instance.AddForce(this, forceVector * 5);
        PlayAnimation(2, hurtAnimation, false, true);
    }

    public override void Dead(bool isKilled)
    {
        base.Dead(isKilled);
        // Player input is disabled under the "Alive" key, which Revive enables again, and every
        // collider is turned off until Revive.
        GetComponent<PlayerController>().Disable("Alive");

        // Dropping the highlight tells clients there is nothing to interact with.
        UpdateInteraction(null);

        DeadTime = Time.time;

        Collider2D[] colliders = GetComponents<Collider2D>();
        foreach (var col in colliders)
        {
            col.enabled = false;
        }

        SetTrail(false);
    }

    protected override void AfterDead(bool isKilled)
    {
        base.AfterDead(isKilled);
        // Leaves a networked GhostPlayer at the death spot; like pets, it persists across scene
        // loads on the server and, through the Rpc, on clients.
        var go = GameObject.Instantiate(Resources.Load<GameObject>("Player/GhostPlayer"), transform.position, Quaternion.identity);
        NetworkServer.Spawn(go);
        GameObject.DontDestroyOnLoad(go);
        ClientManager.Instance.RpcDontDestroyOnLoad(go);

        go.GetComponent<PlayerGhost>().Setup(this);
    }

    public void InTrouble()
    {
        // Loops the "in_trouble" animation on the ExtraTop layer if the skeleton has it;
        // OutTrouble clears that layer at once.
        var ani = spine.Skeleton.Data.FindAnimation("in_trouble");
        if (ani != null)
        {
            spine.state.SetAnimation(Layer.ExtraTop, ani, true);
        }
    }

    public void OutTrouble()
    {
        spine.state.SetEmptyAnimation(Layer.ExtraTop, 0);
    }

    public void LootMonumentItem(MonumentItem item)
    {
        // The monument's stored buff data is rebuilt into a Buff, and the monument id is recorded
        // in monumentList.
        Buff newBuff = Buff.Deserialize(item.buff);
        AddBuff(newBuff);
        monumentList.Add(item.id);
    }

    public void LootCoin(int amount, bool isFromPlayer)
    {
        // Zero or negative amounts are ignored; the owning client then gets a loot event for its
        // own UI.
        if (amount <= 0) return;
        Coin += amount;
        var connection = GameManager.GetManager<LogicManager>().GetPlayerConnection(this);
        if (connection != null)
        {
            TargetLootCoin(connection, amount, isFromPlayer);
        }
    }

    [TargetRpc]
    void TargetLootCoin(NetworkConnection connection, int amount, bool isFromPlayer)
    {
        EventDispatcher.Instance.Raise(new PlayerLootGoldEvent(amount, isFromPlayer));
    }

    public void LootCore(int amount)
    {
        var connection = GameManager.GetManager<LogicManager>().GetPlayerConnection(this);
        if (connection != null)
        {
            TargetLootCore(connection, amount);
        }
    }

    [TargetRpc]
    void TargetLootCore(NetworkConnection connection, int amount)
    {
        EventDispatcher.Instance.Raise(new PlayerLootCoreEvent(amount));
    }

    public bool UseCoin(int amount)
    {
        if (amount < 0) Debug.Log("Coin amount error:" + amount);
        // Fails only when a positive amount exceeds the balance: 5 coins and a cost of 6 fails, a
        // cost of 5 leaves 0. A negative amount is logged but then applied, raising the balance.
        if (Coin - amount < 0 && amount > 0)
        {
            RpcCoinNotEnoughInvoke();
            return false;
        }
        Coin -= amount;
        RpcUseCoin();
        return true;
    }

    [ClientRpc]
    void RpcUseCoin()
    {
        SFXManager.SharedInstance.PlayGlobalSound(GlobalConstant.KeySoundUseMoney);
    }

    public bool UseHp(int amount)
    {
        if (amount < 0) Debug.Log("Hp amount error:" + amount);
        // At least 1 HP must remain: 3 HP and a cost of 3 fails, a cost of 2 leaves 1.
        if (CurrentHp - amount <= 0 && amount > 0)
        {
            RpcHpNotEnoughInvoke();
            return false;
        }
        CurrentHp -= amount;
        RpcUseHp();
        PlayAnimation(2, hurtAnimation, false, true);
        return true;
    }

    public bool UseHpMax(int amount)
    {
        if (amount < 0) Debug.Log("HpMax amount error:" + amount);
        // Same rule for maximum HP, but the failure event fires on this instance instead of
        // through an Rpc.
        if (HpMax - amount <= 0 && amount > 0)
        {
            if (OnHpNotEnough != null)
            {
                OnHpNotEnough.Invoke();
            }
            return false;
        }
        MaxHPChange(-amount);
        RpcUseHp();
        PlayAnimation(2, hurtAnimation, false, true);
        return true;
    }

    [ClientRpc]
    void RpcUseHp()
    {
        // Hurt feedback plays only for the player who owns this character.
        if (hasAuthority)
        {
            ShakeCamera.StartShake(ShakeCamera.ShakeAmplitude.Normal);
            GameManager.GetManager<UIManager>().ShowHurtFX();
            if (sound != null)
            {
                sound.PlayHurtSound();
            }
        }
    }

    /// <summary>
    /// Every flag is set under the caller's key, so UnlockBody with the same key releases exactly
    /// these. Reload and attack are cut short here and are not restored by UnlockBody.
    /// </summary>
    public void LockBody(string key)
    {
        if (playerController != null)
            playerController.Disable(key);

        Stun(key);
        SetCanNotMove(key);
        SetCanNotBeHurt(key);
        doingAction.SetTrue(key);
        attacker.ReloadEnd(this, spine, CurrentWeapon);
        attacker.ResetAttack(this, spine);
    }

    public void UnlockBody(string key)
    {
        if (playerController != null)
            playerController.Enable(key);

        HealStun(key);
        SetCanMove(key);
        SetCanBeHurt(key);
        doingAction.SetFalse(key);
    }

    #region WeaponBuff

    public BuffAddWeaponBuff[] GetBuffWeaponBuffs()
    {
        // One array entry per slot, sized by weaponBuffCountMax capped at 9. A buff whose Index
        // lies beyond the array is left out, and an empty slot stays null.
        var weaponBuffs = new BuffAddWeaponBuff[Mathf.Min(weaponBuffCountMax, 9)];
        foreach (var item in this.buffList.ToArray())
        {
            BuffAddWeaponBuff buff = item as BuffAddWeaponBuff;
            if (buff != null && weaponBuffs.Length > buff.Index)
            {
                weaponBuffs[buff.Index] = buff;
            }
        }

        return weaponBuffs;
    }

    public void LootBuffWeaponBuff(BuffAddWeaponBuff newBuff, int index = -1)
    {
        // A client serialises the buff and asks the server to loot it; the server rebuilds it and
        // re-enters this method.
        if (!NetworkServer.active)
        {
            CmdLootBuffWeaponBuff(newBuff.Serialize().SaveToBinaryBase64(), index);
            return;
        }

        var weaponBuffList = GetBuffWeaponBuffs();

        // Try Upgrade Same Buff
        if (newBuff.Level < 3)
        {
            // A buff below level 3 first merges into the first slot with the same key below level
            // 3. Looting level 2 into a level-1 slot upgrades it to 2, recurses with a level-1
            // copy, and upgrades it to 3.
            for (int i = 0; i < weaponBuffList.Length; ++i)
            {
                BuffAddWeaponBuff tarBuff = weaponBuffList[i];
                if (tarBuff != null && tarBuff.BuffKey == newBuff.BuffKey && tarBuff.Level < 3)
                {
                    UpgradeWeaponBuff(tarBuff, i);
                    if (newBuff.Level > 1)
                    {
                        newBuff.Upgrade(-1);
                        // The recursive call passes no index, so any remainder that cannot merge
                        // goes to the first empty slot.
                        LootBuffWeaponBuff(newBuff);
                    }
                    return;
                }
            }
        }

        // Put into empty index
        if (index >= 0 && index < weaponBuffList.Length && weaponBuffList[index] == null)
        {
            AddWeaponBuff(newBuff, index);
        }
        else
        {
            bool isFull = true;
            for (int i = 0; i < weaponBuffList.Length; ++i)
            {
                if (weaponBuffList[i] == null)
                {
                    AddWeaponBuff(newBuff, i);
                    isFull = false;
                    break;
                }
            }

            if (isFull)
            {
                ClientManager.Instance.PutInInventory(newBuff);
            }
        }
    }

    [Command]
    void CmdLootBuffWeaponBuff(string json, int index)
    {
        var buff = Buff.Deserialize(JSONNode.LoadFromBinaryBase64(json));
        LootBuffWeaponBuff(buff as BuffAddWeaponBuff, index);
    }

    void UpgradeWeaponBuff(BuffAddWeaponBuff buff, int index)
    {
        // Upgrades in place; server listeners hear of it directly and clients get the slot index
        // to upgrade their copy.
        buff.Upgrade(1);

        if (OnWeaponBuffLevelUp != null)
            OnWeaponBuffLevelUp(buff, index);

        RpcUpgradeWeaponBuff(index);
    }

    void AddWeaponBuff(BuffAddWeaponBuff buff, int index)
    {
        // Serialised before Index is set, so clients receive the slot as a separate argument and
        // apply it themselves.
        var json = buff.Serialize().SaveToBinaryBase64();
        buff.Index = index;
        AddBuff(buff);
        RpcAddWeaponBuff(json, index);
    }

    public void RemoveBuffWeaponBuff(BuffAddWeaponBuff buff)
    {
        if (!NetworkServer.active)
        {
            // Only the slot index crosses the network; the server finds the buff in that slot.
            CmdRemoveBuffWeaponBuff(buff.Index);
            return;
        }

        RemoveBuff(buff);
        RpcRemoveBuff(buff.Index);
    }

    [Command]
    void CmdRemoveBuffWeaponBuff(int index)
    {
        // Removes the first weapon buff whose slot matches; an index with no buff does nothing.
        foreach (var b in this.buffList)
        {
            if (b is BuffAddWeaponBuff)
            {
                var tarBuff = b as BuffAddWeaponBuff;
                if (tarBuff.Index == index)
                {
                    RemoveBuffWeaponBuff(tarBuff);
                    break;
                }
            }
        }
    }
    #endregion

    #endregion

    #region RPC
    [ClientRpc]
    void RpcUpgradeWeaponBuff(int index)
    {
        // Clients upgrade every weapon buff in that slot on their own copies, then refresh buff
        // UI.
        if (NetworkServer.active) return;

        foreach (var b in buffList.ToArray())
        {
            if (b is BuffAddWeaponBuff)
            {
                var tarBuff = b as BuffAddWeaponBuff;
                if (tarBuff.Index == index)
                {
                    tarBuff.Upgrade(1);
                    if (OnWeaponBuffLevelUp != null)
                        OnWeaponBuffLevelUp(tarBuff, index);
                }
            }
        }

        if (OnBuffChange != null)
        {
            OnBuffChange();
        }
    }

    [ClientRpc]
    void RpcAddWeaponBuff(string json, int index)
    {
        if (NetworkServer.active) return;

        // Client copies are added straight to buffList rather than through AddBuff, so here they
        // mirror the server's list for display.
        var buff = Buff.Deserialize(JSONNode.LoadFromBinaryBase64(json));
        (buff as BuffAddWeaponBuff).Index = index;
        buffList.Add(buff);

        if (OnBuffChange != null)
        {
            OnBuffChange();
        }
    }

    [ClientRpc]
    void RpcRemoveBuff(int index)
    {
        if (NetworkServer.active) return;

        // Iterates a copy because matching entries are removed from buffList inside the loop.
        foreach (var b in buffList.ToArray())
        {
            if (b is BuffAddWeaponBuff && (b as BuffAddWeaponBuff).Index == index)
            {
                buffList.Remove(b);

                if (OnBuffChange != null)
                {
                    OnBuffChange();
                }
            }
        }
    }

    [ClientRpc]
    protected void RpcMinorSkill(float value)
    {
        // Pushes the server's energy after a dodge so clients' regeneration starts from the same
        // value.
        currentEnergy = value;
    }
    [ClientRpc]
    protected void RpcShieldHealSignInvoke(float shieldHealSign)
    {
        if (OnShieldHealSignChanged != null)
            OnShieldHealSignChanged(shieldHealSign);
    }
    [ClientRpc]
    protected void RpcRobotHpInvoke(float hp, float hpMax)
    {
        if (OnRobotHpChanged != null)
            OnRobotHpChanged(hp, hpMax);
    }
    [ClientRpc]
    protected void RpcRobotInvoke(bool active)
    {
        if (OnRobotChanged != null)
            OnRobotChanged(active);
    }
    [ClientRpc]
    protected void RpcCoinInvoke(int coin)
    {
        if (OnCoinChanged != null)
            OnCoinChanged(coin);
    }

    [ClientRpc]
    protected void RpcCoinNotEnoughInvoke()
    {
        if (OnCoinNotEnough != null)
        {
            OnCoinNotEnough();
        }
        SFXManager.SharedInstance.PlayGlobalSound(GlobalConstant.KeySoundNoMoney);
    }

    [ClientRpc]
    protected void RpcHpNotEnoughInvoke()
    {
        if (OnHpNotEnough != null)
        {
            OnHpNotEnough();
        }
        SFXManager.SharedInstance.PlayGlobalSound(GlobalConstant.KeySoundNoMoney);
    }

    [ClientRpc]
    protected void RpcAmmoInvoke(GameObject weaponGo, float value, float maxValue)
    {
        // Clients that cannot resolve the weapon object get no ammo update.
        if (weaponGo == null) return;
        var weapon = weaponGo.GetComponent<Weapon>();
        if (OnAmmoChanged != null)
            OnAmmoChanged(weapon, value, maxValue);
    }
    [ClientRpc]
    protected void RpcSkillUpdateInvoke(float timer, float cd, int countMax, float durationRatio)
    {
        if (OnSkillUpdate != null)
            OnSkillUpdate(timer, cd, countMax, durationRatio);
    }

    [ClientRpc]
    protected void RpcWeaponInvoke(GameObject weapon1, GameObject weapon2)
    {
        List<Weapon> weapons = new List<Weapon>();

        if (weapon1 != null)
        {
            weapons.Add(weapon1.GetComponent<Weapon>());
        }

        if (weapon2 != null)
        {
            weapons.Add(weapon2.GetComponent<Weapon>());
        }

        if (OnWeaponChanged != null)
            OnWeaponChanged(weapons);
    }

    [ClientRpc]
    protected void RpcHpUIModeInvoke(UIPlayerHUD.HpUIMode mode)
    {
        if (OnHpUIModeChanged != null)
            OnHpUIModeChanged(mode);
    }
    [ClientRpc]
    protected void RpcUpdateTalentInvoke(int level)
    {
        if (OnUpdateTalent != null)
            OnUpdateTalent(level);
    }
    [ClientRpc]
    protected void RpcUpdateInteractionInvoke(GameObject interaction, bool isAttackOrInteractioning)
    {
        var i1 = interaction != null ? interaction.GetComponent<IInteraction>() : null;
        if (OnUpdateInteraction != null)
            OnUpdateInteraction(i1, isAttackOrInteractioning);
    }

    [ClientRpc]
    protected void RpcReloadStartInvoke()
    {
        if (OnReloadStart != null)
            OnReloadStart();
    }

    [ClientRpc]
    protected void RpcReloadEndInvoke()
    {
        if (OnReloadEnd != null)
            OnReloadEnd();
    }

    [ClientRpc]
    protected void RpcAttackInvoke()
    {
        if (OnAttack != null)
            OnAttack();
    }

    [ClientRpc]
    protected void RpcAvatarInvoke()
    {
        if (OnAvatarChanged != null)
            OnAvatarChanged(Avatar);
    }

    [ClientRpc]
    protected void RpcReviceInvoke()
    {
        if (OnRevice != null)
            OnRevice();
    }

    [ClientRpc]
    protected void RpcUIShowInvoke(bool active)
    {
        if (OnUIShow != null)
            OnUIShow(active);
    }

    [ClientRpc]
    protected void RpcSetupSkill()
    {
        if (OnSetupSkill != null)
            OnSetupSkill(currentSkill);
    }

    /// <summary>
    /// Any client may call this to have the server resend every HUD value: HP, shield, coins,
    /// weapons, talent, robot state, avatar and skill.
    /// </summary>
    public void UpdateUIView()
    {
        CmdUpdateUIView();
    }

    [Command(ignoreAuthority = true)]
    void CmdUpdateUIView()
    {
        RpcHpInvoke(CurrentHp, HpMax);
        RpcShieldInvoke(CurrentShield, ShieldMax);
        RpcCoinInvoke(Coin);
        bool isSimpleHpChip = false;
        foreach (var b in buffList)
        {
            if (b is BuffSimpleHp)
            {
                isSimpleHpChip = true;
                break;
            }
        }
        // HUD switches to the simple HP display if any buff is a BuffSimpleHp.
        RpcHpUIModeInvoke(isSimpleHpChip ? UIPlayerHUD.HpUIMode.Simple : UIPlayerHUD.HpUIMode.Normal);

        GameObject w1 = weaponList.Count > 0 ? weaponList[0].gameObject : null;
        GameObject w2 = weaponList.Count > 1 ? weaponList[1].gameObject : null;
        RpcWeaponInvoke(w1, w2);
        RpcUpdateTalentInvoke(talentLevel);

        RpcRobotInvoke(robotObject != null);
        if (robotObject != null)
        {
            RpcRobotHpInvoke(robotObject.currentHp, robotObject.maxHp);
        }

        RpcAvatarInvoke();

        RpcSetupSkill();
    }
    #endregion

    public bool IsRobotDriver { get; set; }

    public RobotObject robotObject { get; set; }
    public override float MoveSpeed
    {
        get
        {
            if (IsRobotDriver)
            {
                // Robot speed scaled by the player's speed percentage and floored at 0: robot
                // speed 5 at 120 percent gives 6.
                return Mathf.Max(0, robotObject.moveSpeed * (moveSpeedPercent / 100f));
            }

            return base.MoveSpeed;
        }
    }
    public virtual void LoadRobot(RobotObject robotObject)
    {
        // Iterates a copy so buffs can change the list while reacting to the robot.
        foreach (var b in buffList.ToArray())
        {
            b.OnLoadRobot(robotObject);
        }

        RobotChangedInvoke(true);

        RobotHpChangedInvoke();
    }

    public void RobotHpChangedInvoke()
    {
        if (this.robotObject != null)
        {
            // Robot HP reaches clients only while a robot object is referenced.
            RpcRobotHpInvoke(this.robotObject.currentHp, this.robotObject.maxHp);
        }
    }

    public void RobotChangedInvoke(bool value)
    {
        RpcRobotInvoke(value);
        RobotHpChangedInvoke();
    }

    public virtual void UnloadRobot()
    {
        foreach (var b in buffList.ToArray())
        {
            b.OnUnloadRobot();
        }
        RobotChangedInvoke(false);
    }

    /// <summary>
    /// Breaking only updates the HUD here; buffs do not get the unload call that UnloadRobot sends.
    /// </summary>
    public virtual void RobotBreak()
    {
        RobotChangedInvoke(false);
    }

    public void UIShow(bool isShow)
    {
        RpcUIShowInvoke(isShow);
    }

    public override void AttackStart()
    {
        base.AttackStart();
        // Marks the player busy so HUD interaction prompts can reflect it; AttackEnd clears the
        // flag and resends the prompt.
        isAttackOrInteractioning = true;
    }

    public override void AttackEnd()
    {
        base.AttackEnd();
        isAttackOrInteractioning = false;
        UpdateInteractionInvoke();
    }

    IInteraction iInteraction;
    public override void InteractionStart()
    {
        base.InteractionStart();
        if (currentInteraction != null)
        {
            currentInteraction.OnInteractionStart(this);
            // Remembers which interactable the press started on.
            iInteraction = currentInteraction;
        }
        isAttackOrInteractioning = true;
    }

    public override void InteractionEnd()
    {
        // The interaction fires only if the highlight did not change between start and end; base
        // InteractionEnd is not called.
        if (currentInteraction != null && iInteraction == currentInteraction)
        {
            currentInteraction.OnInteraction(this);
        }

        isAttackOrInteractioning = false;
        UpdateInteractionInvoke();
    }

    public override void MainSkillStart()
    {
        // Using the main skill while driving leaves the robot instead of firing the gadget.
        if (IsRobotDriver)
        {
            UnloadRobot();
            return;
        }

        UseActiveItem();
    }

    public override void MinorSkill()
    {
        if (IsRobotDriver) return;

        // A dodge costs GlobalConstant.Setting_DodgeEnergyOnce. It goes along the input direction
        // when its squared speed exceeds 0.01, otherwise along the facing direction.
        if (currentEnergy < GlobalConstant.Setting_DodgeEnergyOnce)
        {
            //dodge not enoughed!!!
            return;
        }
        currentEnergy -= GlobalConstant.Setting_DodgeEnergyOnce;
        RpcMinorSkill(currentEnergy);
        Dodge(ControlVelocity.sqrMagnitude > 0.01f ? ControlVelocity : (Vector3)faceDirection, 4, 0.3f);
    }

    public void EnergyChange(float value)
    {
        // Only the maximum changes; current energy moves toward it through regeneration.
        energyMax = energyMax + value;
    }

    public void ChangeMagnetCoinRange(float value)
    {
        magnetCoinRange += value;
    }

    public void ChangeItemCDSpeed(float value)
    {
        ItemCDSpeed += value;
    }

    public enum PlayerStatus
    {
        Idle,
        Map,
        Pack,
        Info,
        Pause,
    }

    [Command(ignoreAuthority = true)]
    public void CmdPlayerStatusChange(PlayerStatus status)
    {
        RpcPlayerStatusChange(status);
    }

    [ClientRpc]
    protected void RpcPlayerStatusChange(PlayerStatus status)
    {
        if (OnPlayerStatusChange != null)
            OnPlayerStatusChange(status);
    }

    public void ChangeHpUIMode(UIPlayerHUD.HpUIMode mode)
    {
        // Lets server code force the HUD's HP display mode without a full UI refresh.
        RpcHpUIModeInvoke(mode);
    }
}
