/*
 * A breakable mushroom that grows through stages when hit and breaks at the last one, then
 * regrows. period selects which bombPeriod object is shown. Each hit below stage 3 calls
 * RpcGrowUp; a hit at stage 3 breaks it, and Recovery then resets it to stage 0 and grows it back
 * to stage 1 after 10 seconds. isGrowing blocks damage and aiming while a grow tween or a recovery
 * is running.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Mirror;

public class BombMushroom : BreakableObject, IAimable
{
    public GameObject[] bombPeriod;
    public AudioClip recoverySound;
    bool isGrowing;
    int period;

    public bool CanAim
    {
        get
        {
            // 正在生长就不瞄了
            if (isGrowing) return false;

            // 扫描周围敌人 友方中立
            Collider2D[] allobjs = Physics2D.OverlapCircleAll(transform.position, 2.5f, 1 << LayerMask.NameToLayer("Enemy") | 1 << LayerMask.NameToLayer("Neutral") | 1 << LayerMask.NameToLayer("Player"));
            List<CreatureObject> creatures = new List<CreatureObject>();

            // 如果玩家在攻击范围内 则玩家应该去躲避这个炸弹 所以不瞄准
            foreach (var hit in allobjs)
            {


                var obj = hit.GetComponentInParent<CreatureObject>();
                if (obj != null && obj.isAlive)
                {
                    creatures.Add(obj);
                }

            }
            foreach (var creature in creatures)
            {

                // Any living player inside the 2.5-unit radius vetoes aiming before enemies are
                // even considered.
                if (creature.isAlive && creature is PlayerObject) return false;

            }
            foreach (var creature in creatures)
            {


                // Otherwise, any living nearby creature whose faction is not Player makes the
                // mushroom aimable.
                if (creature.isAlive && creature.Faction != Faction.Player) return true;

            }


            return false;
        }
    }

    public Vector3 AimPos => transform.position + Vector3.up * 0.6f;

    public float AimPriority => 0;

    void Start()
    {
        period = 1;
        ActivePeriod(1);
        isGrowing = false;
    }
    public override void OnDamage(DamageInfo damageInfo)
    {
        if (isGrowing) return;
        // Starting from period 1, two hits grow it to 3 and the third hit breaks it.
        if (this.period < 3)
        {
            RpcGrowUp();
        }
        else
        {
            Breaking(damageInfo.forceVector);
        }
    }
    public override void Breaking(Vector2 force)
    {
        HandleInteraction(force);
        StartCoroutine(Recovery());
    }
    IEnumerator Recovery()
    {
        RpcRecovery();
        isGrowing = true;
        yield return new WaitForSeconds(10);
        isGrowing = false;
        RpcGrowUp();
    }
    [ClientRpc]
    void RpcRecovery()
    {
        this.period = 0;
        ActivePeriod(0);
    }
    [ClientRpc]
    void RpcGrowUp()
    {
        SFXManager.SharedInstance.PlaySound(recoverySound,false);
        GrowUp();
    }
    void GrowUp()
    {
        this.period++;
        isGrowing = true;
        // The stage swap happens at the squash point of a 0.24-second scale pulse, and isGrowing
        // clears only once the pulse ends.
        Sequence s = DOTween.Sequence();
        s.Append(transform.DOScale(0.8f, 0.08f));
        s.AppendCallback(() =>
        {
            ActivePeriod(this.period);
        });
        s.Append(transform.DOScale(1.2f, 0.08f));
        s.Append(transform.DOScale(1f, 0.08f));
        s.AppendCallback(() =>
        {
            isGrowing = false;
        });
        s.Play();
    }
    void ActivePeriod(int index)
    {
        for (int i = 0; i < bombPeriod.Length; i++)
        {
            bombPeriod[i].SetActive(false);
        }
        // Any index above 3 shows the last stage object.
        bombPeriod[index > 3 ? 3 : index].SetActive(true);
    }
}
