/*
 * Adds robot piloting and an energy-paid dodge to a player. LoadRobot, UnloadRobot and RobotBreak
 * each check IsRobotDriver, call the base method, then start a coroutine that locks the body,
 * plays a Spine animation on track 1 and unlocks the body once that animation's duration has
 * passed. The server sets the robot and body form, and client RPCs mirror them, returning early on
 * the server. A crit-rate buff is added on boarding and removed by type on leaving or breaking.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using Mirror;
using Spine;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static DG.Tweening.DOTweenModuleAudio;

public class MiraiPlayerObject : PlayerObject
{
    /// <summary>
    /// Created once in Init and reused for every boarding; it is removed by its type.
    /// </summary>
    Buff robotBuff;

    public bool IsReleaseDodge { get; set; }

    /// <summary>
    /// Reports zero speed while piloting.
    /// </summary>
    protected override float ItemCDSpeed => IsRobotDriver ? 0 : base.ItemCDSpeed;

    public override void Init(int? id = null)
    {
        base.Init(id);
        robotBuff = new BuffAddWeaponCritRate(0.2f);
    }

    public override void UpdateItemCd(float factor, bool isRatio = false)
    {
        if (IsRobotDriver)
        {
            return;
        }
        base.UpdateItemCd(factor, isRatio);
    }

    public override void MinorSkill()
    {
        // While piloting, a dodge is allowed only when IsReleaseDodge is set.
        if (IsRobotDriver && !IsReleaseDodge)
        {
            return;
        }


        if (currentEnergy < GlobalConstant.Setting_DodgeEnergyOnce)
        {
            return;
        }

        currentEnergy -= GlobalConstant.Setting_DodgeEnergyOnce;
        RpcMinorSkill(currentEnergy);

        // Dodges along the velocity when its squared length exceeds 0.01, otherwise along
        // faceDirection.
        Dodge(velocity.sqrMagnitude > 0.01f ? velocity : (Vector3)faceDirection, 4f, 0.3f);
    }

    #region Robot

    public override void LoadRobot(RobotObject robotObject)
    {
        if (IsRobotDriver)
        {
            return;
        }

        base.LoadRobot(robotObject);
        StartCoroutine(LoadRobotCoroutine(robotObject));
    }

    IEnumerator LoadRobotCoroutine(RobotObject robotObject)
    {
        // This part runs synchronously inside StartCoroutine before the first yield, so a repeated
        // LoadRobot call already sees IsRobotDriver as true.
        this.robotObject = robotObject;
        IsRobotDriver = true;

        SetBodyForm(robotObject.bodyFormData);
        RpcLoadRobot(robotObject.gameObject);

        LockBody(nameof(LoadRobot));
        RobotHpChangedInvoke();

        // Waits one frame before the boarding animation starts.
        yield return 0;
        var track = PlayAnimation(1, "come", false, false, true);
        yield return new WaitForSeconds(track.Animation.Duration);
        UnlockBody(nameof(LoadRobot));

        AddBuff(robotBuff);
    }

    [ClientRpc]
    void RpcLoadRobot(GameObject go)
    {
        if (NetworkServer.active)
        {
            return;
        }

        robotObject = go.GetComponent<RobotObject>();
        SetBodyForm(robotObject.bodyFormData);
    }

    public override void UnloadRobot()
    {
        if (!IsRobotDriver)
        {
            return;
        }

        base.UnloadRobot();
        StartCoroutine(UnloadRobotCoroutine());
    }

    IEnumerator UnloadRobotCoroutine()
    {
        LockBody(nameof(UnloadRobot));
        Idle();

        var track = PlayAnimation(1, "leave", false, false, true);
        yield return new WaitForSeconds(track.Animation.Duration);
        UnlockBody(nameof(UnloadRobot));

        // IsRobotDriver stays true until the leave animation has finished.
        IsRobotDriver = false;

        if (robotObject != null)
        {
            robotObject.Unload();
            // Passes the robot's HP ratio capped at 0.8 as a ratio; for example, a ratio of 1
            // gives 0.8 and 0.5 stays 0.5.
            currentSkill.UpdateCD(Mathf.Min(robotObject.HpRatio, 0.8f), true);
        }
        robotObject = null;

        SetBodyForm(initalBodyData);
        RpcUnloadRobot();
        RemoveBuff(robotBuff.GetType());
    }

    public override void RobotBreak()
    {
        if (!IsRobotDriver)
        {
            return;
        }

        base.RobotBreak();
        StartCoroutine(RobotBreakCoroutine());
    }

    IEnumerator RobotBreakCoroutine()
    {
        // Unlike unloading, state is cleared at once and the robot's Unload is not called.
        IsRobotDriver = false;
        robotObject = null;
        SetBodyForm(initalBodyData);

        RpcUnloadRobot();

        transform.position = transform.position + new Vector3(0, -0.01f, 0);

        // Uses the same lock key as unloading, so UnlockBody must use that key too.
        LockBody(nameof(UnloadRobot));

        var track = PlayAnimation(1, "dropFromRobotee", false, false, true);
        yield return new WaitForSeconds(track.Animation.Duration);

        SetupCurrentWeapon();
        UnlockBody(nameof(UnloadRobot));

        RemoveBuff(robotBuff.GetType());
        Idle();
    }

    [ClientRpc]
    void RpcUnloadRobot()
    {
        if (NetworkServer.active)
        {
            return;
        }

        SetBodyForm(initalBodyData);
        robotObject = null;
    }

    #endregion
}
