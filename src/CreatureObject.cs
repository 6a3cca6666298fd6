/*
 * Runs a networked creature's state under Mirror: health and shield, movement, facing, buffs,
 * attached effects, Spine animation and the death sequence. The server owns the logic: it applies
 * damage, follows A* paths, drives the behavior tree and broadcasts results to clients through
 * ClientRpc calls and SyncVars. Client input travels the other way, through Command* wrappers that
 * either act directly on the server or send a Cmd* request. Every HP or shield write passes
 * through the buff list, sorted by descending Priority, before it is stored and broadcast. Init
 * must run on the server before a spawned or pooled instance is used; death runs TryDead, then
 * Dead, then ShowDeadFX, then AfterDead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BehaviorDesigner.Runtime;
using Spine;
using Spine.Unity;
using NorbeVex;
using I2.Loc;
using DG.Tweening;
using Pathfinding;
using Mirror;

/// <summary>Creatures, such as characters, players, monsters, should be implements the class.</summary>
public class CreatureObject : NetworkBehaviour, IDamageable, IFaction, IPlayerControl, IAimable, IPetAttackable {
    //variables
    /// <summary>The name key in Localization.</summary>
    public string key;
    /// <summary>The faction type of the character.</summary>
    public Faction faction;

    /// <summary>
    /// Serialized starting maximum. Writes through the HpMax setter clamp it to at least 1.
    /// </summary>
    [SerializeField]
    float hpMax = 10;

    /// <summary>
    /// The CurrentHp setter is the only place that writes this field, so every change runs the buff
    /// chain and the HP broadcast.
    /// </summary>
    float currentHp;
    /// <summary>The creature class initialize it.</summary>
    public bool IsInit { get; private set; }
    /// <summary>The property of immutable identifier to identify the instance.</summary>
    public int ID { get; protected set; }
    /// <summary>The faction type of the character.</summary>
    public Faction Faction { get {
        return faction;
    } set {
            faction = value; } }
    /// <summary>Is boss?</summary>
    public virtual bool IsBoss {
        get {
            // A plain type test, so any BossObject subclass counts as a boss.
            return this is BossObject;
        }
    }
    public bool IsLeader {
        get {
            // Looks the component up on every read rather than caching it, so adding or removing
            // LeaderObjectAddon at runtime takes effect at once.
            return GetComponent<LeaderObjectAddon>() != null;
        }
    }
    public virtual bool IsIgnoreForceBuff {
        get {
            return IsBoss || IsLeader;
        }
    }

    /// <summary>The current HP property.</summary>
    public virtual float CurrentHp {
        get {
            return currentHp;
        }
        set {
            // Buffs can modify the value, such as heal bonus.
            foreach(var buff in buffList.ToArray()) {
                value = buff.OnHpChange(currentHp, value);
            }

            // Only the lower bound is enforced here: -3 is stored as 0, but 15 with a maximum of
            // 10 stays 15. HealHp and MaxHPChange apply the upper clamp themselves.
            currentHp = (value < 0) ? 0 : value;

            // Sent on every write, including the intermediate writes in HealHp, so OnHPChanged
            // subscribers on clients see each step.
            RpcHpInvoke(CurrentHp, HpMax);
        }
    }
    /// <summary>The maximum HP property, must be greater than 0.</summary>
    public virtual float HpMax {
        get {
            return hpMax;
        }
        set {
            // Same chaining as CurrentHp, then the result is clamped: a buffed value of 0 or -5
            // becomes 1. CurrentHp is not adjusted here; MaxHPChange does that.
            foreach(var buff in buffList.ToArray()) {
                value = buff.OnHpMaxChange(hpMax, value);
            }

            hpMax = Mathf.Max(1, value);

            RpcHpInvoke(CurrentHp, HpMax);
        }
    }
    /// <summary>The percentage of current HP.</summary>
    public float HpRatio {
        get {
            // For example, 5 / 10 gives 0.5.
            return CurrentHp / HpMax;
        }
    }

    protected float currentShield;
    /// <summary>The current shield property.</summary>
    public virtual float CurrentShield {
        get {
            return currentShield;
        }
        set {
            // Buffs rewrite the proposed shield value in priority order. Unlike HP, the result is
            // stored without any clamp.
            foreach(var buff in buffList.ToArray()) {
                value = buff.OnShieldChange(currentShield, value);
            }
            currentShield = value;
            RpcShieldInvoke(CurrentShield, ShieldMax);
        }
    }
    /// <summary>The maximum shield property, must be greater than 0.</summary>
    public virtual float ShieldMax {
        get {
            // The base creature has no shield capacity. Because of this, HealShield clamps any
            // healed shield back to 0, and a negative MaxHPChange zeroes the shield unless a
            // subclass overrides this.
            return 0;
        }
    }

    /// <summary>
    /// Base speed in world units per second, scaled by moveSpeedPercent in MoveSpeed.
    /// </summary>
    public float moveSpeedInitial = 4;
    /// <summary>
    /// Synced so that clients scale the run animation in UpdateView. It defaults to 0, so MoveSpeed
    /// is 0 until Init sets it to 100.
    /// </summary>
    [SyncVar]
    protected float moveSpeedPercent;
    /// <summary>The current MoveSpeed property.</summary>
    public virtual float MoveSpeed {
        // For example, with an initial speed of 4 and a percent of 50, 4 * 0.5 gives 2. A negative
        // percent yields 0 rather than reverse motion.
        get {
            return Mathf.Max(0, moveSpeedInitial * (moveSpeedPercent / 100));
        }
    }

    [HideInInspector]
    [SyncVar]
    public Vector2 faceDirection;
    public Vector2 NetworkfaceDirection { get { return faceDirection; } set { faceDirection = value; } }

    /// <summary>
    /// Buff name resolved through BuffCreater in each Init. The resulting instance is kept in
    /// currentSpawnBuff and added like any other buff.
    /// </summary>
    public string spawnBuff;
    public Buff currentSpawnBuff;
    /// <summary>
    /// AddBuff keeps this list sorted by descending Priority. Every loop over it iterates a ToArray
    /// snapshot so hooks may change the list.
    /// </summary>
    public List<Buff> buffList = new List<Buff>();

    public GameObject hurtParticle;
    public GameObject deadParticle;

    public GameObject footstepTrail;
    /// <summary>
    /// Exists only when footstepTrail was set at Awake. RpcSetTrail checks it for null.
    /// </summary>
    protected ParticleList trailParticles;

    [HideInInspector]
    public Transform target;

    [HideInInspector]
    public LayerMask targetLayerMask;

    public float besiegeRange = 4f;
    public float viewDistance = 10;
    public float alertDistance = 5;

    /// <summary>
    /// Cached from a child named Center in Awake. Center falls back to the root transform when
    /// there is no such child.
    /// </summary>
    Transform center;
    /// <summary>A centre point of creature.</summary>
    public Transform Center {
        get {
            return center ?? transform;
        }
    }

    protected Transform shadow;
    /// <summary>
    /// Synced alive flag. TryDead and Suicide clear it first, and AddBuff, Update, UpdateLogic and
    /// Move all refuse to act while it is false.
    /// </summary>
    [SyncVar]
    public bool isAlive = true;
    public bool NetworkisAlive { get { return isAlive; } set { isAlive = value; } }
    [HideInInspector]
    [SyncVar]
    public bool isMinoin = false;
    public bool NetworkisMinoin { get { return isMinoin; } set { isMinoin = value; } }

    /// <summary>
    /// These flags are set and released per string key through SetTrue/SetFalse and read as a bool.
    /// Callers must release with the same key they set.
    /// </summary>
    public MultiBool isStun = new MultiBool();
    public MultiBool isStopSpine = new MultiBool();
    public MultiBool canNotMove = new MultiBool();
    /// <summary>
    /// Private so that invulnerability changes only through SetCanNotBeHurt/SetCanBeHurt, or
    /// through the full Clear calls in Init and Dead.
    /// </summary>
    MultiBool canNotHurt = new MultiBool();
    public bool CanNotMove {
        get {
            return canNotMove;
        }
    }
    public bool CanNotBeHurt {
        get {
            return canNotHurt;
        }
    }

    /// <summary>
    /// Subclasses can turn this off to stop the knockback force in Hurt.
    /// </summary>
    protected bool canRepel = true;
    public bool CanRepel {
        get {
            return canRepel;
        }
    }

    /// <summary>
    /// Tracks the current facing so FlipX can detect a change and refresh the batch queue only
    /// then.
    /// </summary>
    protected bool isFlipX = false;
    [HideInInspector]
    [SyncVar]
    public Vector3 velocity;
    public Vector3 Networkvelocity { get { return velocity; } set { velocity = value; } }
    /// <summary>
    /// ControlVelocity holds the raw input vector from CommandMove/CmdMove, before it is scaled by
    /// MoveSpeed.
    /// </summary>
    [HideInInspector]
    public Vector3 ControlVelocity { get; protected set; }
    [HideInInspector]
    public Renderer bodyRenderer;
    /// <summary>
    /// May be null. RpcUpdateBatchQueue checks it before use.
    /// </summary>
    protected BatchQueueY batchQueue;
    protected SkeletonAnimation spine;
    [HideInInspector]
    public Rigidbody2D body2D;
    [HideInInspector]
    public string idleAnimation = "idle";
    [HideInInspector]
    public string moveAnimation = "run";
    protected string hurtAnimation = "hited";


    /// <summary>
    /// Init resets this to null. Its value travels with CreatureDeadBeforeEvent from Dead and
    /// Suicide.
    /// </summary>
    public int? DropCoin { get; set; }
    /// <summary>
    /// Set to 1 in Awake.
    /// </summary>
    public float DamageMultiple { get; set; }

    protected BehaviorTree behavior;
    protected PlayerController playerController;
    protected CreatureSound sound;
    Seeker seeker;
    /// <summary>
    /// Written by the Seeker callback when a path arrives. UpdateLogic consumes it and clears it
    /// when the path finishes or is empty.
    /// </summary>
    Path movePath;

    /// <summary>
    /// Invoked once when path following reaches the final waypoint, then cleared. A new SeekTo
    /// overwrites it even if the old path never finished.
    /// </summary>
    Action moveFinished;
    /// <summary>
    /// Index of the waypoint being approached. It starts at 1 because waypoint 0 is the start
    /// point.
    /// </summary>
    int currentPathIdx;

    /// <summary>
    /// Handle and callback of the single running dash from Move. StopMove fires the callback and
    /// releases the "Move" lock only while this handle is set.
    /// </summary>
    Coroutine dashCoroutine;
    Action dashEndCallback;


    /// <summary>
    /// Pooled effects attached through AddFXFunction. Removal and network sync identify them by
    /// GameObject name.
    /// </summary>
    public List<GameObject> fxs = new List<GameObject>();
    /// <summary>
    /// The FXEmoji components among fxs, kept sorted by descending priority so UpdateEmojis can
    /// assign slots in that order.
    /// </summary>
    List<FXEmoji> emojis = new List<FXEmoji>();

    /// <summary>
    /// Raised on clients, and on the host, through RpcHpInvoke and RpcShieldInvoke, not directly by
    /// the setters.
    /// </summary>
    public event Action<float, float> OnHPChanged;
    public event Action<float, float> OnShieldChanged;

    public event Action<DamageInfo> OnBeDamage;
    public event Action<DamageInfo> OnHurt;
    public event Action OnDead;
    public event Action OnAfterKilled;
    public event Action OnSuicide;
    public event Action OnDestroyCreature;
    public event Action OnTransmit; 

    /// <summary>
    /// Player-faction creatures are never aim targets, nor are dead or invulnerable ones.
    /// </summary>
    bool IAimable.CanAim {
        get {
            return canNotHurt == false && isAlive == true && Faction != Faction.Player;
        }
    }
    Vector3 IAimable.AimPos {
        get {
            // In the center of body.
            return Center.position;
        }
    }
    /// <summary>
    /// The boss test runs first, so a boss that also has a leader addon gets 2.
    /// </summary>
    public float AimPriority {
        get {
            if(IsBoss) {
                return 2;
            } else if(IsLeader) {
                return 1;
            } else {
                // default priority is 0
                return 0;
            }
        }
    }

    public Transform Transform {
        get {
            return transform;
        }
    }

    /// <summary>
    /// Alive and not flagged invulnerable. This is the same test OnDamage applies, apart from its
    /// IsInit check.
    /// </summary>
    public bool CanHurt {
        get {
            return isAlive && canNotHurt == false;
        }
    }

    public Vector3 Velocity {
        get {
            return velocity;
        }
    }

    /// <summary>
    /// Offset passed to FollowTarget for followers attached by AttachFollowFX and AttachFollowUI.
    /// It is zero unless a subclass sets it.
    /// </summary>
    protected Vector3 barOffset;
    /// <summary>
    /// Decided once in Awake from the current language. When set, RpcShowHurt skips the hurt
    /// particle.
    /// </summary>
    bool isHideBlood;

    /// <summary>
    /// World scale captured at Awake. Init turns it back into a local scale under the current
    /// parent, restoring the size after ShowDeadFX shrinks a pooled creature to 0.1.
    /// </summary>
    Vector3 spawnScale;
    //methods
    protected virtual void Awake() {
        DamageMultiple = 1;
        // Bitwise OR of the two layer bits. For example, layers 8 and 9 would give 256 | 512 =
        // 768.
        targetLayerMask = (1 << LayerMask.NameToLayer("Player")) | (1 << LayerMask.NameToLayer("Neutral"));

        spine = GetComponent<SkeletonAnimation>();

        // With a Body child, the renderer comes from that child. Without one, the root renderer is
        // used and DynamicY is added to the root.
        var bodyTransform = transform.Find("Body");
        if(bodyTransform == null) {
            bodyRenderer = GetComponent<Renderer>();
            gameObject.AddComponent<DynamicY>();
        } else {
            bodyRenderer = bodyTransform.GetComponent<Renderer>();
        }
        
        batchQueue = GetComponent<BatchQueueY>();
        // Center is a point that generate something.
        center = transform.Find("Center");
        shadow = transform.Find("Shadow");
        body2D = GetComponent<Rigidbody2D>();
        behavior = GetComponent<BehaviorTree>();

        // The Seeker is added at runtime rather than expected on the prefab. SeekTo and Init rely
        // on it being present.
        seeker = gameObject.AddComponent<Seeker>();
        sound = GetComponent<CreatureSound>();

        if (footstepTrail != null) {
            // The trail is parented at the creature's origin so it follows every move.
            var t = Instantiate(footstepTrail, transform);
            t.transform.localPosition = Vector3.zero;
            trailParticles = t.GetComponent<ParticleList>();
        }

        // Any language name containing "Japanese" hides blood particles.
        if (LocalizationManager.CurrentLanguage.Contains("Japanese")) {
            isHideBlood = true;
        } else {
            isHideBlood = false;
        }

        spawnScale = transform.lossyScale;
    }

    /// <summary>
    /// Routes Spine animation events to CreatureSound on every peer. This assumes a
    /// SkeletonAnimation was found in Awake.
    /// </summary>
    protected virtual void Start() {
        //May do something to extend.
        var creatureSound = GetComponent<CreatureSound>();
        if(creatureSound != null) {
            spine.state.Event += creatureSound.HandleEventSound;
        }
    }

    public override void OnStartClient() {
        base.OnStartClient();
        // On the server, monsters get a single EnemyOutMapCheck. On pure clients the behavior tree
        // is disabled, so AI only runs on the server.
        if(NetworkServer.active) {
            if(Faction == Faction.Monster && gameObject.GetComponent<EnemyOutMapCheck>() == null) {
                gameObject.AddComponent<EnemyOutMapCheck>();
            }
        } else if(behavior != null) {
            behavior.enabled = false;
        }
    }

    /// <summary>Something to extend.</summary>
    public virtual void Init(int? id = null) {
        // Resets the creature for a new life. Buffs are removed first so the HP refill passes
        // through an empty buff chain. isAlive is set before the spawn buff is added because
        // AddBuff rejects dead creatures. RpcInit, a ClientRpc, means this runs on the server.
        // OnDead and OnAfterKilled subscribers are dropped here, while the other events keep
        // theirs.
        IsInit = true;
        // An explicit id wins. Otherwise the Unity instance ID is used.
        ID = id ?? GetInstanceID();

        foreach(var buff in buffList.ToArray()) {
            RemoveBuff(buff);
        }

        CurrentHp = HpMax;

        isAlive = true;

        canNotMove.Clear();
        canNotHurt.Clear();
        isStun.Clear();

        // Restores the Awake-time world size relative to whatever parent the instance now has.
        transform.localScale = GlobalFunction.GetLocalScale(transform.parent, spawnScale);

        target = null;

        OnDead = null;
        OnAfterKilled = null;
        DropCoin = null;

        dashCoroutine = null;
        dashEndCallback = null;

        // Kills leftover rigidbody tweens, such as a MoveTo from the previous life.
        body2D.DOKill();

        if(spine != null) spine.skeleton.SetToSetupPose();

        RpcInit();
        Idle();

        currentSpawnBuff = BuffCreater.GetBuff<Buff>(spawnBuff);
        // AddBuff ignores null, so an empty or unknown spawnBuff name leaves the creature without
        // a spawn buff.
        AddBuff(currentSpawnBuff);

        velocity = Vector3.zero;

        seeker.startEndModifier.exactStartPoint = StartEndModifier.Exactness.Interpolate;
        seeker.startEndModifier.exactEndPoint = StartEndModifier.Exactness.Interpolate;
        // Restores normal speed. Without this, MoveSpeed would stay at 0 or keep the last life's
        // modifiers.
        moveSpeedPercent = 100;
        movePath = null;

        // A coin flip between facing right and facing left. Clients get the matching batch-queue
        // offset from the next call.
        faceDirection = UnityEngine.Random.Range(0f, 1f) < 0.5f ? Vector3.right : Vector3.left;
        FlipX(faceDirection);

        RpcUpdateBatchQueue(faceDirection.x < 0);


        ClearFX();

        // Toggling enabled off and on and then saving reset values restarts the behavior tree from
        // its beginning for the new life.
        if(behavior != null) {
            behavior.EnableBehavior();
            behavior.enabled = false;
            behavior.enabled = true;
            behavior.SaveResetValues();
        }

        // Announces the creature only after all state is reset.
        EventDispatcher.Instance.Raise(new CreatureBornEvent(this));
    }
    /// <summary>
    /// Runs on every peer after each Init. It sets the layer that skill colliders test and caches
    /// playerController. Until this runs on a peer, playerController is null there and FixedUpdate
    /// treats the creature as server-driven.
    /// </summary>
    [ClientRpc]
    void RpcInit() {
        IsInit = true;
        //Set object's layer flag, skill collider logic will use it to determine which creature can cause harm to.
        if(Faction == Faction.Player) {
            gameObject.layer = LayerMask.NameToLayer("Player");
            gameObject.tag = "Player";
        } else if(Faction == Faction.Monster) {
            gameObject.layer = LayerMask.NameToLayer("Enemy");
        }

        playerController = GetComponent<PlayerController>();

        // The server already reset the pose in Init, so only pure clients do it here.
        if(!NetworkServer.active && spine != null) {
            spine.skeleton.SetToSetupPose();
        }

        RegistSpineEvent();
    }
    /// <summary>Something to extend.</summary>
    public virtual void Reset() {
        // When the worldTime was reset, use it to reset the object.
        Idle();
    }

    /// <summary>
    /// Unsubscribing first keeps repeated RpcInit calls from stacking handlers. Only the server
    /// subscribes, so only the server broadcasts track starts.
    /// </summary>
    protected virtual void RegistSpineEvent() {
        spine.state.Event -= OnSpineEvent;
        spine.state.Start -= SyncAnimation;
        if(!NetworkServer.active) return;
        spine.state.Event += OnSpineEvent;
        spine.state.Start += SyncAnimation;

        // StartCoroutine cannot run on an inactive object, so the initial sync is skipped in that
        // case.
        if(gameObject.activeInHierarchy) {
            StartCoroutine(SyncAnimationCoroutine());
        }
    }

    /// <summary>
    /// Waits one frame so animations set during Init are on their tracks, then replays each
    /// non-null track to clients.
    /// </summary>
    protected IEnumerator SyncAnimationCoroutine() {
        yield return 0;
        foreach(var t in spine.state.Tracks) {
            if(t != null) {
                SyncAnimation(t);
            }
        }
    }

    /// <summary>
    /// Empty hook for subclasses. It is subscribed to Spine events on the server only.
    /// </summary>
    protected virtual void OnSpineEvent(TrackEntry trackEntry, Spine.Event e) {
    }

    /// <summary>
    /// Fires for every track start on the server and mirrors it to all clients, which replay it
    /// through SpineAnimationHelper.SyncAnimation.
    /// </summary>
    protected void SyncAnimation(TrackEntry t) {
        if(!NetworkServer.active)
            return;
        RpcPlayAnimation(t.TrackIndex, t.Animation.Name, t.Loop);
    }


    /// <summary>
    /// Disabling also happens on death and unspawn. The rigidbody tween is killed and every tracked
    /// effect goes back to the pool. This is skipped when no shared pool instance exists.
    /// </summary>
    protected virtual void OnDisable() {
        // In order to stopped the tween completely.
        body2D.DOKill();
        
        if(PoolManager.SharedInstance!=null) {
            foreach(var fx in fxs) {
                if(fx != null) {
                    PoolManager.SharedInstance.PutBackEntity(fx);
                }
            }
            fxs.Clear();
            emojis.Clear();
        }
    }

    /// <summary>
    /// Only OnDestroyCreature is raised here. Death events are not raised.
    /// </summary>
    protected virtual void OnDestroy() {
        if(OnDestroyCreature != null) {
            OnDestroyCreature.Invoke();
        }
    }

    protected virtual void Update() {
        //Noted: All stun will disable creature "Behaviour Desinger", so here will not handle stun logic
        if(!isAlive || IsInit == false) {
            // Buffs only tick while the creature is alive and initialized.
            return;
        }
        // Buffs tick on every peer, but only those whose target is this creature.
        foreach(var buff in buffList.ToArray()) {
            if(buff.target == this) {
                buff.Update(Time.deltaTime);
            }
        }
        // Pure clients stop here. Path following and facing run on the server only.
        if(!NetworkServer.active) {
            return;
        }
        UpdateLogic();
    }

    /// <summary>
    /// Runs on every peer so each peer scales its own run animation.
    /// </summary>
    protected virtual void LateUpdate() {
        UpdateView();
    }

    /// <summary>
    /// A player-controlled creature is moved by the peer with authority over it, usually its owning
    /// client. All others are moved by the server.
    /// </summary>
    void FixedUpdate() {
        if(playerController != null) {
            if(hasAuthority) {
                UpdateMovement();
            }
        } else {
            if(NetworkServer.active) {
                UpdateMovement();
            }
        }
    }

    /// <summary>
    /// Reads the synced moveSpeedPercent. At 50 the run animation on track 0 plays at half speed;
    /// any other animation on that track plays at normal speed.
    /// </summary>
    protected virtual void UpdateView() {
        //count runing animation speed with move speed
        float timeScale = moveSpeedPercent / 100;
        TrackEntry trackEntry = spine.state.GetCurrent(0);
        if(trackEntry != null) {
            if(trackEntry.Animation.Name == moveAnimation) {
                trackEntry.TimeScale = timeScale;
            } else {
                trackEntry.TimeScale = 1;
            }
        }
    }

    /// <summary>
    /// Together these throttle SeekTo to one path request per 0.5 s while a seek is active.
    /// float.MinValue lifts the throttle at once.
    /// </summary>
    bool isSeeking;
    float lastSeekTime;

    /// <summary>
    /// Server-only tick that turns movePath into velocity and sets facing. Stun or death freezes it
    /// completely.
    /// </summary>
    protected virtual void UpdateLogic() {
        if(!isAlive || isStun) {
            return;
        }

        // A dash from Move sets the CanNotMove lock, so path following cannot overwrite the dash
        // velocity.
        if(movePath != null  && isSeeking && !CanNotMove) {
            List<Vector3> path = movePath.vectorPath;

            // A destination the search cannot reach yields no waypoints, so movement stops here.
            if(path.Count == 0) {
                velocity = Vector3.zero;
                movePath = null;
                return;
            }

            // A one-point path has only the destination. Inserting the current position keeps
            // index 1, where currentPathIdx starts, pointing at that destination.
            if(path.Count == 1) {
                path.Insert(0, transform.position);
            }

            // Advances at most one waypoint per tick once the creature is within 0.1 units of it.
            if(Vector3.Distance(transform.position, path[currentPathIdx]) < 0.1f) {
                currentPathIdx++;
            }

            // Past the last waypoint, the creature snaps to the destination, stops, fires the
            // finish callback once, and lifts the seek throttle so the next SeekTo is accepted
            // immediately.
            if(currentPathIdx > path.Count - 1) {
                transform.position = path[path.Count - 1];
                velocity = Vector3.zero;
                if(moveFinished != null) {
                    moveFinished.Invoke();
                    moveFinished = null;
                }
                lastSeekTime = float.MinValue;
                movePath = null;
            } else {
                // Heads straight for the current waypoint at the current MoveSpeed. The run
                // animation call is repeated every tick while moving.
                Vector3 dir = (path[currentPathIdx] - transform.position).normalized;
                                
                velocity = dir * MoveSpeed;
                PlayAnimation(0, moveAnimation, true);
            }
        }

        // A squared speed above 0.01 means a speed above 0.1. Non-humanoids always face their
        // motion. Humanoids do so only when they have no target and are not a PlayerObject, since
        // Aim sets their facing otherwise.
        if(velocity.sqrMagnitude > 0.01) {
            // 主角四方向蹲跑帧序列与英雄朝向同步,不与鼠标坐标同步,Z忽略
            if(!(this is HumanoidObject) || (target == null && !(this is PlayerObject))) {
                faceDirection = velocity;
                FlipX(faceDirection);
            }
        }
    }

    /// <summary>
    /// Integrates velocity in world space. Inside FixedUpdate, Time.deltaTime returns the fixed
    /// step.
    /// </summary>
    protected virtual void UpdateMovement() {
        transform.Translate(velocity * Time.deltaTime, Space.World);
    }

    /// <summary>
    /// Ignored while stunned, so a stunned creature keeps its facing. An x of exactly 0 also leaves
    /// the facing unchanged.
    /// </summary>
    public virtual void FlipX(Vector2 direction) {
        if(isStun) {
            return;
        }
        bool preIsFirpX = isFlipX;
        if(direction.x < 0) {
            isFlipX = true;
            // Facing left is a 180 degree turn about Y rather than a negative scale, so child
            // transforms mirror with the body.
            transform.rotation = Quaternion.Euler(0, 180, 0);
        } else if(direction.x > 0) {
            isFlipX = false;
            transform.rotation = Quaternion.Euler(0, 0, 0);
        }

        // The batch queue is refreshed only when the facing actually changes, to avoid an RPC
        // every frame.
        if(preIsFirpX != isFlipX) {
            UpdateBatchQueue();
        }
    }

    /// <summary>
    /// The server broadcasts directly. A client routes the same value through a Command so that the
    /// server broadcasts it.
    /// </summary>
    public void UpdateBatchQueue() {
        if(NetworkServer.active) {
            RpcUpdateBatchQueue(isFlipX);
        } else {
            CmdUpdateBatchQueue(isFlipX);
        }
    }

    [Command]
    protected void CmdUpdateBatchQueue(bool isFlipX) {
        RpcUpdateBatchQueue(isFlipX);
    }

    [ClientRpc]
    protected void RpcUpdateBatchQueue(bool isFlipX) {
        if(batchQueue != null) {
            batchQueue.UpdateOffset(isFlipX);
        }
    }

    /// <summary>
    /// Also cancels any path in progress and lifts the seek throttle. A pending SeekTo callback is
    /// kept, though, and may still fire after a later path completes.
    /// </summary>
    public virtual void Idle() {
        velocity = Vector3.zero;
        isSeeking = false;
        movePath = null;

        PlayAnimation(0, idleAnimation, true);
        lastSeekTime = float.MinValue;
    }

    /// <summary>Play a Free animation</summary>
    /// The other Behavior will not break it.
    /// This method will be use some by One-time animation.
    public virtual float FreeAction(string aniName, bool isLoop = false) {
        // To stop velocity.
        velocity = Vector3.zero;
        // Returns the clip length so callers can wait for it, or 0 when no track entry came back.
        TrackEntry trackEntry = PlayAnimation(0, aniName, isLoop);
        if(trackEntry == null)
            return 0;
        return trackEntry.Animation.Duration;
    }

    /// <summary>
    /// Forwards to a ClientRpc, so this must be called on the server.
    /// </summary>
    public void SetTrail(bool isEnable) {
        RpcSetTrail(isEnable);
    }

    [ClientRpc]
    void RpcSetTrail(bool isEnable) {
        if(trailParticles != null) {
            trailParticles.SetEmission(isEnable);
            trailParticles.gameObject.SetActive(isEnable);
        }
    }

    /// <summary>
    /// Requests an asynchronous path from the current position. Movement starts in UpdateLogic once
    /// the Seeker delivers it.
    /// </summary>
    public virtual void SeekTo(Vector2 endPos, Action callback, bool isInterrupt = false) {
        // Without an active A* graph the call does nothing, and the callback is never stored.
        if (AstarPath.active == null) {
            return;
        }

        // For example, with the last request at 10.0 s and an active seek, a call at 10.3 s is
        // dropped and a call at 10.6 s proceeds, unless isInterrupt forces it.
        if(lastSeekTime + 0.5f > Time.time && !isInterrupt && isSeeking) {
            return;
        }

        lastSeekTime = Time.time;

        isSeeking = true;

        // Replaced immediately, before the new path arrives, so the previous path's callback is
        // dropped without being invoked.
        moveFinished = callback;

        // In the callback, a result that is not an ABPath is logged and leaves movePath null, so
        // nothing moves.
        seeker.StartPath(transform.position, endPos, delegate (Path _p) {
            ABPath p = _p as ABPath;
            if(p == null) Debug.Log("This function only handles ABPaths");
            movePath = p;
            currentPathIdx = 1;
        });
    }

    /// <summary>
    /// A DOTween move of the rigidbody that returns to Idle on completion. Stun pauses it, and
    /// Init, OnDisable and death kill it.
    /// </summary>
    public void MoveTo(Vector3 position, float duration) {
        body2D.DOMove(position, duration).OnComplete(Idle);
        PlayAnimation(0, moveAnimation, true);
    }

    /// <summary>
    /// Starts a timed dash. Any earlier dash is ended first, firing its callback. The "Move" lock
    /// then keeps path following and input movement from overriding the dash.
    /// </summary>
    public void Move(Vector3 dir, float duration, Action callback = null, bool isRaycast = true) {
        StopMove();

        SetCanNotMove("Move");
        dashEndCallback = callback;
        dashCoroutine = StartCoroutine(MoveCoroutine(dir, duration, isRaycast));
    }

    /// <summary>
    /// Velocity is always zeroed. The callback and the lock release happen only while a dash
    /// coroutine is registered.
    /// </summary>
    public void StopMove() {
        velocity = Vector3.zero;

        // The handle is cleared before the callback runs, so a callback that calls StopMove again
        // does not fire twice.
        if(dashCoroutine != null) {
            StopCoroutine(dashCoroutine);
            dashCoroutine = null;
            if(dashEndCallback != null) {
                dashEndCallback.Invoke();
                dashEndCallback = null;
            }
            SetCanMove("Move");
        }
    }

    /// <summary>
    /// Waits one frame, then applies dir as the velocity each frame. Its magnitude is the speed;
    /// MoveSpeed is not applied.
    /// </summary>
    IEnumerator MoveCoroutine(Vector3 dir, float duration, bool isRaycast) {
        yield return 0;
        float timer = 0;

        while(timer < duration) {
            // The timer only advances while not stunned, so a stun lengthens the dash in real time
            // instead of shortening it.
            if(!isStun) {
                timer += Time.deltaTime;

                if(isRaycast) {
                    var mask = (1 << LayerMask.NameToLayer("Terrain")) | (1 << LayerMask.NameToLayer("Default"));
                    // Probes 0.3 units plus one frame of travel. For a speed of 10 at a 0.02 s
                    // frame that is 0.5 units. Any non-trigger collider on Terrain or Default ends
                    // the dash early.
                    var hits = Physics2D.RaycastAll(transform.position, dir, 0.3f + dir.magnitude * Time.deltaTime, mask);
                    var isBlock = false;
                    foreach(var hit in hits) {
                        if(hit && !hit.collider.isTrigger) {
                            isBlock = true;
                            break;
                        }
                    }
                    if(isBlock) {
                        break;
                    }
                }

                velocity = dir;
            }
            yield return 0;
        }

        // Ends through StopMove, which fires the callback and releases the "Move" lock.
        StopMove();
    }

    /// <summary>Creature will take damage and reduce HP.</summary>
    protected virtual void Hurt(DamageInfo damageInfo) {
        // Applies damage that OnDamage has already passed through the buffs. Buffs get an OnHurt
        // look first, then the shield absorbs before HP. For example, a shield of 3 against 5
        // damage leaves 2 damage and no shield, while a shield of 5 against 3 damage leaves a
        // shield of 2 and no damage.
        foreach(var buff in buffList.ToArray()) {
            buff.OnHurt(damageInfo);
        }

        var hitShield = false;
        if(CurrentShield > 0) {
            // Shield has highest priority.
            if(CurrentShield >= damageInfo.damage) {
                // All shield is consume.
                CurrentShield -= damageInfo.damage;
                damageInfo.damage = 0;
            } else {
                // Part of shield is consume.
                damageInfo.damage -= CurrentShield;
                CurrentShield = 0;
            }
            hitShield = true;
        }

        // Goes through the CurrentHp setter, so buffs may still alter the result before it is
        // stored.
        CurrentHp -= damageInfo.damage;
        var isDead = false;
        // TryDead can be vetoed by a buff in BeforeKilled. In that case isDead stays false and the
        // hurt effects still play.
        if(CurrentHp <= 0) {
            if(TryDead(true)) {
                isDead = true;
            }
        }

        RpcShowHurt(damageInfo, hitShield, isDead);

        // The force vector is scaled by 5, or by 20 when this hit killed the creature, so corpses
        // are thrown harder.
        if(canRepel) {
            // Repel effect.
            float power = 5;
            if(!isAlive) {// Dead but not destroy yet.
                power = 20;
            }
            ClientManager.Instance.AddForce(this, damageInfo.forceVector * power);

        }
        if(OnHurt != null) {
            OnHurt.Invoke(damageInfo);
        }
    }


    /// <summary>
    /// Client-side presentation of one hit. It runs on the host too.
    /// </summary>
    [ClientRpc]
    void RpcShowHurt(DamageInfo damageInfo, bool isHitShield, bool isDead) {
        // Damage numbers appear for non-player creatures only, and only for hits of at least 0.5.
        if(Faction != Faction.Player && damageInfo.damage >= 0.5f) {
            GameManager.GetManager<UIManager>().ShowHurtNumber(this, damageInfo.damage, damageInfo.isCrit, damageInfo.attribute);
        }
        // A killing hit skips the flash, hurt sound and hurt animation. The hurt animation goes on
        // track 2, so it overlays track 0 movement.
        if(!isDead) {
            if(isHitShield) {
                HitShieldFX();
            }
            StartCoroutine(StartFlashing());
            if(sound != null) {
                sound.PlayHurtSound();
            }
            PlayAnimation(2, hurtAnimation, false, true);
        }
        // Caution this.
        // Creature current position plus vector 和slash damage effect仅差0.5.
        var vector = -damageInfo.forceVector.normalized;
        // Blood particles are limited to one every 0.1 s. Without an explicit hit position, the
        // particle is placed 0.5 units from the body center, opposite the force direction.
        if(damageInfo.damage > 0 && !isHideBlood && hurtParticle != null && lastHurtParticleTime + 0.1f < Time.time) {
            lastHurtParticleTime = Time.time;
            var fx = PoolManager.SharedInstance.GetEntity(hurtParticle, 1, false);
            if(damageInfo.position != Vector3.zero) {
                fx.transform.position = damageInfo.position;
            } else {
                var pos = transform.position;
                if(center != null) {
                    pos = center.position;
                }
                fx.transform.position = pos + new Vector3(vector.x, vector.y) * 0.5f;
            }
            // Draws one sorting step above the renderer found on the root object.
            fx.GetComponent<Renderer>().sortingOrder = GetComponent<Renderer>().sortingOrder + 1;
        }

        // The crit marker uses the explicit hit position when it is nonzero, otherwise the
        // creature's origin.
        if(damageInfo.isCrit) {
            var critFx = PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyCritFont);
            if(critFx != null) {
                if(damageInfo.position != Vector3.zero) {
                    critFx.transform.position = damageInfo.position;
                } else {
                    critFx.transform.position = transform.position;
                }
            }
        }
    }

    /// <summary>
    /// Time of the last hurt particle, used for the 0.1 s limit above.
    /// </summary>
    float lastHurtParticleTime;

    /// <summary>
    /// Plays locally on the peer running it. RpcShowHurt calls it on every client.
    /// </summary>
    protected virtual void HitShieldFX() {
        AttachFollowFX(GlobalConstant.KeyFXHitShield);
        SFXManager.SharedInstance.PlayGlobalSound(GlobalConstant.KeySoundHitShield, transform.position);
    }

    /// <summary>Creature blink.</summary>
    protected virtual IEnumerator StartFlashing() {
        // Steps the "_Black" shader color from 0.9 down to 0 in ten 0.1 steps, one every 0.02 s,
        // so the flash fades out over about 0.2 s. Renderer.materials gives this renderer its own
        // material instances, so other creatures are unaffected.
        Color flashColor = new Color(1f, 1f, 1f, 0f);
        for (var i = 0; i < 10; i++) {
            flashColor -= new Color(0.1f, 0.1f, 0.1f, 0f);
            for (var j = 0; j < bodyRenderer.materials.Length; j++) {
                bodyRenderer.materials[j].SetColor("_Black", flashColor);
            }
            yield return new WaitForSeconds(0.02f);
        }
    }

    /// <summary>
    /// The count passed here keeps the blink going until the coroutine is stopped, for example by
    /// StopAllCoroutines in RpcDeadFunction or by deactivating the object.
    /// </summary>
    [ClientRpc]
    public void RpcFastFlashing(Color color) {
        StartCoroutine(FastFlashingCoroutine(color, 999999999));
    }

    /// <summary>
    /// Alternates between flashColor and transparent black every 0.07 s. It ends on the normal
    /// color when the count runs out.
    /// </summary>
    IEnumerator FastFlashingCoroutine(Color flashColor, int count = 999999999) {
        Color normalColor = new Color(0f, 0f, 0f, 0f);
        for (var i = 0; i < count; i++) {
            for (var j = 0; j < bodyRenderer.materials.Length; j++) {
                bodyRenderer.materials[j].SetColor("_Black", flashColor);
            }
            yield return new WaitForSeconds(0.07f);
            for (var j = 0; j < bodyRenderer.materials.Length; j++) {
                bodyRenderer.materials[j].SetColor("_Black", normalColor);
            }
            yield return new WaitForSeconds(0.07f);
        }
        for (var j = 0; j < bodyRenderer.materials.Length; j++) {
            bodyRenderer.materials[j].SetColor("_Black", normalColor);
        }
    }

    public virtual void OnDamage(DamageInfo damageInfo) {
        // Server Only!
        if(IsInit && canNotHurt == false) {
            // Entry point for incoming damage. Buffs rewrite the amount in priority order, each
            // seeing the value left by the previous one. The whole call is ignored before Init or
            // while invulnerable.
            foreach(var buff in buffList.ToArray()) {
                damageInfo.damage = buff.OnDamage(damageInfo);
            }
            
            // Zero or negative damage after the buffs skips Hurt entirely, so there is no HP
            // change, knockback or effects.
            if(damageInfo.damage > 0) {
                Hurt(damageInfo);                
            }

            // Even a fully absorbed hit alerts the behavior tree, unless the hit was fatal.
            if(isAlive) {
                SendAlert();
            }
            
            // Raised for every accepted hit, after the damage has been applied.
            if(OnBeDamage != null)
                OnBeDamage.Invoke(damageInfo);
        }
    }

    /// <summary>
    /// Deferred by one frame through a coroutine, so this needs the object to be active.
    /// </summary>
    public void SendAlert() {
        StartCoroutine(SendAlertCoroutine());
    }

    /// <summary>
    /// Sends "Alert" to the behavior tree, when there is one.
    /// </summary>
    IEnumerator SendAlertCoroutine() {
        yield return 0;
        if(behavior != null) {
            behavior.SendEvent("Alert");
        }
    }

    public void SetWander() {
        StartCoroutine(SetWanderCoroutine());
    }

    /// <summary>
    /// Sets CanWander only when the behavior tree defines that variable.
    /// </summary>
    IEnumerator SetWanderCoroutine() {
        yield return 0;
        if(behavior != null && behavior.GetVariable("CanWander") != null) {
            behavior.SetVariableValue("CanWander", true);
        }
    }

    /// <summary>
    /// Two writes, each running the buff chain and an HP broadcast. For example, 8 + 5 gives 13,
    /// which is then clamped to the maximum of 10.
    /// </summary>
    public virtual void HealHp(float value) {
        CurrentHp += value;
        CurrentHp = CurrentHp > HpMax ? HpMax : CurrentHp;
    }

    /// <summary>
    /// With the base ShieldMax of 0, any healed shield is clamped back to 0.
    /// </summary>
    public virtual void HealShield(float value) {
        CurrentShield += value;
        CurrentShield = CurrentShield > ShieldMax ? ShieldMax : CurrentShield;
    }
    /// <summary>set false would not move.</summary>
    public void SetCanNotMove(string key) {
        canNotMove.SetTrue(key);
        velocity = Vector2.zero;
    }
    /// <summary>set true could move.</summary>
    public void SetCanMove(string key) {
        canNotMove.SetFalse(key);
    }

    /// <summary>
    /// Must be released with the same key through SetCanBeHurt.
    /// </summary>
    public void SetCanNotBeHurt(string key) {
        canNotHurt.SetTrue(key);
    }

    public void SetCanBeHurt(string key) {
        canNotHurt.SetFalse(key);
    }

    /// <summary>
    /// Stops motion, the behavior tree and rigidbody tweens under the given key. With stopSpine,
    /// animation also freezes on all clients.
    /// </summary>
    public virtual void Stun(string key, bool stopSpine = true) {
        isStun.SetTrue(key);
        velocity = Vector3.zero;
        if(behavior != null) {
            behavior.DisableBehavior(true);
        }
        // Pauses rather than kills, so HealStun can resume a MoveTo in progress.
        body2D.DOPause();
        if(stopSpine) {
            isStopSpine.SetTrue(key);
            RpcStun();
        }

    }

    /// <summary>Stop the creature spine animation, in order to display stun's effect.</summary>
    [ClientRpc]
    void RpcStun() {
        spine.timeScale = 0;
    }

    /// <summary>
    /// The AI and tweens resume only when no stun key remains. Pass the same stopSpine value used
    /// in Stun, or its animation freeze key is never released.
    /// </summary>
    public void HealStun(string key, bool stopSpine = true) {
        isStun.SetFalse(key);
        if(!isStun) {
            if(behavior != null) {
                behavior.EnableBehavior();
            }
            body2D.DOPlay();
        }
        if(stopSpine) {
            isStopSpine.SetFalse(key);
            // Animation resumes only when every animation-freeze key has been released.
            if(!isStopSpine) {
                RpcHealStun();
            }
        }
    }

    /// <summary>The animation of spine resume.</summary>
    [ClientRpc]
    void RpcHealStun() {
        spine.timeScale = 1;
    }

    /// <summary>
    /// Returns false if already dead, so a second lethal hit does not repeat death. The creature is
    /// first marked dead with 1 HP. Any buff whose BeforeKilled sets isAlive back to true vetoes
    /// the death, which stops the loop and returns false.
    /// </summary>
    public virtual bool TryDead( bool isKilled = false) {
        if(!isAlive) {
            return false;
        }
        isAlive = false;
        CurrentHp = 1;
        foreach(var buff in buffList.ToArray()) {
            if(isAlive) {
                break;
            }
            buff.BeforeKilled();
        }
        if(isAlive) {
            return false;
        }
        Dead( isKilled);
        return true;
    }

    /// If unit was dead, Play the creature death animation. In any case, The unit would be deleted 
    public virtual void Dead( bool isKilled = false) {
        // Runs the rest of the death sequence on the server. It zeroes HP, velocity,
        // invulnerability and stun, and silences the behavior tree.
        CurrentHp = 0;
        velocity = Vector3.zero;

        canNotHurt.Clear();
        isStun.Clear();

        if(behavior != null) {
            behavior.enabled = false;
            behavior.DisableBehavior();
            behavior.StopAllCoroutines();
        }
        // On the host, RpcDead returns early, so the direct call covers the server and pure
        // clients run the same cleanup through the RPC. Its StopAllCoroutines ends dashes and
        // flashes before ShowDeadFX starts, so the death coroutine itself survives.
        RpcDead();
        RpcDeadFunction();

        if(OnDead != null) {
            OnDead.Invoke();
        }

        // Raised before the death animation, carrying the killed flag and DropCoin.
        EventDispatcher.Instance.Raise(new CreatureDeadBeforeEvent(this, isKilled, DropCoin));

        // ShowDeadFX, and therefore AfterDead, only runs while the object is active.
        if(gameObject.activeInHierarchy) {
            StartCoroutine(ShowDeadFX(isKilled));
        }
    }
    /// <summary>
    /// A ClientRpc that runs the cleanup on pure clients only, because the host already ran it
    /// directly.
    /// </summary>
    [ClientRpc]
    void RpcDead() {
        if(NetworkServer.active) {
            return;
        }
        RpcDeadFunction();
    }
    /// <summary>
    /// Stopping all coroutines here also ends any dash without calling StopMove, so the "Move" lock
    /// stays set until Init clears it.
    /// </summary>
    void RpcDeadFunction() {
        body2D.DOKill();
        if(sound != null) {
            sound.PlayDeadSound();
        }

        StopAllCoroutines();

        bodyRenderer.enabled = true;
    }

    /// <summary>Self-destruction means the creature will not drop materials, bring effect...</summary>
    public void Suicide() {
        // Removes the creature at once, with a smoke effect and no death animation. OnDead is not
        // raised. Buffs still get AfterKilled, and both death events go out with isKilled false.
        isAlive = false;
        // Play destroy effect and destroy myself.
        ClientManager.Instance.RpcSpawnWithTransform(GlobalConstant.KeyFXSmokeS, transform.position, Quaternion.identity);

        // Deactivating triggers OnDisable, which returns the tracked effects to the pool before
        // the object is unspawned.
        gameObject.SetActive(false);
        NetworkServer.UnSpawn(gameObject);

        foreach(var buff in buffList.ToArray()) {
            buff.AfterKilled();
        }
        if(OnSuicide != null) {
            OnSuicide.Invoke();
        }

        EventDispatcher.Instance.Raise(new CreatureDeadBeforeEvent(this, false, DropCoin));
        EventDispatcher.Instance.Raise(new CreatureDeadEvent(this, false));
    }

    protected virtual IEnumerator ShowDeadFX(bool isKilled) {
        // Play dead animation.
        if(spine.state.Data.SkeletonData.FindAnimation("dead") != null) {
            // Waits out the "dead" clip only when the skeleton has one, then adds a fixed 0.1 s.
            ClientManager.Instance.ClearTracks(spine);
            spine.state.SetAnimation(0, "dead", false);
            TrackEntry trackEntry = spine.state.GetCurrent(0);
            yield return new WaitForSeconds(trackEntry.Animation.Duration);
        }
        
        yield return new WaitForSeconds(0.1f);

        // Only monsters leave the world: clients get the ghost effect, and the body shrinks to 0.1
        // over 0.2 s before it is deactivated and unspawned. Other factions stay in the scene.
        if(Faction == Faction.Monster) {
            RpcShowDeadFX();

            transform.DOScale(0.1f, 0.2f).OnComplete(delegate () {
                gameObject.SetActive(false);
                NetworkServer.UnSpawn(gameObject);
            });
        }
        // Runs immediately after the shrink tween starts, not when it finishes.
        AfterDead(isKilled);
    }
    /// <summary>
    /// Spawns the ghost effect, and deadParticle when one is set, at the body center on every
    /// client.
    /// </summary>
    [ClientRpc]
    void RpcShowDeadFX() {
        GameObject effect = PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyGhostEnemy);
        var position = Center.position;
        effect.transform.position = position;

        if(deadParticle != null) {
            GameObject deadFX = PoolManager.SharedInstance.GetEntity(deadParticle, 1, false);
            deadFX.transform.position = position;
        }
    }

    /// <summary>
    /// Final death stage: buffs get AfterKilled, OnAfterKilled is raised on the server and on pure
    /// clients, and CreatureDeadEvent is raised.
    /// </summary>
    protected virtual void AfterDead(bool isKilled) {
        foreach(var buff in buffList.ToArray()) {
            buff.AfterKilled();
        }
        if(OnAfterKilled != null) {
            OnAfterKilled.Invoke();
        }

        RpcOnAfterKilled();

        EventDispatcher.Instance.Raise(new CreatureDeadEvent(this, isKilled));
    }
    /// <summary>
    /// The host already raised OnAfterKilled in AfterDead, so it returns here to avoid raising it
    /// twice.
    /// </summary>
    [ClientRpc]
    void RpcOnAfterKilled() {
        if(NetworkServer.active) {
            return;
        }
        if(OnAfterKilled != null) {
            OnAfterKilled.Invoke();
        }
    }

    /// <summary>Determines whether any buffer is applied to it.</summary>
    /// <returns><c>true</c> if any buffer is applied to it; otherwise, <c>false</c>.</returns>
    public bool IsBuffExsit<T>() {
        // The is-test also matches subclasses and implemented interfaces of T.
        foreach(var item in buffList.ToArray()) {
            if(item is T) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Because the list is sorted, this returns the highest-priority buff of type T, or null when
    /// there is none.
    /// </summary>
    public T GetBuff<T>()where T : Buff {
        foreach(var buff in buffList.ToArray()) {
            if(buff is T) {
                return buff as T;
            }
        }
        return null;
    }

    public void AddBuff(Buff buff) {
        // Dead creature needn't any buff.
        if(!isAlive || buff==null) {
            // Dead creatures and null buffs are ignored, which also covers a spawn buff that could
            // not be resolved.
            return;
        }
        // Two buffs are treated as the same kind when their ToString() results are equal. Such a
        // buff merges into the existing one when it is unique or has the same ID. The new object
        // is then never cast or added.
        foreach(var buff1 in buffList.ToArray()) {
            if(buff.ToString() == buff1.ToString()) {
                if(buff.isUnique || buff1.ID == buff.ID) {
                    buff1.Merge(buff);
                    return;
                }
            }
        }
        // OnCast may refuse the buff, and then it is not stored.
        if(buff.OnCast(this)) {
            buffList.Add(buff);
            // Re-sorts by descending Priority after each add. List.Sort is not stable, so buffs of
            // equal priority may change order.
            buffList.Sort(delegate (Buff x, Buff y) {
                return y.Priority.CompareTo(x.Priority);
            });
        }
    }

    /// <summary>
    /// OnRemove runs only when the buff was actually in the list, so removing it twice calls
    /// OnRemove once.
    /// </summary>
    public void RemoveBuff(Buff buff) {
        if(buffList.Remove(buff)) {
            buff.OnRemove();
        }
    }

    /// <summary>
    /// Needs an exact type match, so subclasses are not removed. RemoveBuff&lt;T&gt; below uses an
    /// is-test and does remove them.
    /// </summary>
    public void RemoveBuff(System.Type type) {
        foreach(var buff1 in buffList.ToArray()) {
            if(buff1.GetType() == type) {
                RemoveBuff(buff1);
            }
        }
    }

    public void RemoveBuff<T>() {
        foreach(var buff1 in buffList.ToArray()) {
            if(buff1 is T) {
                RemoveBuff(buff1);
            }
        }
    }

    /// <summary>
    /// Keeps removing the front entry until the list is empty, so buffs added by an OnRemove during
    /// the clear are removed too.
    /// </summary>
    public void ClearBuff() {
        while(buffList.Count != 0) {
            var buff = buffList[0];
            if(buffList.Contains(buff)) {
                RemoveBuff(buff);
            }
        }
    }

    public bool ContainBuff<T>() {
        foreach(var buff in buffList.ToArray()) {
            if(buff is T) {
                return true;
            }
        }
        return false;
    }


    /// <summary>param see every key's definition, in GlobalConstant.</summary>
    public void AddFX(string key) {
        // Attaches locally, then pushes the full effect name list to clients when on the server.
        AddFXFunction(key);
        UpdateFXs();
    }

    /// <summary>return So that can process the object by other users.</summary>
    protected virtual GameObject AddFXFunction(string key) {
        // Takes a pooled effect by key and resets its scale and rotation. It is made to follow the
        // body center and told its owner through any IFXTarget components.
        GameObject obj = PoolManager.SharedInstance.TakeOutEntity(key);
        obj.transform.localScale = Vector3.one;
        obj.transform.rotation = Quaternion.identity;

        FollowTarget followTarget = obj.GetComponent<FollowTarget>();
        if (followTarget == null) followTarget = obj.AddComponent<FollowTarget>();
        followTarget.SetTarget(Center);

        foreach(var fxTarget in obj.GetComponents<IFXTarget>()) {
            fxTarget.SetTarget(this);
        }

        fxs.Add(obj);

        // Emoji effects are kept sorted by descending priority and restacked after each insertion.
        var emoji = obj.GetComponent<FXEmoji>();
        if(emoji != null) {
            emojis.Add(emoji);
            emojis.Sort(delegate (FXEmoji x, FXEmoji y) {
                return y.priority.CompareTo(x.priority);
            });

            UpdateEmojis();
        }
        return obj;
    }

    public void RemoveFX(string key) {
        RemoveFXFunction(key);
        UpdateFXs();
    }

    /// <summary>
    /// Removes only the first effect whose name matches, so a key added twice needs two removals.
    /// </summary>
    protected void RemoveFXFunction(string key) {
        for(var i = 0; i < fxs.Count; i++) {
            if(fxs[i].name == key) {
                var emoji = fxs[i].GetComponent<FXEmoji>();
                if(emoji != null) {
                    emojis.Remove(emoji);
                    UpdateEmojis();
                }
                // Emoji slots are recomputed before the effect is pooled and dropped from the
                // list.
                PoolManager.SharedInstance.PutBackEntity(fxs[i]);
                fxs.RemoveAt(i);
                return;
            }
        }
    }

    /// <summary>
    /// Iterates a snapshot because RemoveFX edits fxs. Each removal also sends a full list update,
    /// so clearing n effects sends n RPCs from the server.
    /// </summary>
    public void ClearFX() {
        foreach(var fx in fxs.ToArray()) {
            RemoveFX(fx.name);
        }
    }

    /// <summary>
    /// Only the server broadcasts. Effects added or removed on a client stay local until the next
    /// server update.
    /// </summary>
    void UpdateFXs() {
        string[] keys = new string[fxs.Count];
        for(var i = 0; i < fxs.Count; i++) {
            keys[i] = fxs[i].name;
        }
        if(isServer) {
            RpcUpdateFXs(keys);
        }
    }

    /// <summary>
    /// Pure clients discard all their effects and rebuild them from the server's name list, in the
    /// server's order. The host skips this because its list is the source.
    /// </summary>
    [ClientRpc]
    void RpcUpdateFXs(string[] keys) {
        if(NetworkServer.active) {
            return;
        }
        foreach(var fx in fxs) {
            PoolManager.SharedInstance.PutBackEntity(fx);
        }
        emojis.Clear();
        fxs.Clear();
        foreach(var key in keys) {
            AddFXFunction(key);
        }
    }

    /// <summary>
    /// Each emoji learns its rank and the total count, for example rank 0 of 3 for the highest
    /// priority.
    /// </summary>
    void UpdateEmojis() {
        for(var i = 0; i < emojis.Count; i++) {
            emojis[i].SetPos(i, emojis.Count);
        }
    }

    /// <summary>
    /// Lets the server play a follow effect on every client.
    /// </summary>
    [ClientRpc]
    public void RpcAttachFollowFX(string fxKey) {
        AttachFollowFX(fxKey);
    }

    public void AttachFollowFX(string fxKey) {
        // Local Method.
        GameObject barObj = PoolManager.SharedInstance.GetEntity(fxKey);
        // These followers are not tracked in fxs, so RemoveFX, ClearFX and OnDisable never return
        // them to the pool.
        FollowTarget followTarget = barObj.GetComponent<FollowTarget>();
        if (followTarget == null) followTarget = barObj.AddComponent<FollowTarget>();
        followTarget.SetTarget(Center, barOffset);
    }

    /// <summary>
    /// Same attachment for an existing UI object, using the barOffset above the center.
    /// </summary>
    public void AttachFollowUI(GameObject ui) {
        FollowTarget followTarget = ui.GetComponent<FollowTarget>();
        if (followTarget == null) followTarget = ui.AddComponent<FollowTarget>();
        followTarget.SetTarget(Center, barOffset);
    }

    /// <summary>Change the move speed Temporarily by percent.</summary>
    /// <returns>The real change percentage.</returns>
    public virtual float ChangeMoveSpeed(float percent) {
        // Lowers are clamped so the percent never drops below 30 for a PlayerObject or below 0 for
        // others. Raises are unbounded. For example, a player at 50 asking for -40 gets -20 and
        // ends at 30. Passing the negation of the returned value restores the previous percent.
        var realChange = percent;
        if(percent < 0) {
            var limit = (this is PlayerObject ? 30 : 0);
            if(moveSpeedPercent + percent < limit) {
                realChange = limit - moveSpeedPercent;
            }
        }
        moveSpeedPercent = moveSpeedPercent + realChange;
        return realChange;
    }

    public virtual bool CanAttack() {
        //Can Change the way to override it
        return true;
    }

    public void TransmitInvoke() {
        if(OnTransmit != null) {
            OnTransmit.Invoke();
        }
    }

    /// <summary>
    /// Shifts the maximum through the HpMax setter. A gain also raises current HP by the same
    /// amount; a loss clamps HP and shield. For example, 8/10 with -5 becomes 5/5.
    /// </summary>
    public void MaxHPChange(float value) {
        HpMax += value;
        if(value > 0) {
            CurrentHp += value;
        } else {
            if(CurrentHp > HpMax) {
                CurrentHp = HpMax;
            }
            if(CurrentShield > ShieldMax) {
                CurrentShield = ShieldMax;
            }
        }
    }

    public void Move(Vector2 direction) {
        // Input-driven movement is ignored while dead, stunned, not yet initialized or locked.
        if( !isAlive || isStun || IsInit==false || CanNotMove) {
            // Dead or stun conut move
            return;
        }
        velocity = direction * MoveSpeed;
        // For example, direction (0.01, 0) at a speed of 4 gives 0.04, which counts as standing
        // still and switches to the idle animation.
        if(Vector3.Magnitude(velocity) < 0.1f) {
            velocity = Vector3.zero;
            PlayAnimation(0, idleAnimation, true);
        } else {
            PlayAnimation(0, moveAnimation, true);
        }
    }

    public virtual void Aim(Vector2 targetVector, bool isDir = true) {
        // Only creatures with a target, or players, react to aiming.
        if(target != null || this is PlayerObject) {
            if(isDir) {
                faceDirection = targetVector;
                FlipX(targetVector);
            } else {
                // With isDir false, targetVector is a world point. The facing vector is measured
                // from the body center, while the flip uses the origin.
                faceDirection = (targetVector - (Vector2)Center.position).normalized;

                Vector2 vector = targetVector - (Vector2)transform.position;
                FlipX(vector);
            }
        }
    }

    /// <summary>
    /// Empty hooks for subclasses. Command* methods reach them on the server, or Cmd* methods do
    /// when called from a client.
    /// </summary>
    public virtual void AttackStart() {
    }

    public virtual void Attack() {
    }
    public virtual void AttackEnd() {
    }

    public virtual void InteractionStart() {
    }
    public virtual void InteractionEnd() {
    }
    public virtual void Switch() { }
    public virtual void Prepair() { }
    public virtual void MainSkillStart() {
    }
    public virtual void MainSkillEnd() {
    }

    public virtual void MinorSkill() {
    }

    /// <summary>
    /// The raw input is stored on the calling side. On the server it becomes velocity unless the
    /// player controller is disabled. Clients forward it through CmdMove.
    /// </summary>
    public void CommandMove(Vector2 targetVector) {
        ControlVelocity = targetVector;
        if(NetworkServer.active) {
            if(playerController != null) {
                if(playerController.isDisableValue) {
                    return;
                }
            }
            Move(targetVector);
        } else {
            CmdMove(targetVector);
        }
    }

    /// <summary>
    /// Server side of CommandMove, with the same disabled-controller check.
    /// </summary>
    [Command]
    protected void CmdMove(Vector2 targetVector) {
        ControlVelocity = targetVector;
        if(playerController != null) {
            if(playerController.isDisableValue) {
                return;
            }
        }
        Move(targetVector);
    }

    /// <summary>
    /// Only velocity is zeroed; ControlVelocity keeps the last input.
    /// </summary>
    public void CommandStopControlMove() {
        if(NetworkServer.active) {
            velocity = Vector2.zero;
        } else {
            CmdStopControlMove();
        }
    }

    [Command]
    protected void CmdStopControlMove() {
        velocity = Vector2.zero;
    }

    public void CommandAim(Vector2 targetVector, bool isDir) {
        if(NetworkServer.active) {
            Aim(targetVector, isDir);
        } else {
            // A client aims locally for immediate feedback and also asks the server to aim, since
            // the server owns the authoritative facing.
            Aim(targetVector, isDir);
            CmdAim(targetVector, isDir);
        }
    }

    [Command]
    protected void CmdAim(Vector2 targetVector, bool isDir) {
        Aim(targetVector, isDir);
    }

    /// <summary>
    /// The remaining Command* methods share one pattern. On the server the action runs directly,
    /// without the isDisableValue check the Cmd* path applies. On a client it is sent as a Command.
    /// </summary>
    public void CommandAttackStart() {
        if(NetworkServer.active) {
            AttackStart();
        } else {
            CmdAttackStart();
        }
    }

    /// <summary>
    /// Each Cmd* method runs on the server and drops the request while the player controller
    /// reports isDisableValue.
    /// </summary>
    [Command]
    protected void CmdAttackStart() {
        if(playerController != null) {
            if(playerController.isDisableValue) {
                return;
            }
        }
        AttackStart();
    }

    public void CommandAttack() {
        if(NetworkServer.active) {
            Attack();
        } else {
            CmdAttack();
        }
    }

    [Command]
    protected void CmdAttack() {
        if(playerController != null) {
            if(playerController.isDisableValue) {
                return;
            }
        }
        Attack();
    }

    public void CommandAttackEnd() {
        if(NetworkServer.active) {
            AttackEnd();
        } else {
            CmdAttackEnd();
        }
    }

    [Command]
    protected void CmdAttackEnd() {
        if(playerController != null) {
            if(playerController.isDisableValue) {
                return;
            }
        }
        AttackEnd();
    }

    public void CommandInteractionStart() {
        if(NetworkServer.active) {
            InteractionStart();
        } else {
            CmdInteractionStart();
        }
    }

    [Command]
    protected void CmdInteractionStart() {
        if(playerController != null) {
            if(playerController.isDisableValue) {
                return;
            }
        }
        InteractionStart();
    }

    public void CommandInteractionEnd() {
        if(NetworkServer.active) {
            InteractionEnd();
        } else {
            CmdInteractionEnd();
        }
    }

    [Command]
    protected void CmdInteractionEnd() {
        if(playerController != null) {
            if(playerController.isDisableValue) {
                return;
            }
        }
        InteractionEnd();
    }

    public void CommandSwitch() {
        if(NetworkServer.active) {
            Switch();
        } else {
            CmdSwitch();
        }
    }

    [Command]
    protected void CmdSwitch() {
        if(playerController != null) {
            if(playerController.isDisableValue) {
                return;
            }
        }
        Switch();
    }

    public void CommandPrepair() {
        if(NetworkServer.active) {
            Prepair();
        } else {
            CmdPrepair();
        }
    }

    [Command]
    protected void CmdPrepair() {
        if(playerController != null) {
            if(playerController.isDisableValue) {
                return;
            }
        }
        Prepair();
    }

    public void CommandMainSkillStart() {
        if(NetworkServer.active) {
            MainSkillStart();
        } else {
            CmdMainSkillStart();
        }
    }

    [Command]
    protected void CmdMainSkillStart() {
        if(playerController != null) {
            if(playerController.isDisableValue) {
                return;
            }
        }
        MainSkillStart();
    }

    public void CommandMainSkillEnd() {
        if(NetworkServer.active) {
            MainSkillEnd();
        } else {
            CmdMainSkillEnd();
        }
    }

    [Command]
    protected void CmdMainSkillEnd() {
        if(playerController != null) {
            if(playerController.isDisableValue) {
                return;
            }
        }
        MainSkillEnd();
    }

    public void CommandMinorSkill() {
        if(NetworkServer.active) {
            MinorSkill();
        } else {
            CmdMinorSkill();
        }
    }

    [Command]
    protected void CmdMinorSkill() {
        if(playerController != null) {
            if(playerController.isDisableValue) {
                return;
            }
        }
        MinorSkill();
    }

    /// <summary>
    /// The client-side replay of a server track start, used by SyncAnimation.
    /// </summary>
    [ClientRpc]
    protected void RpcPlayAnimation(int trackId, string aniName, bool isLoop) {
        SpineAnimationHelper.SyncAnimation(spine, trackId, aniName, isLoop);
    }

    /// <summary>Play animation by spine and trackEntry.Duration = Spine.Animation.Duration / Spine.Timebase.</summary>
    public TrackEntry PlayAnimation(int trackId, string aniName, bool loop = false, bool reset = false, bool isInterrupt = false) {
        // May return null, as FreeAction's check shows, so callers must check the result.
        return SpineAnimationHelper.PlayAnimation(spine, trackId, aniName, loop, reset, isInterrupt);
    }

    /// <summary>
    /// Queues an animation after the current one on the given track, with an optional delay.
    /// </summary>
    public void AddAnimation(int trackID, string aniName, bool isLoop, float delay = 0) {
        SpineAnimationHelper.AddAnimation(spine, trackID, aniName, isLoop, delay);
    }

    /// <summary>
    /// The HP and shield setters call these RPCs on every write, which is why OnHPChanged and
    /// OnShieldChanged fire on clients and the host rather than inside the setters.
    /// </summary>
    [ClientRpc]
    public void RpcHpInvoke(float hp, float maxHp) {
        if(OnHPChanged != null) {
            OnHPChanged.Invoke(hp, maxHp);
        }
    }

    [ClientRpc]
    public void RpcShieldInvoke(float shield, float maxShield) {
        if(OnShieldChanged != null) {
            OnShieldChanged.Invoke(shield, maxShield);
        }
    }
}
