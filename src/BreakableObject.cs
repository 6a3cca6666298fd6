/*
 * Gives a networked object hit points that the server lowers until the object breaks. The server
 * waits for clients to be ready, plus an optional delay, before accepting damage. Unless isUnSave
 * is set, it also registers save and load callbacks on a StorageItem. Breaking plays particles,
 * sound, drops and remains on the server and, through RPCs, on remote clients. It also runs any
 * child entity creator, raises OnBreak, then deactivates and unspawns the object. Loading either
 * rebuilds the broken state on clients or replays the lost HP as damage.
 */
using System;
using System.Collections;
using Mirror;
using SimpleJSON;
using UnityEngine;

public class BreakableObject : NetworkBehaviour, IDamageable
{
    /// <summary>
    /// Lowered by each hit; at 0 or below the object breaks once.
    /// </summary>
    public float HP;
    public float lowHP; //低于此值HP显示特殊表现
    public GameObject lowHPParticle; //低于血量时的粒子效果

    public GameObject breakParticle; //破坏特效
    public SoundMod breakSound; //破坏音效

    /// <summary>
    /// Seconds the server waits after clients are ready before accepting damage and setting up
    /// storage.
    /// </summary>
    public float delayDuration; //延迟自启动时长

    /// <summary>
    /// Set only by server-side Start or by loading; until then OnDamage ignores hits.
    /// </summary>
    bool hadInit = false;

    public bool isBreak; //记录破坏状态
    /// <summary>
    /// When true, no StorageItem callbacks are registered, so HP and break state are not saved.
    /// </summary>
    public bool isUnSave;

    protected StorageItem storageItem;
    bool isNetwork;

    public event Action OnBreak;

    protected virtual void Awake()
    {
        // Without a NetworkIdentity the object only logs a warning, and later damage and breaking
        // return early.
        isNetwork = GetComponent<NetworkIdentity>() != null;
        if (!isNetwork)
        {
            Debug.LogWarning("未添加NetworkIdentity");
            return;
        }
    }

    protected virtual IEnumerator Start()
    {
        if (NetworkServer.active)
        {
            yield return new WaitUntil(() => JRNetworkManager.Instance.IsClientsReady);

            if (delayDuration > 0)
            {
                yield return new WaitForSeconds(delayDuration);
            }

            hadInit = true;

            if (!isUnSave)
            {
                // Reuses an existing StorageItem or adds one, then registers the save and load
                // callbacks.
                storageItem = GetComponent<StorageItem>();
                if (storageItem == null)
                {
                    storageItem = gameObject.AddComponent<StorageItem>();
                }


                storageItem.Setup(OnSerializeItem, OnDeserializeItem);
            }
        }
    }

    #region Interface

    public virtual void OnDamage(DamageInfo damageInfo)
    {
        if (!isNetwork)
        {
            return;
        }

        if (!hadInit) return;

        HP -= damageInfo.damage;

        // isBreak stops an already broken object from breaking again. Otherwise, with lowHP 30 and
        // HP 50, a 25-damage hit leaves 25 and sends RpcLowHp, and every later hit sends it again;
        // lowHP 0 turns this off.
        if (HP <= 0 && !isBreak)
        {
            Breaking(damageInfo.forceVector);
        }
        else
        {
            if (lowHP > 0 && HP < lowHP)
            {
                RpcLowHp();
            }
        }
    }

    [ClientRpc]
    void RpcLowHp()
    {
        Animator animator = GetComponent<Animator>();
        if (animator != null) animator.enabled = true;
        if (lowHPParticle != null) lowHPParticle.SetActive(true);
    }

    public virtual void Breaking(Vector2 force)
    {
        if (!isNetwork)
        {
            return;
        }

        // Set before effects and listeners run; deactivation and unspawning come last.
        isBreak = true;

        this.HandleInteraction(force);

        if (OnBreak != null)
        {
            OnBreak();
        }

        gameObject.SetActive(false);
        NetworkServer.UnSpawn(gameObject);
    }

    #endregion

