/*
 * Gives a player-faction pet a jumping bite on a cooldown. It arms its DamageObject with scaled
 * damage, faces a point ahead of the target and tweens there only when that point is close.
 */
using DG.Tweening;
using UnityEngine;

public class HoundPet : CreatureObject
{
    public float attackCoolDown = 2;
    public float damage = 2f;
    public DamageObject damageEntity;
    private float lastAttackTime;

    protected override void Awake()
    {
        base.Awake();
        Faction = Faction.Player;
    }

    public override bool CanAttack()
    {
        return lastAttackTime + attackCoolDown < Time.time;
    }

    public override void Attack()
    {
        if (target == null)
            return;

        lastAttackTime = Time.time;
        IPetAttackable component = target.GetComponentInParent<IPetAttackable>();
        if (component == null)
            return;
    
        // Damage is damage times DamageMultiple; with the default 2 and a multiple of 1.5, the
        // bite deals 3.
        damageEntity.Init(ID, Faction, damage * DamageMultiple, 0, 0, 2);
        
        // 跳咬
        Vector3 endPos = component.Transform.position + component.Velocity * 0.4f;
        // The landing point leads the target by its velocity times 0.4, matching the 0.4-second
        // tween below.
        FlipX(endPos - transform.position);

        // A squared distance under 4 means within 2 units; farther targets get only the animation,
        // with no lunge.
        if (((Vector2)(endPos - transform.position)).sqrMagnitude < 4)
        {
            transform.DOMove(endPos, 0.4f).SetEase(Ease.InSine);
        }
        
        PlayAnimation(1, "bite_jump").TimeScale = 1.5f;
    }
}
