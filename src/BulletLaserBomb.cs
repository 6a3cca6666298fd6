/*
 * When the dropped bomb explodes, it spawns count networked lasers radiating from its position
 * plus one residue area at half damage. Every spawned object carries the bomb's owner, faction and
 * hit stats.
 */
using Mirror;
using UnityEngine;

public class BulletLaserBomb : BulletDropBomb
{
    public GameObject laserPrefab;
    public GameObject residueDamagePrefab;
    public int count = 5;

    protected override void Explosion()
    {
        for (int i = 0; i < count; i++)
        {
            // Lasers are spaced 360/count degrees apart, each jittered by ±45°; with count 5 they
            // are 72° apart, so neighbouring beams can cross.
            float angleOffset = 360f / count;
            GameObject laserObj0 = PoolManager.SharedInstance.GetEntity(laserPrefab);
            laserObj0.GetComponent<DamageObject>().Init(ID, Faction, damage, force, critRate, critMultiple, effectList);
            laserObj0.transform.position = transform.position;
            laserObj0.transform.rotation = Quaternion.Euler(0f, 0f, angleOffset * i + Random.Range(-45f, 45f));
            NetworkServer.Spawn(laserObj0);
        }

        GameObject residueObj = PoolManager.SharedInstance.GetEntity(residueDamagePrefab);
        residueObj.GetComponent<DamageObject>().Init(ID, Faction, damage / 2f, force, critRate, critMultiple, effectList);
        residueObj.transform.position = transform.position;
        NetworkServer.Spawn(residueObj);
    }
}
