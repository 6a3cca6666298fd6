/*
 * Damage emitter that, after the base emit, runs a coroutine laying out thorn damage objects along
 * a line. Every interval seconds it spawns three thorns, one on the line and two to its sides,
 * moves one step further along the direction and plays the optional sound. Each thorn is taken
 * from the pool, spawned on the network and initialised with this emitter's damage values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ThronEmitter : DamageEmitter
{
    public float range;//总范围    -->（ range / width ）个生长周期
    public float offset = 3;//从自身出生的位置偏移量
    public float interval = 0.08f;//尖刺喷射间隔

    public SoundMod thronSoundMod;
   
    int width = 2;//两个Thorn的间距

    public override void Emit(Vector2? direction = null)
    {
        base.Emit(direction);
        StartCoroutine(EmitCoroutine(direction));
    }

    IEnumerator EmitCoroutine(Vector2? direction = null)
    {
        if (direction == null)
        {
            direction = transform.rotation * Vector3.right;
        }

        var dir = (Vector3)direction;
        var centerPos = transform.position + (Vector3)direction.Value.normalized * offset;

        //直线扩张，每次喷射三根
        for (int i = 0; i < range / width; i++)
        {
            SpawnThorn(centerPos, dir * i);
            SpawnThorn(centerPos, dir * i + Quaternion.Euler(0, 0, 90) * dir * 0.5f);
            SpawnThorn(centerPos, dir * i + Quaternion.Euler(0, 0, -90) * dir * 0.5f);

            if (thronSoundMod != null)
            {
                thronSoundMod.Play();
            }

            yield return new WaitForSeconds(interval);
        }
    }

    void SpawnThorn(Vector3 pos, Vector3 offset)
    {
        var bpos = pos + offset * width;
        GameObject damageGameObject = PoolManager.SharedInstance.GetEntity(damageEntity);        
        damageGameObject.transform.position = bpos + Quaternion.Euler(0, 0, Random.Range(0, 360)) * Vector3.right * 0.1f;
        Mirror.NetworkServer.Spawn(damageGameObject);

        DamageObject damageObject = damageGameObject.GetComponent<DamageObject>();
        damageObject.Init(ID, Faction, damage, 0, critRate, critMultiple, effectList);
    }
}