    protected void HandleInteraction(Vector2 force)
    {
        // Remote clients replay the effects through this RPC, which the host skips because it runs
        // them directly below.
        if (NetworkServer.active)
        {
            RpcHandleInteraction(force);
        }

        HandleInteractionFunction(force);

        // Searches inactive children too. A DamageEmitter also emits particles and an AOECreater
        // creates its effect, each mirrored to clients by RPC.
        IEntityCreater ec = GetComponentInChildren<IEntityCreater>(true);
        if (ec != null)
        {
            ec.Create();

            if (ec is DamageEmitter)
            {
                Vector3 pos = (ec as DamageEmitter).transform.position;
                (ec as DamageEmitter).EmitParticle((pos));

                RpcEmitParticle(pos);
            }

            if (ec is AOECreater)
            {
                (ec as AOECreater).CreateFX();

                RpcAoeCreateFX();
            }
        }
    }

    [ClientRpc]
    void RpcHandleInteraction(Vector2 force)
    {
        if (NetworkServer.active)
        {
            return;
        }

        HandleInteractionFunction(force);
    }

    protected void HandleInteractionFunction(Vector2 force)
    {
        if (breakParticle != null)
        {
            var breakParticleGo = PoolManager.SharedInstance.GetEntity(breakParticle);
            breakParticleGo.transform.position = this.transform.position;
        }

        if (breakSound != null)
        {
            breakSound.Play();
        }

        // Drop generators on this object receive the break force; remain generators here and in
        // children receive its local rotation.
        DropGenerator[] dropGenerators = GetComponents<DropGenerator>();

        for (int i = 0; i < dropGenerators.Length; i++)
        {
            dropGenerators[i].Generate(force);
        }

        RemainGenerator[] remainGenerators = GetComponentsInChildren<RemainGenerator>();
        for (int i = 0; i < remainGenerators.Length; i++)
        {
            remainGenerators[i].Generate(transform.localRotation);
        }
    }

    [ClientRpc]
    void RpcEmitParticle(Vector3 pos)
    {
        (GetComponentInChildren<IEntityCreater>(true) as DamageEmitter).EmitParticle((pos));
    }

    [ClientRpc]
    void RpcAoeCreateFX()
    {
        if (NetworkServer.active)
        {
            return;
        }

        (GetComponentInChildren<IEntityCreater>(true) as AOECreater).CreateFX();
    }

    #region Storage

    public virtual void OnSerializeItem()
    {
        if (lowHPParticle != null)
        {
            storageItem.SetData("lowHPParticleActive", lowHPParticle.activeInHierarchy);
        }

        storageItem.SetData("HP", HP);
        storageItem.SetData("isBreak", isBreak);
    }

    public virtual void OnDeserializeItem()
    {
        // Loading counts as initialization, so damage is accepted even before Start finishes
        // waiting.
        hadInit = true;

        if ((bool)storageItem.GetData("isBreak"))
        {
            this.isBreak = true;

            RpcDeserialzeItem();
        }
        else
        {
            DamageInfo damageInfo = new DamageInfo();
            // Replays saved damage: with HP 100 on the object and 40 saved, a 60-damage hit brings
            // HP to 40 and may trigger the low-HP effect.
            damageInfo.damage = HP - (float)storageItem.GetData("HP");
            if (damageInfo.damage != 0)
            {
                OnDamage(damageInfo);
            }
        }
    }

    [ClientRpc]
    private void RpcDeserialzeItem()
    {
        // Rebuilds a saved broken state on clients: drops with zero force, only ResidueGenerator
        // remains, then the object is hidden.
        DropGenerator[] dropGenerators = GetComponents<DropGenerator>();
        for (int i = 0; i < dropGenerators.Length; i++)
        {
            dropGenerators[i].Generate((Vector2)Vector3.zero);
        }

        RemainGenerator[] remainGenerators = GetComponentsInChildren<RemainGenerator>();
        for (int i = 0; i < remainGenerators.Length; i++)
        {
            if (remainGenerators[i] is ResidueGenerator)
            {
                remainGenerators[i].Generate(transform.localRotation);
            }
        }

        gameObject.SetActive(false);
    }

    #endregion


}
