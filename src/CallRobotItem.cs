/*
 * On activation, spawns a robot on the network and sets its hp and move speed. It gives the robot
 * a spawn buff string that carries the attack rate bonus, then has the robot interact with the
 * caster as a player.
 */
using System.Collections;
using UnityEngine;
using Rewired;
using Mirror;

public class CallRobotItem : SkillItem
{
    public RobotObject robotPrefab;


    public float hp =3;
    public float moveSpeed = 4.5f;
    public float addAttackRate = 0.4f;

    public override void Active(HumanoidObject caster, Hashtable data = null)
    {
        base.Active(caster, data);

        RobotObject obj = Instantiate(robotPrefab);
        NetworkServer.Spawn(obj.gameObject);
        // Max and current hp are both set, so the robot starts at full health.
        obj.maxHp = obj.currentHp = hp;
        obj.moveSpeed = moveSpeed;
        // With the default of 0.4, this string is BuffAddWeaponAttackRate(0.4).
        obj.spawnBuff = string.Format("BuffAddWeaponAttackRate({0})", addAttackRate);

        obj.OnInteraction(caster as PlayerObject);
    }

}
