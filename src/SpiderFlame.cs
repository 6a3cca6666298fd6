/*
 * A mushroom that bursts into flame when a player hits it. Burn damage runs for 1.5 s after a 0.25
 * s lead, then the mushroom shrinks and cannot be hit for 10 s before growing back.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Mirror;
using NorbeVex;
using UnityEngine;

public class SpiderFlame : NetworkBehaviour, IDamageable
{
    public Transform mushroom;
    public SwitchDamage flame;
    private ParticleSystem particle;
    private Collider2D area;
    private bool isFiring = false;

    void Awake()
    {
        particle = flame.GetComponent<ParticleSystem>();
        area = GetComponent<Collider2D>();

        flame.attribute = DamageAttribute.Fire;
    }

    public void OnDamage(DamageInfo damageInfo)
    {
        //獻祭燃燒
        if (damageInfo.faction != Faction.Player)
        {
            return;
        }

        if (isFiring == false)
        {
            var effects = new List<Effect>()
            {
                new EffectDOTBurn(0, 2)
            };

            // Owner 0 and the Neutral faction, with a burn damage-over-time effect attached.
            flame.Init(0, Faction.Neutral, flame.damage, 0f, 0f, 2f, effects);

            RpcFire();
        }
    }

    [ClientRpc]
    private void RpcFire()
    {
        if (isFiring)
        {
            return;
        }

        StartCoroutine(Firing());
    }

    IEnumerator Firing()
    {
        isFiring = true;

        particle.Play();
        yield return new WaitForSeconds(0.25f);

        flame.SwitchOn();
        yield return new WaitForSeconds(1.5f);

        flame.SwitchOff();
        particle.Stop();

        //傘縮掉自己
        mushroom.DOScale(0.1f, 1f);
        // The collider is off, so no hits can retrigger the flame while the mushroom is shrunk.
        area.enabled = false;   //不可被攻擊

        yield return new WaitForSeconds(10f);

        mushroom.DOScale(1, 1f);
        area.enabled = true;

        // Only now can another player hit start a new burst.
        isFiring = false;
    }
}
