/*
 * Turns one player's Rewired input into commands on the IPlayerControl component on the same
 * object, and raises OnUpdateGunAimPos so listeners can draw the gun aim. Awake finds that
 * component and, on the server, subscribes to pause and cutscene events that set keyed disable
 * flags. Update then reads buttons, movement and aim each frame unless a UI is open, the flags are
 * set, or the creature is dead or stunned. Aiming depends on the last active controller: the mouse
 * aims at the cursor, while sticks use assisted modes that share GetNearEnemy's cached target.
 * Block mode, switched on and off by server RPCs, replaces normal actions with one any-button
 * command sent back to the server.
 */
using NorbeVex;
using System;
using System.Collections;
using static GunAim;
using BehaviorDesigner.Runtime;
using Rewired;
using UnityEngine;
using Mirror;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public class PlayerController : NetworkBehaviour
{
    /// <summary>
    /// Null until Setup or another caller assigns it; Update treats null as no input and stops the
    /// creature.
    /// </summary>
    public Player input;
    private IPlayerControl controlTarget;

    /// <summary>
    /// Networked copy of isDisable. Update checks this value rather than the MultiBool, so clients
    /// also stop on the server's pause and cutscene state.
    /// </summary>
    [SyncVar] public bool isDisableValue = false;
    protected MultiBool isDisable = new MultiBool();

    public bool IsActive => !isDisable && isActiveAndEnabled;

    /// <summary>
    /// Networked copy of canNotAim; while true, Update skips every aim branch but still moves and
    /// acts.
    /// </summary>
    [SyncVar] public bool canNotAimValue = false;
    protected MultiBool canNotAim = new MultiBool();

    public event Action OnBlockAction;
    bool isTargetHasInteraction = false;

    float lastAttackTime;

    bool isBlock = false;

    /// <summary>
    /// These are squared thresholds compared against sqrMagnitude, so a stick tilt under 0.1 counts
    /// as zero.
    /// </summary>
    private readonly float AXIS_DEAD_VALUE = 0.1f * 0.1f; // 移动死区
    private readonly float AXIS_DEAD_ATTACK_VALUE = 0.1f * 0.1f; // 攻击死区
    /// <summary>
    /// Seconds after the last fire-stick input before the move stick may turn the aim left or
    /// right.
    /// </summary>
    private readonly float ATTACK_MOVEDIR_COOLDOWN = 0.1f; // 多久没攻击就自动以移动方向索敌
    private float AxisDeadAttackValue => AXIS_DEAD_ATTACK_VALUE;

    public event Action<Vector3?, GunAim.GunAimMode> OnUpdateGunAimPos;

    /// <summary>
    /// 给 AI 类用的
    /// </summary>
    public void Setup(Player input) => this.input = input;

    // 震动手柄
    public void JoystickVibrate()
    {
        if (input == null) return;
        // Vibrates only when the player setting allows it and the last used controller is a
        // joystick; mouse and keyboard get nothing.
        if (NorbeVexPlayerPrefs.GetBool(GlobalConstant.IS_JOYSTICK_VIBRATE, GlobalConstant.Setting_IsJoystickVibrate_Default))
        {
            var controller = input.controllers.GetLastActiveController();
            if (controller != null && controller is Rewired.Joystick joystick)
                joystick.SetVibration(0, 0.4f, 0.4f);
        }
    }

    void Awake()
    {
        controlTarget = GetComponent<IPlayerControl>();

        // The pause and cutscene listeners exist only on the server; OnDestroy removes them
        // whether or not the server is still running, since the host may stop first.
        if (!NetworkServer.active)
            return;

        EventDispatcher.Instance.AddListener<GamePauseEvent>(OnGamePause);
        EventDispatcher.Instance.AddListener<GameResumeEvent>(OnGameResume);
        EventDispatcher.Instance.AddListener<CutscenePlayEvent>(OnCutscenePlay);
        EventDispatcher.Instance.AddListener<CutsceneEndEvent>(OnCutsceneEnd);


        // Interaction updates exist only on PlayerObject, so other targets get no subscription.
        if (controlTarget is PlayerObject)
        {
            ((PlayerObject)controlTarget).OnUpdateInteraction += OnUpdateInteraction;
        }

    }

    void Start()
    {
        // Drops any handler attached before Start, so only later subscribers receive block
        // actions.
        OnBlockAction = null;

        BehaviorTree pomeBT = GetComponent<BehaviorTree>();
        // Player input drives this creature, so a behavior tree on the same object is switched
        // off.
        if (pomeBT != null)
            pomeBT.enabled = false;
    }

    void OnDestroy()
    {
        EventDispatcher.Instance.RemoveListener<GamePauseEvent>(OnGamePause);
        EventDispatcher.Instance.RemoveListener<GameResumeEvent>(OnGameResume);
        EventDispatcher.Instance.RemoveListener<CutscenePlayEvent>(OnCutscenePlay);
        EventDispatcher.Instance.RemoveListener<CutsceneEndEvent>(OnCutsceneEnd);

        if (controlTarget is PlayerObject)
        {
            ((PlayerObject)controlTarget).OnUpdateInteraction -= OnUpdateInteraction;
        }
    }

    bool hadReset = false;
    void Update()
    {
        // 如果界面存在或没有输入就重置移动
        var ui = GameManager.GetManager<UIManager>().TopUI;
        if (input == null || ui != null)
        {
            // Sends one zero move when input stops instead of one every frame; hadReset is cleared
            // below so the next stop sends again.
            if (!hadReset)
            {
                hadReset = true;
                controlTarget.CommandMove(Vector3.zero);
            }

            return;
        }

        hadReset = false;

        // 根据鼠标位置，给枪指向
        var controller = input.controllers.GetLastActiveController();
        if (controller != null)
        {
            if (controller.type == ControllerType.Keyboard || controller.type == ControllerType.Mouse)
            {
                var cam = Camera.main;
                if (cam != null)
                {
                    var pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    // The cursor aim event fires even while disabled, dead or stunned, because
                    // those checks come after it.
                    OnUpdateGunAimPos?.Invoke(pos, GunAimMode.Pos);
                }
            }
        }


        if (isDisableValue) return;

        if (controlTarget == null)
        {
            Debug.Log("Can't control creature.");
            return;
        }

        var creature = controlTarget as CreatureObject;

        // Nothing below runs while dead or stunned, so movement is not reset here.
        if (!creature.isAlive || creature.isStun)
        {
            return;
        }

        if (isBlock)
        {
            BlockAction();
        }
        else
        {
            // 玩家技能接收
            PlayerAction();
        }

        var direction = input.GetAxis2D("Horizontal", "Vertical");
        // Any tilt past the dead zone becomes full speed: a stick at (0.3, 0) moves as (1, 0).
        if (direction.sqrMagnitude > AXIS_DEAD_VALUE)
            direction = direction.normalized;
        else
            direction = Vector2.zero;
        controlTarget.CommandMove(direction);

        if (controller != null && !canNotAimValue)
        {
            if (controller.type == ControllerType.Keyboard || controller.type == ControllerType.Mouse)
            {
                AimMouse();
            }
            else if (Application.platform == RuntimePlatform.Android
               || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                AimJoystickAuto();
            }
            else if (GameManager.GetManager<PlatformManager>().IsJoyLeftOrRight(controller))
            {
                int styleType = NorbeVexPlayerPrefs.GetInt(GlobalConstant.ASSIST_AIM_STYLE,
                    GlobalConstant.Setting_AssistAimStyle_Default);
                // Styles 0 and 1 both use the mobile mode at 45 degrees here; any value other than
                // 0, 1 or 2 leaves the aim unchanged.
                switch (styleType)
                {
                    case 0:
                    case 1:
                        AimJoystickMobile(45);
                        break;
                    case 2:
                        AimJoystickAuto();
                        break;
                }
            }
            else
            {
                int styleType = NorbeVexPlayerPrefs.GetInt(GlobalConstant.ASSIST_AIM_STYLE,
                    GlobalConstant.Setting_AssistAimStyle_Default);
                switch (styleType)
                {
                    case 0:
                        AimJoystick(15);
                        break;
                    case 1:
                        AimJoystick(45);
                        break;
                    case 2:
                        AimJoystickAuto();
                        break;
                }
            }
        }
    }

    [ClientRpc]
    public void RpcBlock()
    {
        // Sent by the server; while true, Update calls BlockAction instead of PlayerAction.
        isBlock = true;
    }

    [ClientRpc]
    public void RpcUnBlock()
    {
        isBlock = false;
    }

    void BlockAction()
    {
        // Any button press during block is forwarded to the server, where OnBlockAction handlers
        // run.
        if (input.GetAnyButtonDown())
        {
            CmdBlockAction();
        }
    }

    [Command]
    void CmdBlockAction()
    {
        OnBlockAction?.Invoke();
    }

    void PlayerAction()
    {
        if (input.GetButtonUp("Prepair"))
            controlTarget.CommandPrepair();
        else if (input.GetButtonUp("Switch"))
            controlTarget.CommandSwitch();


        if (input.GetButtonDown("MainSkill"))
            controlTarget.CommandMainSkillStart();
        else if (input.GetButtonUp("MainSkill"))
            controlTarget.CommandMainSkillEnd();

        if (input.GetButtonDown("Interaction"))
            controlTarget.CommandInteractionStart();
        else if (input.GetButtonUp("Interaction"))
            controlTarget.CommandInteractionEnd();

        // On the press frame only AttackStartCoroutine runs; the held branch sends CommandAttack
        // only while waitAttack is false.
        if (input.GetButtonDown("Attack"))
        {
            StartCoroutine(AttackStartCoroutine());

        }
        else if (input.GetButtonUp("Attack"))
        {
            controlTarget.CommandAttackEnd();
        }
        else if (input.GetButton("Attack"))
        {
            if (!waitAttack)
            {
                controlTarget.CommandAttack();
            }

        }

        AxisFire();

        if (input.GetButtonDown("MinorSkill"))
            controlTarget.CommandMinorSkill();
    }

    void OnUpdateInteraction(IInteraction interaction, bool isAttackOrInteractioning)
    {
        if (isAttackOrInteractioning) return;
        // The cast makes a destroyed Unity object compare as null.
        isTargetHasInteraction = (MonoBehaviour)interaction != null;
    }

    void AxisFire()
    {

    }

    void OnGamePause(GamePauseEvent e)
    {
        Disable("GamePause");
    }

    void OnGameResume(GameResumeEvent e)
    {
        Enable("GamePause");
    }

    void OnCutscenePlay(CutscenePlayEvent e)
    {
        Disable("Cutscene");
        ((CreatureObject)controlTarget).CommandStopControlMove();
    }

    void OnCutsceneEnd(CutsceneEndEvent e)
    {
        Enable("Cutscene");
    }

    /// <summary>
    /// Each reason uses its own key, so pause and cutscene call SetTrue and SetFalse separately;
    /// the result is copied into the SyncVar.
    /// </summary>
    public void Disable(string key)
    {
        isDisable.SetTrue(key);
        isDisableValue = isDisable;
    }

    public void Enable(string key)
    {
        isDisable.SetFalse(key);
        isDisableValue = isDisable;
    }


    public void SetCanNotAim(string key)
    {
        canNotAim.SetTrue(key);
        canNotAimValue = canNotAim;
    }

    public void SetCanAim(string key)
    {
        canNotAim.SetFalse(key);
        canNotAimValue = canNotAim;
    }

    IAimable aimTarget;
    float lastAimTime;
    /// <summary>
    /// Returns a nearby IAimable within maxAngle of dir, or of the creature's facing if dir is
    /// null, searching colliders within dis. Results are cached for 0.2 seconds to avoid a physics
    /// query every frame.
    /// </summary>
    IAimable GetNearEnemy(Vector3? dir = null, float maxAngle = 60, float dis = 20)
    {
        if (lastAimTime + 0.2f > Time.time)
        {
            // A cached target destroyed during the cache window is dropped rather than returned.
            if ((aimTarget as MonoBehaviour) == null)
                aimTarget = null;

            return aimTarget;
        }
        else
        {
            aimTarget = null;
        }

        lastAimTime = Time.time;
        var enemyMask = 1 << LayerMask.NameToLayer("Enemy")
            | 1 << LayerMask.NameToLayer("Neutral")
            | 1 << LayerMask.NameToLayer("InteractiveObject")
            | 1 << LayerMask.NameToLayer("Damage");
        var collisionMask = 1 << LayerMask.NameToLayer("Default")
            | 1 << LayerMask.NameToLayer("Terrain");

        // The filters below get squared distance, so distance < 100 means within 10 units.
        var hits = Physics2D.OverlapCircleAll(transform.position, dis, enemyMask);
        // 优先查找无阻挡的目标
        aimTarget = GetAimTarget(hits, dir, maxAngle, (aim, distance) =>
        {
            return !Physics2D.Linecast(transform.position, aim.AimPos, collisionMask) && distance < 100 && aim.AimPriority >= 0;
        });

        // 不要阻挡关系
        if (aimTarget == null)
        {
            aimTarget = GetAimTarget(hits, dir, maxAngle, (aim, distance) =>
            {
                return distance < 100 && aim.AimPriority >= 0;
            });
        }

        if (aimTarget == null)
        {
            aimTarget = GetAimTarget(hits, dir, maxAngle, (aim, distance) =>
            {
                return aim.AimPriority >= 2;
            });
        }

        if (aimTarget == null)
        {
            aimTarget = GetAimTarget(hits, dir, maxAngle, (aim, distance) =>
            {
                return aim.AimPriority >= 1;
            });
        }

        if (aimTarget == null)
        {
            aimTarget = GetAimTarget(hits, dir, maxAngle, (aim, distance) =>
            {
                // Last pass takes any aimable target closer than 4 units, whatever its priority.
                return distance < 16;
            });
        }


        return aimTarget;
    }

    /// <summary>
    /// 搜索一组目标下，符合条件的 IAimable 最近的
    /// </summary>
    IAimable GetAimTarget(Collider2D[] colliders, Vector3? dir, float maxAngle, Func<IAimable, float, bool> filter)
    {
        // Keeps the nearest collider owner that CanAim, lies within the angle, and passes the
        // filter; ties keep the earlier collider.
        IAimable target = null;
        var minDistance = float.PositiveInfinity;

        for (int i = 0; i < colliders.Length; i++)
        {
            IAimable aimTarget = colliders[i].GetComponentInParent<IAimable>();
            if (aimTarget != null && aimTarget.CanAim)
            {
                Vector2 dir2 = aimTarget.AimPos - transform.position;
                // 视角角度内
                if (Vector3.Angle(dir2, dir ?? (controlTarget as CreatureObject).faceDirection) > maxAngle) continue;

                float distance = dir2.sqrMagnitude;
                if (filter(aimTarget, distance))
                {
                    if (minDistance > distance)
                    {
                        minDistance = distance;
                        target = aimTarget;
                    }
                }
            }
        }

        return target;
    }

    bool waitAttack = false;
    /// <summary>
    /// Unity resumes the coroutine after Update on the next frame, so CommandAttack is also skipped
    /// on the frame after the press.
    /// </summary>
    IEnumerator AttackStartCoroutine()
    {
        waitAttack = true;
        controlTarget.CommandAttackStart();
        yield return 0;
        waitAttack = false;
    }

    void AimMouse()
    {
        if (Camera.main != null)
        {
            var pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            controlTarget.CommandAim(pos, false);
        }
    }

    /// <summary>
    /// Locks onto a target only while Attack is pressed, held or released; otherwise it aims along
    /// the fire stick. After 0.1 seconds without fire input, moving right aims (1, 0,0) and moving
    /// left aims (-1, 0, 0).
    /// </summary>
    void AimJoystick(float angle = 15)
    {
        var direction = input.GetAxis2D("Horizontal", "Vertical");
        var dir = input.GetAxis2D("Fire Horizontal", "Fire Vertical");
        if (dir.sqrMagnitude > AxisDeadAttackValue)
        {
            var target = GetNearEnemy(dir, angle, 10);
            if (target != null && (input.GetButton("Attack") || input.GetButtonUp("Attack") || input.GetButtonDown("Attack")))
            {
                controlTarget.CommandAim(target.AimPos, false);
                OnUpdateGunAimPos?.Invoke(target.AimPos, GunAimMode.AutoPos);
            }
            else
            {
                controlTarget.CommandAim(dir, true);
                OnUpdateGunAimPos?.Invoke(dir, GunAimMode.Dir);
            }

            lastAttackTime = Time.time;
        }
        else if (direction.sqrMagnitude > AXIS_DEAD_VALUE && (lastAttackTime + ATTACK_MOVEDIR_COOLDOWN) < Time.time)
        {
            var dir1 = direction.x > 0 ? Vector3.right : Vector3.left;
            controlTarget.CommandAim(dir1, true);
            OnUpdateGunAimPos?.Invoke(dir1, GunAimMode.Dir);
        }
        else
        {
            OnUpdateGunAimPos?.Invoke(null, GunAimMode.Dir);
        }
    }

    /// <summary>
    /// Same as AimJoystick, except that a tilted fire stick locks onto a target found in its cone
    /// without needing Attack.
    /// </summary>
    void AimJoystickMobile(float angle = 15)
    {
        var direction = input.GetAxis2D("Horizontal", "Vertical");
        var dir = input.GetAxis2D("Fire Horizontal", "Fire Vertical");
        if (dir.sqrMagnitude > AxisDeadAttackValue)
        {
            var target = GetNearEnemy(dir, angle, 10);
            if (target != null)
            {
                controlTarget.CommandAim(target.AimPos, false);
                OnUpdateGunAimPos?.Invoke(target.AimPos, GunAimMode.AutoPos);
            }
            else
            {
                controlTarget.CommandAim(dir, true);
                OnUpdateGunAimPos?.Invoke(dir, GunAimMode.Dir);
            }

            lastAttackTime = Time.time;
        }
        else if (direction.sqrMagnitude > AXIS_DEAD_VALUE && (lastAttackTime + ATTACK_MOVEDIR_COOLDOWN) < Time.time)
        {
            var dir1 = direction.x > 0 ? Vector3.right : Vector3.left;
            controlTarget.CommandAim(dir1, true);
            OnUpdateGunAimPos?.Invoke(dir1, GunAimMode.Dir);
        }
        else
        {
            OnUpdateGunAimPos?.Invoke(null, GunAimMode.Dir);
        }
    }

    /// <summary>
    /// A tilted fire stick always wins; otherwise it aims at the nearest target in any direction
    /// within 20 units, then at the move side, then reports no aim.
    /// </summary>
    void AimJoystickAuto()
    {
        var direction = input.GetAxis2D("Horizontal", "Vertical");
        var dirPrev = input.GetAxis2DPrev("Fire Horizontal", "Fire Vertical");
        var dir = input.GetAxis2D("Fire Horizontal", "Fire Vertical");

        var target = GetNearEnemy(null, 180, 20);

        if (dir.sqrMagnitude > AxisDeadAttackValue)
        {
            controlTarget.CommandAim(dir, true);
            OnUpdateGunAimPos?.Invoke(dir, GunAimMode.Dir);
        }
        else
        {
            if (target != null)
            {
                controlTarget.CommandAim(target.AimPos, false);
                OnUpdateGunAimPos?.Invoke(target.AimPos, GunAimMode.AutoPos);
            }
            else if (direction.sqrMagnitude > AXIS_DEAD_VALUE)
            {
                var dir2 = direction.x > 0 ? Vector3.right : Vector3.left;
                controlTarget.CommandAim(dir2, true);
                OnUpdateGunAimPos?.Invoke(dir2, GunAimMode.Dir);
            }
            else
            {
                OnUpdateGunAimPos?.Invoke(null, GunAimMode.Dir);
            }
        }

    }
}
