/*
 * Implements a charged drill dash. BeginView locks the owner's normal movement under a named key,
 * plays the run animation and moves the shield onto the owner. UpdateView drives the owner along
 * its facing at speed 16 and, once shieldDuration has passed, shows the shield and makes the owner
 * unhittable. HideView releases both locks under the same key and returns the shield to this
 * object.
 */
using UnityEngine;

public class PortableDrillDamage : ChargeDamage
{
    public GameObject particle;
    public GameObject shield;
    public float shieldDuration = 1;
    float lastBeginTime;
    float offsetY;
    protected override void BeginView()
    {
        particle.SetActive(true);
        lastBeginTime = Time.time;
        if (owner != null)
        {
            shield.transform.SetParent(owner.transform);
            // The shield's height above the owner's root is the owner's centre height plus 0.2.
            offsetY = owner.Center.position.y - owner.transform.position.y + 0.2f;
            owner.SetCanNotMove("PortableDrillDamage");
            owner.PlayAnimation(0, "run", true);
        }
    }

    protected override void UpdateView()
    {
        if (owner != null)
        {
            Vector3 dir = owner.faceDirection.normalized;
            owner.body2D.velocity = dir * 16;
        }
        // With shieldDuration 1, the shield and invulnerability begin one second after BeginView,
        // and both are reapplied every frame after that.
        if (lastBeginTime + shieldDuration < Time.time)
        {
            shield.SetActive(true);
            if (owner != null)
            {
                owner.SetCanNotBeHurt("PortableDrillDamage");
                shield.transform.position = owner.transform.position + Vector3.up * offsetY;
                shield.transform.rotation = this.transform.rotation;
            }
        }
    }

    protected override void HideView()
    {
        particle.SetActive(false);
        shield.SetActive(false);
        if (owner != null)
        {
            owner.SetCanMove("PortableDrillDamage");
            owner.SetCanBeHurt("PortableDrillDamage");
            // The shield goes back under this object only when an owner exists.
            shield.transform.SetParent(transform);
        }
    }

    protected override bool IsDamageMutex(DamageObject dmg)
    {
        // 反弹子弹
        if (dmg.category == DamageCategory.Range)
        {
            return true;
        }

        return false;
    }
}
