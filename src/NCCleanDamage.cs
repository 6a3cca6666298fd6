/*
 * Implements a charged "cleanse" skill that shows its particles while active and absorbs ranged
 * damage objects it touches. Each absorbed object is stored, unspawned and hidden, and clients
 * play an absorb sound. When the view hides, each stored object is fired back out from this
 * position as a player-faction bullet carrying the damage captured when the charge began. Contact
 * damage is forced to 0.1 before every trigger, which is why the real damage is captured in
 * BeginView.
 */
using Mirror;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 年糕的【净化】
/// </summary>
public class NCCleanDamage : ChargeDamage
{
    public GameObject particle;
    public GameObject clean;
    public GameObject fireParticle;
    public AudioSource fireAudioSource;
    public AudioSource mutexAudioSource;
    public List<GameObject> bullets = new List<GameObject>();

    /// <summary>
    /// The damage value copied at BeginView, before trigger handling overwrites damage with 0.1.
    /// </summary>
    private float cleanDamage;
    protected override void Awake()
    {
        base.Awake();
        particle.SetActive(false);
        clean.SetActive(false);
    }

    protected override void BeginView()
    {
        particle.SetActive(true);
        clean.SetActive(true);
        cleanDamage = damage;
    }

    protected override void HideView()
    {
        particle.SetActive(false);
        clean.SetActive(false);
        // The release particle and sound play only if at least one bullet was absorbed.
        if (bullets.Count != 0)
        {
            if (fireParticle != null)
            {
                // 播放特效
                PoolManager.SharedInstance.GetEntity(fireParticle).transform.position = transform.position;
            }
            if (fireAudioSource != null)
            {
                // 播放音效
                fireAudioSource.Play();
            }
        }
        for (int i = 0; i < bullets.Count; i++)
        {
            // 激活子弹
            var bullet = PoolManager.SharedInstance.GetEntity(bullets[i]);
            bullet.transform.position = transform.position;
            // The first bullet flies straight ahead and each later one gets a random spread of up
            // to 20 degrees either way.
            if (i == 0)
            {
                bullet.transform.rotation = Quaternion.Euler(0, 0, 0) * transform.rotation;
            }
            else
            {
                bullet.transform.rotation = Quaternion.Euler(0, 0, Random.Range(-20f, 20f)) * transform.rotation;
            }
            var b = bullet.GetComponent<Bullet>();
            // Every released bullet is Faction.Player, with speed 10 and range 20.
            b.Init(ID, Faction.Player, cleanDamage, force, critRate, critMultiple, effectList);
            b.Setup(10f, 20f);
        }
        // Clearing the list stops a later charge from firing these objects again.
        bullets.Clear();
    }

    protected override void UpdateView()
    {

    }

    protected override bool IsDamageMutex(DamageObject dmg)
    {
        // 吸收子弹
        if (dmg.category == DamageCategory.Range)
        {
            return true;
        }

        return false;
    }

    protected override void DamageMutex(DamageObject dmg)
    {
        bullets.Add(dmg.gameObject);
        NetworkServer.UnSpawn(dmg.gameObject);
        dmg.gameObject.SetActive(false);
        RpcPlaySource();
    }

    [ClientRpc]
    private void RpcPlaySource()
    {
        if (mutexAudioSource != null)
        {
            mutexAudioSource.Play();
        }
    }

    public override void OnTriggerEnter2DInside(Collider2D other)
    {
        // Damage is set to 0.1 before each contact hit.
        damage = 0.1f;
        base.OnTriggerEnter2DInside(other);
    }
}
