/*
 * A summoner creature that spawns random minions from summonList up to a cap and can hide and
 * reappear. Each spawned minion gets a SummonMinion component pointing back here, and OnMinionDead
 * lowers the live count so new summons are allowed again. Hide plays "flash_go" on Spine track 1
 * and then turns off the renderer and collider, while Show cancels a pending hide and reverses it.
 */
using UnityEngine;
using System.Collections;
using Mirror;

public class PeachObject : CreatureObject, ISummonControl
{
    public EnemyType[] summonList;

    public int summonMAX = 3;

    private int summonCount;

    public GameObject summonSmoke;

    public bool IsHide
    {
        get;
        protected set;
    }

    protected override void Awake()
    {
        base.Awake();
        // The cap is rolled in Awake. With summonMAX at 3, Random.Range(1, 4) gives 1, 2 or 3.
        summonMAX = Random.Range(1, summonMAX + 1);
        EnemySpawn.PreloadEnemy(EnemyType.UndeadApple);
        EnemySpawn.PreloadEnemy(EnemyType.UndeadPear);
    }

    public override void Init(int? id = null)
    {
        base.Init(id);
        this.GetComponent<CapsuleCollider2D>().enabled = true;
        this.GetComponent<Renderer>().enabled = true;
        // Clears track 1, where the hide and show animations play, so a new life does not start
        // partly faded.
        this.spine.state.SetEmptyAnimation(1, 0);
        this.IsHide = false;
    }

    public bool IsSummonMAX()
    {
        return this.summonCount >= this.summonMAX;
    }

    public void SummonMinion()
    {
        if (this.IsSummonMAX())
        {
            return;
        }

        var index = Random.Range(0, this.summonList.Length);
        var enemyType = this.summonList[index];
        var pos = this.transform.position + new Vector3(Random.Range(-2f, 2f), Random.Range(-2f, 2f));
        // summonCount rises only if creation returned an object, but the smoke RPC below runs
        // either way.
        var obj = EnemySpawn.CreateEnemy(enemyType, pos, true, true, null);
        if (obj != null)
        {
            obj.transform.position = pos;
            obj.AddComponent<SummonMinion>().SetMaster(this);
            this.summonCount++;
        }

        this.RpcSpawnSmoke(pos);
    }

    [ClientRpc]
    private void RpcSpawnSmoke(Vector3 pos)
    {
        var entity = PoolManager.SharedInstance.GetEntity(this.summonSmoke);
        entity.transform.position = pos;
    }

    public void OnMinionDead()
    {
        this.summonCount--;
    }

    private Coroutine hideCoroutine;

    public void Hide()
    {
        this.hideCoroutine = this.StartCoroutine(HideCoroutine());
    }

    protected virtual IEnumerator HideCoroutine()
    {
        this.IsHide = true;
        var te = this.spine.state.SetAnimation(1, "flash_go", false);
        yield return new WaitForSeconds(te.Animation.Duration);
        this.GetComponent<Renderer>().enabled = false;
        this.GetComponent<CapsuleCollider2D>().enabled = false;
    }

    public void Show()
    {
        if (this.hideCoroutine != null)
        {
            // Stopping the pending coroutine keeps it from disabling the renderer and collider
            // after Show has just enabled them.
            this.StopCoroutine(this.hideCoroutine);
        }

        this.GetComponent<CapsuleCollider2D>().enabled = true;
        this.GetComponent<Renderer>().enabled = true;
        this.spine.state.SetAnimation(1, "flash_come", false);
        this.IsHide = false;
    }
}
