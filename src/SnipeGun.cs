/*
 * Runs a charged sniper weapon: while an attack is held, its aim spread shrinks from
 * maxAccuracyAngle toward zero over MaxAccumulatedTime. Two aim objects show the spread, and the
 * value is written into accuracy. The server starts and ends the charge and mirrors it to clients
 * through RPCs, and a zero attackStartTime means no charge is running.
 */
using Mirror;
using Spine.Unity;
using UnityEngine;


public class SnipeGun : RangedWeapon
{
    [Header("蓄力狙击枪")]
    public float maxAccuracyAngle;
    public GameObject snipeLine;

    public GameObject[] aimGameObjects;

    private float attackStartTime;

    protected override void Awake()
    {
        base.Awake();

        this.Reset();
    }

    public override void Reset()
    {
        base.Reset();
        this.attackStartTime = 0;
        // Reset, RpcReset and Update index elements 0 and 1, so aimGameObjects needs at least two
        // entries.
        this.aimGameObjects[0].SetActive(false);
        this.aimGameObjects[1].SetActive(false);

        if (NetworkServer.active)
        {
            RpcReset();
        }
    }

    [ClientRpc]
    void RpcReset()
    {
        // A host already changed its state in Reset, so it skips the RPC body.
        if (NetworkServer.active)
        {
            return;
        }

        this.attackStartTime = 0;
        this.aimGameObjects[0].SetActive(false);
        this.aimGameObjects[1].SetActive(false);
    }
    public override void AttackStart()
    {
        base.AttackStart();
        // Each client stamps its own Time.time when the RPC arrives, so a client's charge starts
        // from its local receive time.
        RpcSetAttackStartTime();
        this.attackStartTime = Time.time;
    }

    [ClientRpc]
    void RpcSetAttackStartTime()
    {
        if (NetworkServer.active)
        {
            return;
        }

        this.attackStartTime = Time.time;
    }

    public override void UpdateAimDirection(Vector3 dir)
    {
        base.UpdateAimDirection(dir);

        // Turns the line's local +x axis onto the aim direction.
        this.snipeLine.transform.rotation = Quaternion.FromToRotation(Vector3.right, dir);
    }

    public override void Update()
    {
        base.Update();

        if(this.attackStartTime != 0)
        {
            var timeHold = Time.time - this.attackStartTime;
            float percentage = Mathf.Clamp(timeHold / this.MaxAccumulatedTime, 0f, 1f);

            // Example: held 1s with MaxAccumulatedTime 2 and maxAccuracyAngle 10 gives percentage
            // 0.5 and a 5 degree spread.
            float accuracyAngle = this.maxAccuracyAngle * (1 - percentage);

            this.aimGameObjects[0].SetActive(true);
            this.aimGameObjects[1].SetActive(true);
            this.aimGameObjects[0].transform.localRotation = Quaternion.Euler(0,0, accuracyAngle);
            this.aimGameObjects[1].transform.localRotation = Quaternion.Euler(0,0, -accuracyAngle);

            this.accuracy = accuracyAngle;
        }
        else
        {
            this.aimGameObjects[0].SetActive(false);
            this.aimGameObjects[1].SetActive(false);
        }
    }

    protected override void AttackInside(AttackInfo info)
    {
        base.AttackInside(info);
        this.Fire(info);
        // Clearing the start time makes Update hide the aim objects after the shot.
        this.attackStartTime = 0;
        RpcReset();
    }
}
