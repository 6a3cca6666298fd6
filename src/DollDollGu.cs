/*
 * Breakable monster that splits when broken. Each break lowers remainDivideTime and, while it
 * stays above zero, asks clients to throw count seeds. The server turns each seed into a new copy
 * of this object that carries the lowered value. The value also tints the monster darker as it
 * falls. OnEnable resets health and hides the body for restDuration, so pooled copies come back
 * fresh.
 */
using System.Collections;
using DG.Tweening;
using Mirror;
using UnityEngine;

public class DollDollGu : BreakableObject
{
    public float maxHp;
    public float restDuration = 0.5f;
    [SyncVar] public int remainDivideTime = 6;
    public int count = 3;
    public GameObject restGo;
    public GameObject normalGo;
    public Collider2D bodyArea;
    public Vector2 offsetRange = new Vector2(1, 3);
    public float forceOffset;
    public SpriteRenderer colorRemainDivide;

    [Header("Seed")]
    public GameObject seedPrefab;
    public float seedJumpDuration = 0.3f;

    private void OnEnable()
    {
        HP = maxHp;
        isBreak = false;
        if (lowHPParticle != null)
        {
            lowHPParticle.SetActive(false);
        }
        StartCoroutine(BornCoroutine());
    }

    private IEnumerator BornCoroutine()
    {
        normalGo.SetActive(false);
        bodyArea.enabled = false;
        yield return new WaitForSeconds(restDuration);

        colorRemainDivide.color = GetColor(remainDivideTime);
        bodyArea.enabled = true;
        normalGo.SetActive(true);
    }

    private static Color GetColor(int remainTime)
    {
        // Brightness is remainTime/5*0.65+0.35: 5 gives 1, 3 gives 0.74 and 1 gives 0.48, and
        // alpha is then set back to 1.
        var color = (remainTime / 5f * 0.65f + 0.35f) * new Color(1, 1, 1, 1);
        color.a = 1;
        return color;
    }

    public override void OnDamage(DamageInfo damageInfo)
    {
        if (damageInfo.faction != Faction.Player) return;

        base.OnDamage(damageInfo);
    }

    public override void Breaking(Vector2 force)
    {
        remainDivideTime--;
        bodyArea.enabled = false;
        // Starting at 6, breaks take the value to 5, 4, 3, 2 and 1 with a split each time;
        // breaking at 1 reaches 0 and spawns nothing.
        if (remainDivideTime > 0)
        {
            for (int i = 0; i < count; i++)
            {
                // Each landing point is a random offset pushed back against the hit direction by
                // forceOffset.
                var pos = transform.position + GlobalFunction.GetRandomOffset(offsetRange.x, offsetRange.y) + -(Vector3)force.normalized * forceOffset;

                RpcSpawnGu(pos, remainDivideTime);
            }
        }
        base.Breaking(force);
    }

    [ClientRpc]
    private void RpcSpawnGu(Vector3 pos, int remainDivideTime)
    {
        GlobalFunction.StartCoroutine(SpawnGu(pos, remainDivideTime), false);
    }

    private IEnumerator SpawnGu(Vector3 pos, int remainTime)
    {
        var offset = pos - transform.position;
        var seed = PoolManager.SharedInstance.GetEntity(seedPrefab);
        seed.transform.position = transform.position;
        seed.GetComponent<DropObject>().SetDirection(offset);

        var renderers = seed.GetComponentsInChildren<SpriteRenderer>();
        var color = GetColor(remainTime);
        foreach (var renderer in renderers)
        {
            renderer.color = color;
        }

        yield return new WaitForSeconds(seedJumpDuration);
        seed.SetActive(false);

        // Only the server creates the real copy, and setting the SyncVar before Spawn sends the
        // value along with it.
        if (NetworkServer.active)
        {
            var gu = PoolManager.SharedInstance.GetTempEntity(gameObject);
            gu.transform.position = seed.transform.position;
            gu.GetComponent<DollDollGu>().remainDivideTime = remainTime;
            NetworkServer.Spawn(gu);
        }
    }
}
