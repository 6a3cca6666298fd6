using Mirror;
using UnityEngine;

/// <summary>
/// Boborot's shield bubble. It deals no damage; ranged damage from the other side that reaches it
/// ends there and takes its damage off the shield's hp. The shield breaks when hp runs out or
/// when its duration has passed.
/// </summary>
public class BoborotShieldDamage : DamageObject
{
    private float hp;
    private float duration;
    private float timer;

    /// <summary>
    /// Gives the shield hp and a life of duration seconds from now.
    /// </summary>
    public void Setup(float hp, float duration)
    {
        this.hp = hp;
        this.duration = duration;
        timer = 0;
    }

    protected override void Update()
    {
        base.Update();
        if (!NetworkServer.active)
        {
            return;
        }
        timer += Time.deltaTime;
        if (timer > duration)
        {
            Break();
        }
    }

    protected override bool IsDamageMutex(DamageObject dmg)
    {
        return dmg.category == DamageCategory.Range;
    }

    /// <summary>
    /// A shield of 10 hp stops a 4 damage bullet with 6 left, and breaks on the next 6 or more.
    /// </summary>
    protected override void DamageMutex(DamageObject dmg)
    {
        hp -= dmg.damage;
        base.DamageMutex(dmg);
        if (hp <= 0)
        {
            Break();
        }
    }

    // The bubble touches creatures without hurting them.
    public override void OnTriggerEnter2DInside(Collider2D other)
    {
    }

    private void Break()
    {
        NetworkServer.UnSpawn(gameObject);
        gameObject.SetActive(false);
    }
}
