/*
 * Heals creatures standing in a 2D trigger zone. The server adds each creature whose solid
 * collider enters and removes it on exit. A coroutine started on each enable heals every listed
 * creature once per interval and attaches a pooled follow effect to each, until the accumulated
 * time reaches duration; then the object deactivates itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class AreaHeal : MonoBehaviour
{
    public float healValue;
    public float duration;
    public GameObject healFXPrefab;
    public float interval = 1;

    private float timer;
    private List<CreatureObject> targetList;

    public void Setup(float healValue, float duration)
    {
        this.healValue = healValue;
        this.duration = duration;
    }

    private void OnEnable()
    {
        // A fresh list on each enable, so targets from an earlier run are not carried over.
        targetList = new List<CreatureObject>();
        StartCoroutine(Healing());
    }

    private IEnumerator Healing()
    {
        timer = 0;
        // The tick runs before the check. With interval 1 and duration 3, the timer reads 1, 2 and
        // 3 on three ticks, and the loop ends after the third wait.
        do
        {
            timer += interval;

            foreach (var target in targetList)
            {
                target.HealHp(healValue);
                var fx = PoolManager.SharedInstance.GetEntity(healFXPrefab).GetComponent<FollowTarget>();
                fx.SetTarget(target.transform);
            }

            yield return new WaitForSeconds(interval);
        } while (timer < duration);

        gameObject.SetActive(false);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Only the server records targets, so on clients the list stays empty and the loop heals
        // nothing.
        if(!NetworkServer.active)
        {
            return;
        }

        if(collision.isTrigger)
        {
            return;
        }

        CreatureObject target = collision.GetComponentInChildren<CreatureObject>();
        if (target == null)
        {
            return;
        }
        // A creature is added once for each solid collider that enters, and each exit removes one
        // entry.
        targetList.Add(target);

    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.isTrigger)
        {
            return;
        }

        CreatureObject target = collision.GetComponentInChildren<CreatureObject>();
        if (target == null)
        {
            return;
        }
        targetList.Remove(target);
    }
}
