/*
 * Turns the target neutral for effectDuration seconds and keeps the buff for a further cool-down.
 * OnCast saves the faction and layer, then moves the target, its DamageEmitters and its
 * DamageObjects to Neutral. Heal restores them once, guarded by hadHeal, either when
 * effectDuration passes in Update or on removal or death.
 */
using UnityEngine;


/// <summary>
/// 魅惑卷轴，持续effectDuration秒变成中立
/// </summary>
public class BuffEnchant : Buff
{
    private Faction originalFaction;
    protected bool hadHeal;
    protected float effectDuration;
    private int preLayer;

    public BuffEnchant(float effectDuration, float coolDown)
    {
        isUnique = true;
        // With effectDuration 5 and coolDown 10, the target is neutral for about 5 seconds and the
        // buff stays on for 15 seconds.
        duration = effectDuration + coolDown;
        this.effectDuration = effectDuration;
        fxName = GlobalConstant.KeyFXEnchant;
    }

    /// <summary>
    /// Reapplying has no effect: the time and state already running are kept.
    /// </summary>
    public override void Merge(Buff sameBuff)
    {
    }
    protected override bool IsBuffValid(CreatureObject target)
    {
        if (target.IsIgnoreForceBuff || target.CanNotBeHurt)
        {
            return false;
        }
        return base.IsBuffValid(target);
    }
    public override bool OnCast(CreatureObject target)
    {
        if (!base.OnCast(target))
        {
            return false;
        }
        originalFaction = target.Faction;
        target.Faction = Faction.Neutral;
        preLayer = target.gameObject.layer;
        target.gameObject.layer = LayerMask.NameToLayer("Neutral");
        // While neutral, the target aims at the Enemy and Neutral layers, and its current target
        // is dropped so it picks a new one.
        target.targetLayerMask = 1 << LayerMask.NameToLayer("Enemy") | 1 << LayerMask.NameToLayer("Neutral");
        target.target = null;
        DamageEmitter[] emitters = target.gameObject.GetComponentsInChildren<DamageEmitter>();
        foreach (var em in emitters)
        {
            em.Faction = Faction.Neutral;
        }

        DamageObject[] dos = target.gameObject.GetComponentsInChildren<DamageObject>();
        foreach (var em in dos)
        {
            em.Faction = Faction.Neutral;
        }
        return true;
    }

    public override void Update(float time)
    {
        base.Update(time);
        if (durationTimer > effectDuration && !hadHeal)
        {
            Heal();
        }
    }

    public override void BeforeKilled()
    {
        base.BeforeKilled();
        // On death the state is restored by calling OnRemoveInside directly, which also runs the
        // base removal.
        OnRemoveInside();
    }

    public override void OnRemoveInside()
    {
        base.OnRemoveInside();
        if (!hadHeal)
        {
            Heal();
        }
    }

    private void Heal()
    {
        hadHeal = true;
        target.Faction = originalFaction;
        target.gameObject.layer = preLayer;
        // The target mask is set to the Player and Neutral layers here, not restored from a saved
        // value, while the faction and layer come back from the saved fields.
        target.targetLayerMask = 1 << LayerMask.NameToLayer("Player") | 1 << LayerMask.NameToLayer("Neutral");
        target.target = null;

        DamageEmitter[] emitters = target.gameObject.GetComponentsInChildren<DamageEmitter>();
        foreach (var em in emitters)
        {
            em.Faction = originalFaction;
        }

        DamageObject[] dos = target.gameObject.GetComponentsInChildren<DamageObject>();
        foreach (var em in dos)
        {
            em.Faction = originalFaction;
        }
        HideFX();
    }

}
