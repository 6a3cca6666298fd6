/*
 * Fixes the target's maximum HP to a set value and switches the player HUD to heart mode. It then
 * limits every HP, max HP and shield change to single-point steps, with two points for large
 * heals. While the player drives a robot, or when a robot is loaded, the robot's HP is set to 1,
 * or to 2 if a TalentRobotAddHp is among the player's buffs.
 */
using UnityEngine;

public class BuffSimpleHp : Buff
{
    int maxHp;


    public BuffSimpleHp(int maxHp)
    {
        this.maxHp = maxHp;
        this.isUnique = true;
    }
    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target))
            return false;
        // Passes the difference needed to reach the fixed value; for example HpMax 100 and maxHp 4
        // gives a change of -96.
        target.MaxHPChange(maxHp - target.HpMax);
        target.HealShield(0);

        var player = target as PlayerObject;
        player.ChangeHpUIMode(UIPlayerHUD.HpUIMode.Heart);

        if(player.IsRobotDriver)
        {
            RobotHpChanged(player.robotObject);
        }

        return true;
    }

    /// <summary>
    /// Moves the maximum one point toward the requested value whatever the size of the request; for
    /// example 3 toward 10 gives 4.
    /// </summary>
    public override float OnHpMaxChange(float original, float target)
    {
        if (target > original)
            return original + 1;
        else if (target < original)
            return original - 1;
        else
            return original;
    }

    public override float OnHpChange(float original, float target)
    {
        // A heal of more than 8 above the current value gives 2 points instead of 1; for example 3
        // toward 15 gives 5, and 3 toward 9 gives 4.
        if (target > original + 8) //治疗恢复量为不是1自身也不足以满100
            return original + 2; //那么一次性恢复2点(弥补当最大值不足以支付一次性恢复时的损失)
        if (target > original)
            return original + 1;
        else if (target < original)
            return original - 1;
        else
            return original;
    }

    public override float OnShieldChange(float original, float target)
    {
        if (target > original)
            return original + 1;
        else if (target < original)
            return original - 1;
        else
            return original;
    }

    public override void OnLoadRobot(RobotObject robot)
    {
        RobotHpChanged(robot);
    }

    /// <summary>
    /// Scans the wearer's buff list and stops at the first TalentRobotAddHp. It sets both current
    /// and max robot HP, then raises the player's robot-HP notification.
    /// </summary>
    void RobotHpChanged(RobotObject robot)
    {
        var buffList = target.buffList;
        var anyHpAddTalent = false;
        foreach (var buff in buffList)
        {
            if(buff is TalentRobotAddHp)
            {
                anyHpAddTalent = true;
                break;
            }
        }

        robot.currentHp = robot.maxHp = anyHpAddTalent ? 2 : 1;
        (target as PlayerObject).RobotHpChangedInvoke();
    }
}
