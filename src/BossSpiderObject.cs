/*
 * Runs a spider boss whose attacks are fired by Spine animation events: dropping an egg, leaping
 * at the target, firing a bullet pattern, and a poison rain. Emitter stats are saved once in Awake
 * and recomputed from those saved values on every Init using the hard-mode degree, so calling Init
 * again does not stack the bonus. The egg is spawned over the network with NetworkServer.Spawn,
 * while the net and particle effects reach clients through a ClientRpc.
 */
using Mirror;
using NorbeVex;
using Spine;
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class BossSpiderObject : BossObject, ISummonControl
{
    public GameObject egg;
    public BulletSetSectorAndLine emitter;
    public GameObject net;
    public GameObject poison;
    private int baseBulletLineCount;
    private float baseSpeed;

    protected override void Awake()
    {
        base.Awake();
        EnemySpawn.PreloadEnemy(EnemyType.TinySpider);
        // These saved values are the base that Init scales from each time.
        baseBulletLineCount = emitter.bulletLineCount;
        baseSpeed = emitter.speed;
    }

    public override void Init(int? id = null)
    {
        base.Init(id);
        int degree = GameManager.GetManager<LogicManager>().HardModeDegree;
        // Integer division: degree 7 adds 1 bullet line here and 2 to speed on the next line,
        // since 7 / 3 is 2 before it becomes a float.
        emitter.bulletLineCount = baseBulletLineCount + degree / 5;
        emitter.speed = baseSpeed + degree / 3;

        // Removing the handler before adding it keeps exactly one subscription when Init runs more
        // than once.
        spine.state.Event -= OnEvent;
        spine.state.Event += OnEvent;
        emitter.Init(ID, Faction);

        AddBuff(new BuffImmunePoison());
    }

    private void OnEvent(TrackEntry trackEntry, Spine.Event e)
    {
        if (e.Data.Name == "drop_the_netegg")
        {
            SummonMinion();
        }
        else if (e.Data.Name == "jump")
        {
            if(target != null)
            {
                // The tween goes to the target's position at the moment the event fires, over 0.9
                // seconds.
                body2D.DOMove(target.position, 0.9f).SetEase(Ease.InOutQuart);
            }
        }
        else if (e.Data.Name == "attack")
        {
            BulletAttack();
        }
        else if(e.Data.Name == "posion_rain_pop")
        {
            StartCoroutine(PoisonRain());
        }
    }

    public override void FlipX(Vector2 direction)
    {
    }

    private void BulletAttack()
    {
        emitter.Emit();
        RpcEmitParticle(emitter.transform.position);
    }

    [ClientRpc]
    private void RpcEmitParticle(Vector3 pos)
    {
        Instantiate<GameObject>(net).transform.position = this.transform.position;
        emitter.EmitParticle(pos);
    }

    IEnumerator PoisonRain()
    {
        // Up to eight drops, one per second, and it stops early once the target is gone.
        for(int i =0;i<8;i++)
        {
            if (target == null)
                yield break;

            // Each drop lands at a random offset of up to 2 units on x and y around the target.
            Vector3 pos = target.position + new Vector3(Random.Range(-2f, 2f), Random.Range(-2f, 2f));

            PoolManager.SharedInstance.GetEntity(poison).GetComponent<SpiderPoison>().Fall(ID, pos);
            yield return new WaitForSeconds(1f);
        }
    }

    bool ISummonControl.IsSummonMAX() { return false; }

    public void SummonMinion()
    {
        GameObject eggObj = Instantiate<GameObject>(egg);
        eggObj.transform.position = Center.position;
        NetworkServer.Spawn(eggObj);
        // SetBoss runs after Spawn, on the server-side instance.
        eggObj.GetComponent<SpiderEgg>().SetBoss(this);
    }

    void ISummonControl.OnMinionDead() { }
}
