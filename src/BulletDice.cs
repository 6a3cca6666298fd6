/*
 * A bomb whose server rerolls a synced face index every rollDuration seconds until shortly before
 * its timer ends. Every instance shows the sprite for the current index. When the timer ends, the
 * settled face picks the outcome: a black hole, one of two emitters at quarter damage, or one of
 * two area blasts. Face 5 combines a black hole with a delayed large blast and second emitter.
 * Each outcome acts on the server, and RPCs repeat only its visuals on clients, returning early
 * where the server is active.
 */
using System.Collections;
using System.Collections.Generic;
using Mirror;
using UnityEngine;

public class BulletDice : BulletDropBomb
{
    public SpriteRenderer spriteRenderer;
    public Sprite[] sprites;

    public GameObject blackHole;
    public BulletEmitter emitter1;
    public BulletEmitter emitter2;
    public AOECreater aoe1;
    public AOECreater aoe2;

    public float rollDuration = 0.1f;
    private float lastRollTime;
    [SyncVar] [HideInInspector] public int rollIndex;

    protected override void Update()
    {
        base.Update();

        if (NetworkServer.active)
        {
            // Rolling stops in the last 0.8 seconds. With duration 3, the face is fixed from timer
            // 2.2, so it stays readable before the explosion.
            if (timer + 0.8f > duration)
            {
                return;
            }

            if (lastRollTime + rollDuration < Time.time)
            {
                lastRollTime = Time.time;
                var newIndex = rollIndex;
                // The face is redrawn until it differs from the current one, so each roll visibly
                // changes. With a single sprite the loop is skipped and the index stays put.
                while (newIndex == rollIndex && sprites.Length > 1)
                {
                    newIndex = Random.Range(0, sprites.Length);
                }

                rollIndex = newIndex;
            }
        }

        // This runs on every instance, with clients reading the synced rollIndex. The index must
        // stay within the sprites array.
        spriteRenderer.sprite = sprites[rollIndex];
    }

    protected override void Explosion()
    {
        // An index outside 0 to 5 produces no outcome.
        switch (rollIndex)
        {
            case 0:
                BlockHole(transform.position);
                break;
            case 1:
                Emit1(transform.position);
                break;
            case 2:
                Emit2(transform.position);
                break;
            case 3:
                AOE1(transform.position);
                break;
            case 4:
                AOE2(transform.position);
                break;
            case 5:
                // The position is captured now, so the delayed stage fires where the dice landed.
                GlobalFunction.StartCoroutine(SixCoroutine(transform.position), false);
                break;
        }
    }

    private void BlockHole(Vector3 position)
    {
        PoolManager.SharedInstance.GetEntity(blackHole).transform.position = position;

        RpcBlockHole(position);
    }

    [ClientRpc]
    private void RpcBlockHole(Vector3 position)
    {
        if (NetworkServer.active) return;

        PoolManager.SharedInstance.GetEntity(blackHole).transform.position = position;
    }

    private void Emit1(Vector3 position)
    {
        emitter1.transform.position = position;
        emitter1.Init(ID, Faction);
        // Emitter bullets get a quarter of the bomb's damage; for example, 20 becomes 5.
        emitter1.damage = damage / 4;
        emitter1.critRate = critRate;
        emitter1.critMultiple = critMultiple;
        emitter1.effectList.AddRange(effectList);
        emitter1.Emit(null);
        // The particle plays locally here, and the RPC repeats it on clients that are not the
        // server.
        emitter1.EmitParticle(emitter1.transform.position);

        RpcEmitParticle1(emitter1.transform.position);
    }

    [ClientRpc]
    private void RpcEmitParticle1(Vector3 pos)
    {
        if (NetworkServer.active) return;
        emitter1.EmitParticle(pos);
    }

    private void Emit2(Vector3 position)
    {
        emitter2.transform.position = position;
        emitter2.Init(ID, Faction);
        emitter2.damage = damage / 4;
        emitter2.critRate = critRate;
        emitter2.critMultiple = critMultiple;
        emitter2.effectList.AddRange(effectList);
        emitter2.Emit(null);
        emitter2.EmitParticle(emitter2.transform.position);

        RpcEmitParticle2(emitter2.transform.position);
    }

    [ClientRpc]
    private void RpcEmitParticle2(Vector3 pos)
    {
        if (NetworkServer.active) return;

        emitter2.EmitParticle(pos);
    }

    private void AOE1(Vector3 position)
    {
        aoe1.transform.position = position;
        // The first blast deals four times the damage with force 3. The second deals eight times
        // with force 5, so damage 10 gives 40 and 80.
        aoe1.Init(ID, Faction, damage * 4, 3f, critRate, critMultiple, effectList);
        aoe1.Create();
        aoe1.CreateFX();

        RpcAoeCreateFX1();
    }

    private void AOE2(Vector3 position)
    {
        aoe2.transform.position = position;
        aoe2.Init(ID, Faction, damage * 8, 5f, critRate, critMultiple, effectList);
        aoe2.Create();
        aoe2.CreateFX();

        RpcAoeCreateFX2();
    }

    [ClientRpc]
    private void RpcAoeCreateFX1()
    {
        if (NetworkServer.active) return;
        aoe1.CreateFX();
    }

    [ClientRpc]
    private void RpcAoeCreateFX2()
    {
        if (NetworkServer.active) return;

        aoe2.CreateFX();
    }

    private IEnumerator SixCoroutine(Vector3 position)
    {
        BlockHole(position);
        // The black hole appears first, and the large blast and second emitter follow two seconds
        // later at the same spot.
        yield return new WaitForSeconds(2f);
        AOE2(position);
        Emit2(position);
    }
}
