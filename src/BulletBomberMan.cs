/*
 * A bomb that does no direct damage and does not move. It grows as its timer rises and absorbs
 * damaging objects that touch it, each hit moving the timer closer to the explosion. It explodes
 * through its own explosion prefab instead of the shared AOE key.
 */
using Mirror;
using UnityEngine;

public class BulletBomberMan : BulletBombTimeOut
{
    public GameObject explosion;

    protected override void Awake()
    {
        base.Awake();

        category = DamageCategory.Unknown;
        CanDamage = false;
    }

    /// <summary>
    /// The empty override keeps the bomb in place.
    /// </summary>
    protected override void MoveUpdate()
    {
    }

    protected override void Update()
    {
        base.Update();

        // Scale grows with the timer: at timer 2, each axis is initalScale plus 0.4. Rotation is
        // reset every frame.
        transform.localScale = initalScale + timer * Vector3.one * 0.2f;
        transform.rotation = Quaternion.identity;
    }

    public override void OnTriggerEnter2DInside(Collider2D other)
    {
        base.OnTriggerEnter2DInside(other);

        var receiveDamage = other.GetComponent<DamageObject>();
        if (null != receiveDamage && receiveDamage.CanDamage)
        {
            // Half the hit's damage is added to the timer, which counts up toward duration. With
            // duration 3 and timer 1, a hit of damage 4 brings the timer to 3, so the bomb
            // explodes on the next server update.
            timer += receiveDamage.damage * 0.5f;

            // A ranged hit is ended here, so the projectile is consumed by the bomb.
            if (receiveDamage.category == DamageCategory.Range)
            {
                receiveDamage.EndDamage();
            }
        }
    }

    protected override void Explosion()
    {
        var explosionObject = PoolManager.SharedInstance.GetEntity(explosion);
        explosionObject.transform.position = transform.position;
        var aoe = explosionObject.GetComponent<AOEExplosion>();
        aoe.Init(ID, Faction, damage, force, critRate, critMultiple, effectList);
        aoe.transform.position = transform.position;
        PoolManager.SharedInstance.GetEntity(fxPrefab).transform.position = transform.position;

        RpcExplosionFX();
    }

    [ClientRpc]
    private void RpcExplosionFX()
    {
        if (NetworkServer.active) return;
        PoolManager.SharedInstance.GetEntity(fxPrefab).transform.position = transform.position;
    }
}
