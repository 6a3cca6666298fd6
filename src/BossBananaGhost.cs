/*
 * A boss that, on Init, takes one slice object from the pool for each slicePos entry. It spawns
 * each slice on the network, has clients parent and place it, and sets it up with the boss's ID
 * and faction. Its public attacks throw a free slice at the target or fire one of two emitters,
 * then ask clients by RPC to play that emitter's particle. Ghost mode swaps the idle and move
 * animation names and turns off both colliders until GhostModeEnd restores them. Death switches
 * off slice damage and drops a key fragment showing the remains sprite.
 */
using Mirror;
using NorbeVex;
using UnityEngine;

public class BossBananaGhost : BossObject
{
    public Collider2D bodyCollider;
    public Collider2D touchCollider;
    public BulletSetAround circleEmitter;
    public BulletEmitter trackEmitter;
    public GameObject slicePrefab;
    public Transform slicePivot;
    public Transform[] slicePos;
    public Sprite remains;
    public bool IsGhostMode { get; protected set; }
    /// <summary>
    /// Init fills this list and OnEnable empties it; ThrowSlice and Dead walk it in order.
    /// </summary>
    private System.Collections.Generic.List<BananaSlice> sliceList = new System.Collections.Generic.List<BananaSlice>();

    [ClientRpc]
    private void RpcInitSlice(int index, GameObject slice)
    {
        // The slice is parented first, then given the world position of its slot, so it keeps that
        // spot and then follows the boss.
        slice.transform.SetParent(transform);
        slice.transform.position = slicePos[index].position;
        slice.transform.localScale = Vector3.one;
    }

    public override void Init(int? id = null)
    {
        base.Init(id);
        // Index i ties each slice to slicePos[i] in the RPC and again in Setup.
        for (int i = 0; i < slicePos.Length; i++)
        {
            //创建slice
            var obj = PoolManager.SharedInstance.TakeOutEntity(slicePrefab);
            obj.transform.position = slicePos[i].position;
            // Spawning comes before the RPC so clients can resolve the GameObject argument.
            NetworkServer.Spawn(obj);//创建Slice
            RpcInitSlice(i, obj);
            sliceList.Add(obj.GetComponent<BananaSlice>());
        }
        int hardModeDegree = GameManager.GetManager<LogicManager>().HardModeDegree;
        circleEmitter.Init(this.ID, this.Faction);
        trackEmitter.Init(this.ID, this.Faction);
        touchCollider.GetComponent<CreatureDamage>().Init(this.ID, this.Faction, damageSpeed: 2);
        for (int i = 0; i < sliceList.Count; i++)
        {
            sliceList[i].Setup(this.ID, this.Faction, slicePos[i]);
        }
        IsGhostMode = false;
    }

    /// <summary>
    /// Init appends without clearing, so returning and removing the previous slices here keeps the
    /// list from growing each time a pooled boss comes back. On the first enable the list is empty
    /// and nothing happens.
    /// </summary>
    void OnEnable()
    {
        foreach (var slice in sliceList)
        {
            PoolManager.SharedInstance.PutBackEntity(slice.gameObject);
            if (NetworkServer.active)
                NetworkServer.UnSpawn(slice.gameObject);
        }
        sliceList.Clear();
    }

    public override void FlipX(Vector2 direction)
    {
    }

    public override void Dead(bool isKilled = false)
    {
        base.Dead(isKilled);
        foreach (var slice in sliceList)
        {
            slice.SetDamage(false);
        }
    }

    protected override void AfterDead(bool isKilled)
    {
        base.AfterDead(isKilled);
        //掉落关键碎片
        var obj = PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyFragmentStableEntity);
        obj.GetComponent<SpriteRenderer>().sprite = remains;
        obj.transform.position = transform.position;
        obj.GetComponent<DropObject>().SetDirection(Vector2.up);
    }

    protected override void UpdateLogic()
    {
        // The pivot turns 30 degrees per second around Z, a full circle every 12 seconds.
        base.UpdateLogic();
        //刀尖旋转
        slicePivot.Rotate(0, 0, 30 * Time.deltaTime);
    }

    public void GhostModeStart()
    {
        IsGhostMode = true;
        idleAnimation = "ghostStyleIdle";
        moveAnimation = "ghostStyleRun";
        bodyCollider.enabled = false;
        touchCollider.enabled = false;
    }

    public void GhostModeEnd()
    {
        IsGhostMode = false;
        idleAnimation = "idle";
        moveAnimation = "run";
        bodyCollider.enabled = true;
        touchCollider.enabled = true;
    }

    public void ThrowSlice()
    {
        // At most one slice is thrown per call: the first that is not already flying. If every
        // slice is flying, nothing happens.
        if (target == null)
            return;
        foreach (var slice in sliceList)
        {
            if (!slice.IsThrowing)
            {
                slice.Throw(target.position);
                return;
            }
        }
    }

    public void FireCircleBullets()
    {
        circleEmitter.Emit();
        RpcEmitParticle1(circleEmitter.transform.position);
        // Each volley is offset 30 degrees from the last, so three calls fire at 0, 30 and 60
        // degrees past the starting angle.
        circleEmitter.rotationZ += 30;
    }

    [ClientRpc]
    private void RpcEmitParticle1(Vector3 pos)
    {
        circleEmitter.EmitParticle(pos);
    }

    public void FireTrackBullet()
    {
        if (target == null)
            return;
        // The direction runs from the emitter to the target and is not normalized.
        Vector3 dir = target.position - trackEmitter.transform.position;
        trackEmitter.Emit(dir);
        RpcEmitParticle2(trackEmitter.transform.position);
    }

    [ClientRpc]
    private void RpcEmitParticle2(Vector3 pos)
    {
        trackEmitter.EmitParticle(pos);
    }
}
