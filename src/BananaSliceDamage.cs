using Mirror;
using UnityEngine;

/// <summary>
/// The part of a banana slice that swallows shots: ranged damage from the other side that reaches
/// it is removed at once, with no end effect. It hurts nothing itself; the slice's touch damage
/// does that.
/// </summary>
public class BananaSliceDamage : DamageObject
{
    protected override bool IsDamageMutex(DamageObject dmg)
    {
        return dmg.category == DamageCategory.Range;
    }

    protected override void DamageMutex(DamageObject dmg)
    {
        NetworkServer.UnSpawn(dmg.gameObject);
        dmg.gameObject.SetActive(false);
    }

    public override void OnTriggerEnter2DInside(Collider2D other)
    {
    }
}
