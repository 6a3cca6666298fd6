/*
 * Adds to the base melee hit: a refracting bullet with this attacker's ID whose distance is over 2
 * is hidden, and a particle spawns at the bat.
 */
using Mirror;
using UnityEngine;

public class PPbatMeleeDamage : MeleeDamage
{
    public GameObject ppBatParticle;
    public override void OnTriggerEnter2DInside(Collider2D other)
    {
        base.OnTriggerEnter2DInside(other);
        var bullet = other.GetComponent<BulletRefraction>();
        if (bullet != null && bullet.ID == ID)
        {
            if (bullet.distance > 2)
            {
                // 销毁
                bullet.gameObject.SetActive(false);
                // 生成特效
                if (ppBatParticle != null)
                {
                    PoolManager.SharedInstance.GetEntity(ppBatParticle).transform.position = transform.position;
                }
            }
        }
    }
}
