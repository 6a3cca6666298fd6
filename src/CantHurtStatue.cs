/*
 * Statue that only player damage can hurt, and that gives each creature on the Enemy or Neutral
 * layers inside its circle a BuffCantHurtStatue while it stands. The server drives it. Start waits
 * for clients, hooks hp and isBreak into StorageItem, then either shows the broken pose or spawns
 * orbiting shields on clients. Update rescans the circle every frame and hands buffs out or takes
 * them back. OnDamage lowers hp and reskins, and at zero or below calls Break, which strips every
 * buff and has clients hide the zone and pop the shields.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Mirror;
using Spine.Unity;
using UnityEngine;

public class CantHurtStatue : NetworkBehaviour, IDamageable, IAimable, IPetAttackable
{
    public float maxHp = 8f;
    public float range = 5f;
    public float zoneWidth = 2.6f;
    [SpineSkin] public string[] skinNames;
    public Collider2D hurtCollider;
    public Vector3 offset;
    public ParticleSystem particle;
    public GameObject zone;
    public GameObject breakFXPrefab;
    public GameObject shieldPoint;
    public GameObject shieldPrefab;
    public Vector2 shieldBoomInterval;
    public int shieldCount;
    public float shieldRadius;
    public GameObject shieldBoomFXPrefab;

    private List<GameObject> shields = new List<GameObject>();
    private List<CreatureObject> creatures = new List<CreatureObject>();
    private Dictionary<CreatureObject, Buff> buffs = new Dictionary<CreatureObject, Buff>();


    #region  IAimable接口实现
    bool IAimable.CanAim => !isBreak;
    Vector3 IAimable.AimPos => transform.position;
    float IAimable.AimPriority => 0;
    #endregion

    #region  IDamageable接口实现
    public Faction Faction => Faction.Monster;

    public Transform Transform => transform;

    public bool CanHurt => hp > 0;

    public Vector3 Velocity => Vector3.zero;

    public Transform Center => transform;
    #endregion

    #region 私有变量

    private SkeletonAnimation spine;
    private float hp;
    private bool isBreak;
    private float lastHurtTime;

    #endregion

    #region 生命周期

    private void Awake()
    {
        hp = maxHp;
        spine = GetComponent<SkeletonAnimation>();
        // Scales the zone visual so its radius matches range. For example, range 5 over zoneWidth
        // 2.6 gives a scale of about 1.92.
        zone.transform.localScale = range / zoneWidth * Vector3.one;
    }

    private IEnumerator Start()
    {
        // All setup below runs on the server only; clients get state through the Rpc calls at the
        // end.
        if (!NetworkServer.active) yield break;

        yield return new WaitUntil(() => JRNetworkManager.Instance.IsClientsReady);

        var storageItem = GetComponent<StorageItem>();
        if (storageItem == null) storageItem = gameObject.AddComponent<StorageItem>();
        // The first callback writes hp and isBreak for saving; the second reads them back.
        storageItem.Setup(() =>
        {
            storageItem.Data["hp"] = hp;
            storageItem.Data["isBreak"] = isBreak;
        }, () =>
        {
            hp = storageItem.Data["hp"];
            isBreak = storageItem.Data["isBreak"];
        });

        spine.state.Event += (t, e) =>
        {
            if (!isBreak && e.Data.Name == "waveOut")
            {
                particle.Play();
            }
        };

        // Clients get the skin for the hp the server now holds; a true isBreak skips the shields
        // and shows the broken pose.
        RpcUpdateSkin(hp);
        if (isBreak)
        {
            RpcBreakAni();
            Break();
        }
        else
        {
            RpcSpawnShield();
        }
    }
    #endregion

    #region Rpc方法
    [ClientRpc]
    private void RpcBreakAni()
    {
        var state = spine.state.SetAnimation(0, "destory", false);
        // Setting TrackTime to the full duration shows the last frame of the destroy animation at
        // once.
        state.TrackTime = state.Animation.Duration;
    }

    [ClientRpc]
    private void RpcSpawnShield()
    {
        shieldPoint.transform.parent = null;
        for (int i = 0; i < shieldCount; i++)
        {
            var go = PoolManager.SharedInstance.TakeOutEntity(shieldPrefab);
            go.transform.SetParent(shieldPoint.transform);
            // Shields sit evenly on a circle of shieldRadius: with shieldCount 4 they are at 0,
            // 90, 180 and 270 degrees.
            go.transform.position = transform.position + Quaternion.Euler(0, 0, i * 360f / shieldCount) * Vector3.right * shieldRadius;
            shields.Add(go);
        }
    }
    #endregion

    #region 私有方法
    private void Update()
    {
        if (isBreak || !NetworkServer.active) return;

        var colliders = Physics2D.OverlapCircleAll(transform.position + offset, range, 1 << LayerMask.NameToLayer("Enemy") | 1 << LayerMask.NameToLayer("Neutral"));
        var list = new List<CreatureObject>();
        foreach (var collider in colliders)
        {
            var co = collider.GetComponentInParent<CreatureObject>();
            if (co == null || list.Contains(co)) continue;

            list.Add(co);
        }

        foreach (var co in list)
        {
            if (!creatures.Contains(co))
            {
                creatures.Add(co);
                BuffCantHurtStatue buff = new BuffCantHurtStatue();
                buffs.Add(co, buff);
                co.AddBuff(buff);
            }
        }

        // Creatures from the last scan that are no longer inside lose their buff, and then this
        // scan replaces creatures.
        foreach (var oldCreature in creatures)
        {
            if (oldCreature != null && !list.Contains(oldCreature))
            {
                oldCreature.RemoveBuff(buffs[oldCreature]);
                buffs.Remove(oldCreature);
            }
        }

        creatures = list;
    }
    public void OnDamage(DamageInfo damageInfo)
    {
        // Only player damage counts, so other monsters cannot break it.
        if (damageInfo.faction != Faction.Player) return;

        hp -= damageInfo.damage;
        RpcUpdateSkin(hp);
        // Example: maxHp 8 and two hits of 5 leave hp 3, which plays the hurt animation, and then
        // -2, which breaks it.
        if (hp > 0)
        {
            RpcHurt();
        }
        else
        {
            Break();
            RpcBreakFX(damageInfo.forceVector);
        }
    }

    [ClientRpc]
    private void RpcHurt()
    {
        spine.state.SetAnimation(1, "hited", false);
        // Clears track 1 after the hit plays, so track 0 alone drives the pose again.
        spine.state.AddEmptyAnimation(1, 0, 0);
    }

    [ClientRpc]
    private void RpcBreakFX(Vector3 force)
    {
        spine.state.SetAnimation(0, "destory", false);

        // DropGenerator children release their contents, pushed by the force of the killing blow.
        var components = GetComponentsInChildren<DropGenerator>();
        foreach (var c in components)
        {
            c.Generate(force);
        }

        PoolManager.SharedInstance.GetEntity(breakFXPrefab).transform.position = transform.position;
    }

    /// <summary>
    /// Called only from OnDamage and Start on the server. Disabling hurtCollider stops further
    /// hits, and buffs are removed before both collections are cleared.
    /// </summary>
    private void Break()
    {
        isBreak = true;
        hurtCollider.enabled = false;
        foreach (var co in creatures)
        {
            if (co != null)
            {
                co.RemoveBuff(buffs[co]);
            }
        }

        creatures.Clear();
        buffs.Clear();
        RpcBreak();
    }

    [ClientRpc]
    private void RpcBreak()
    {
        zone.SetActive(false);
        particle.Stop();
        StartCoroutine(BoomCoroutine());
    }

    private IEnumerator BoomCoroutine()
    {
        foreach (var shield in shields)
        {
            // Each shield waits a random time between shieldBoomInterval.x and .y, then goes back
            // to the pool with a burst effect at its spot.
            yield return new WaitForSeconds(UnityEngine.Random.Range(shieldBoomInterval.x, shieldBoomInterval.y));

            PoolManager.SharedInstance.PutBackEntity(shield);
            PoolManager.SharedInstance.GetEntity(shieldBoomFXPrefab).transform.position = shield.transform.position;
        }
        shields.Clear();
    }

    [ClientRpc]
    private void RpcUpdateSkin(float hp)
    {
        // Maps hp to a skin index by truncation. With four skins and maxHp 8, hp 8 gives index 3,
        // hp 5 gives 1.875 and so 1, and negative hp clamps to 0.
        var skinName = skinNames[Mathf.Clamp((int)(hp / maxHp * (skinNames.Length - 1)), 0, skinNames.Length - 1)];
        spine.skeleton.SetSkin(skinName);
        spine.skeleton.SetToSetupPose();
    }
    #endregion
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position + offset, range);
        // Also rescales the zone in the editor, so the visual follows range while it is tweaked.
        zone.transform.localScale = range / zoneWidth * Vector3.one;
    }
}
