/*
 * Runs a durian boss that summons bomber and beetle minions, fires a line of thorns, and scatters
 * shell pieces when Spine events fire. In hard mode the thorn count grows by HardModeDegree/5,
 * using integer division, and the speed grows by HardModeDegree/5f. For example, degree 7 adds 1
 * bullet and 1.4 speed. Its ISummonControl implementation never reports a cap.
 */
using Mirror;
using NorbeVex;
using Spine;
using UnityEngine;

public class BossDurianObject : BossObject, ISummonControl
{
    public EnemyType minionBomber;
    public EnemyType minionBeetle;
    public Transform spwanPosition;
    public BulletSetLine emitter;

    public GameObject shellBreak;

    private int baseBulletCount;
    private float baseSpeed;

    protected override void Awake()
    {
        base.Awake();
        // 因為 Preload 有手動 = false 禁用，在這邊打開
        EnemySpawn.PreloadEnemy(EnemyType.DurianBeetle);
        EnemySpawn.PreloadEnemy(EnemyType.DurianBomber);
        // The base values are read once here, so each Init scales from them and not from an
        // earlier result.
        baseBulletCount = emitter.bulletCount;
        baseSpeed = emitter.speed;
    }

    public override void Init(int? id = null)
    {
        base.Init(id);
        int multiple = GameManager.GetManager<LogicManager>().HardModeDegree;
        emitter.bulletCount = baseBulletCount + (multiple / 5);
        emitter.speed = baseSpeed + (multiple / 5f);
        emitter.Init(ID, Faction);
        // Unsubscribing first keeps a repeated Init from attaching the handler twice.
        spine.state.Event -= SpineEvent;
        spine.state.Event += SpineEvent;
    }

    public override void FlipX(Vector2 direction)
    {
    }

    // Called By Animation Event 
    public void SpwanBomber()
    {
        if (target == null)
        {
            return;
        }
        Vector3 spwanPos = target.position + new Vector3(Random.Range(-1, 1), Random.Range(-1, 1));
        var go = EnemySpawn.CreateEnemy(minionBomber, spwanPos);
        if (go != null)
        {
            go.AddComponent<SummonMinion>().SetMaster(this);
            go.GetComponent<DurianBomber>().FallSpawn();
        }
    }

    public void SpwanBeetle()
    {
        // The beetle appears near the fixed spawn point, with smoke at the same spot.
        Vector3 spwan = spwanPosition.position + new Vector3(Random.Range(-1, 1), Random.Range(-1, 1));
        var go = EnemySpawn.CreateEnemy(minionBeetle, spwan);
        if (go != null)
        {
            go.AddComponent<SummonMinion>().SetMaster(this);
            PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyFXSmokeS).transform.position = spwan;
        }
    }

    /// <summary>
    /// The server emits the thorns, and the RPC plays the muzzle particle on clients.
    /// </summary>
    public void EmitThorn(Vector2 direction)
    {
        emitter.Emit(direction);
        RpcEmitParticle(emitter.transform.position);
    }

    [ClientRpc]
    private void RpcEmitParticle(Vector3 pos)
    {
        emitter.EmitParticle(pos);
    }

    private void SpineEvent(TrackEntry trackEntry, Spine.Event e)
    {
        if (e.Data.Name == "bornSlowBoy")
        {
            SpwanBeetle();
        }
        else if (e.Data.Name == "caneDrop")
        {
            // Instantiated locally rather than network-spawned. Each DropObject is pushed outward
            // along its offset from Center.
            var markObj = Instantiate(shellBreak, Center.position, Quaternion.identity);
            var drops = markObj.GetComponentsInChildren<DropObject>();
            for (int i = 0; i < drops.Length; i++)
            {
                var dir = drops[i].transform.position - Center.position;
                drops[i].SetDirection(dir.normalized);
            }
        }
    }

    /// <summary>
    /// Always false, so summoning is never capped; the other two members do nothing.
    /// </summary>
    bool ISummonControl.IsSummonMAX()
    {
        return false;
    }

    void ISummonControl.SummonMinion()
    {
    }

    void ISummonControl.OnMinionDead()
    {
    }
}
