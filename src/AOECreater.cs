using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Explosion placed in a prefab. After Init, Create hits every target within radius of it once,
/// through a pooled AOEExplosion; CreateFX shows the explosion effect (call it on every peer).
/// </summary>
public class AOECreater : MonoBehaviour, IEntityCreater, IFaction
{
    /// <summary>
    /// Which shared explosion effect CreateFX shows; any other value shows fxPrefab instead.
    /// </summary>
    public enum ExplosionFXSize
    {
        S,
        M,
        L,
    }

    public float radius = 2f;
    /// <summary>
    /// Damage used when Init is given none.
    /// </summary>
    public float damage;
    public float force;
    public float critRate;
    public float critMultiple = GlobalConstant.DefaultCritMultiple;
    public ExplosionFXSize explosionFX;
    public GameObject fxPrefab;

    private List<Effect> effectList;

    public int ID { get; private set; }

    public Faction Faction { get; private set; }

    /// <summary>
    /// Sets the values of the next explosion; a null dmg keeps the damage set on the prefab.
    /// </summary>
    public void Init(int ownerID, Faction faction,
        float? dmg = null, float force = 0,
        float critRate = 0, float critMultiple = GlobalConstant.DefaultCritMultiple,
        List<Effect> effectList = null)
    {
        ID = ownerID;
        Faction = faction;
        if (dmg.HasValue)
        {
            damage = dmg.Value;
        }
        this.force = force;
        this.critRate = critRate;
        this.critMultiple = critMultiple;
        this.effectList = effectList;
    }

    /// <summary>
    /// Hits every target within radius of this object now.
    /// </summary>
    public void Create()
    {
        GameObject obj = PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyAOEExplosion);
        obj.transform.position = transform.position;
        AOEExplosion explosion = obj.GetComponent<AOEExplosion>();
        explosion.Init(ID, Faction, damage, force, critRate, critMultiple, effectList);
        explosion.Setup(radius);
        explosion.Explode();
    }

    /// <summary>
    /// Shows the explosion effect of explosionFX here; with another value and no fxPrefab nothing
    /// shows.
    /// </summary>
    public void CreateFX()
    {
        string key = null;
        switch (explosionFX)
        {
            case ExplosionFXSize.S:
                key = GlobalConstant.KeyFXBombBoomS;
                break;
            case ExplosionFXSize.M:
                key = GlobalConstant.KeyFXBombBoomM;
                break;
            case ExplosionFXSize.L:
                key = GlobalConstant.KeyFXBombBoomL;
                break;
        }

        if (key != null)
        {
            PoolManager.SharedInstance.GetEntity(key).transform.position = transform.position;
        }
        else if (fxPrefab != null)
        {
            PoolManager.SharedInstance.GetEntity(fxPrefab).transform.position = transform.position;
        }
    }
}
