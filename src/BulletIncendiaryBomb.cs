/*
 * A bomb bullet that never deals hit damage itself. When it ends or penetrates something, it drops
 * a pooled flame trap at its position that carries its damage, force, crit values and effects.
 */
using Mirror;

public class BulletIncendiaryBomb : Bullet
{
    protected override void Awake()
    {
        base.Awake();
        CanDamage = false;
    }

    public override void EndDamage()
    {
        base.EndDamage();
        Explosion();
    }

    public override void OnPenetration(UnityEngine.Collider2D other)
    {
        base.OnPenetration(other);
        Explosion();
    }

    protected void Explosion()
    {
        TrapDamage damage = PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyFlamePool).GetComponent<TrapDamage>();
        // The fire lasts 10 seconds and belongs to no owner (ID -1) and the neutral faction.
        damage.duration = 10f;
        damage.Init(-1, global::Faction.Neutral, this.damage, force, critRate, critMultiple, effectList);

        damage.transform.position = transform.position;
    }

}
