using UnityEngine;

/// <summary>
/// Shadow summoned by SummonShadowItem: a player-side creature that fights for its master and
/// disappears duration seconds after Init. Init takes the ID its damage is credited to.
/// </summary>
public class TokoroaReflectionObject : CreatureObject
{
    /// <summary>
    /// Lifetime in seconds, counted from Init; 0 or less lasts until killed.
    /// </summary>
    public float duration;

    private float initTime;

    protected override void Awake()
    {
        base.Awake();
        Faction = Faction.Player;
    }

    public override void Init(int? id = null)
    {
        base.Init(id);
        initTime = Time.time;
    }

    protected override void UpdateLogic()
    {
        base.UpdateLogic();
        // The isAlive check keeps TryDead from running again on later frames.
        if (isAlive && duration > 0 && Time.time - initTime > duration)
        {
            TryDead(false);
        }
    }
}
