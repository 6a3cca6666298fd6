/*
 * Damage object for traps that damages only the solid colliders of creatures that can be hurt.
 * When duration is above zero, the server removes the trap from the network and deactivates it
 * once that many seconds have passed since it was enabled.
 */
using UnityEngine;
using Mirror;

public class TrapDamage : DamageObject
{
    public float duration = 0f;
    float timer;

    #region life cycle
    protected override void OnEnable()
    {
        base.OnEnable();
        // Reset on every enable so that a reused object gets its full duration again.
        timer = 0f;
    }

    protected override void Update()
    {
        base.Update();
        if (!NetworkServer.active)
        {
            return;
        }

        //持续伤害会持续一段时间
        if (duration == 0)
        {
            return;
        }

        timer += Time.deltaTime;
        if (timer > duration)
        {
            NetworkServer.UnSpawn(gameObject);
            gameObject.SetActive(false);
        }
    }
    #endregion

    public override void OnTriggerEnter2DInside(Collider2D other)
    {
        //死亡和无敌时会免疫陷阱     
        if (!IsTrapValid(other) || !CanTrigger(other))
        {
            return;
        }

        DetectDamage(other);
    }


    protected bool IsTrapValid(Collider2D other)
    {
        if (other.isTrigger)
        {
            return false;
        }

        CreatureObject creature = other.GetComponent<CreatureObject>();
        if (creature == null || creature.CanNotBeHurt)
        {
            return false;
        }

        return true;
    }
}
