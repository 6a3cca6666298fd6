/*
 * On activation, spawns a networked bomb at this item's position and launches it in the direction
 * given in data, at a speed scaled by the given ratio. Each client also throws a local fragment in
 * the opposite direction.
 */
using System.Collections;
using UnityEngine;
using Mirror;

public class BombItem : SkillItem
{
    public GameObject bombPrefab;
    public GameObject dropfragment; 

    public override void Active(HumanoidObject caster, Hashtable data = null)
    {
        base.Active(caster, data);

        // data must hold a Vector2 under Direction and a float under SpeedRatio. A missing key or
        // a different type throws on these casts.
        Vector2 fireDirection = (Vector2)data["Direction"];
        float speedRatio = (float)data["SpeedRatio"];

        GameObject obj = Instantiate(bombPrefab);
        DropObject script = obj.GetComponent<DropObject>();
        script.transform.position = transform.position;
        NetworkServer.Spawn(script.gameObject);

        // Minimum and maximum speed are equal, so the bomb's speed is fixed: a ratio of 1.5 gives
        // 0.3.
        script.speedMin = script.speedMax = 0.2f * speedRatio;

        script.SetDirection(fireDirection);

        RpcSpawnFragment(fireDirection);
    }

    [ClientRpc]
    private void RpcSpawnFragment(Vector2 fireDirection)
    {
        GameObject o = Instantiate(dropfragment);
        o.transform.position = transform.position;
        o.GetComponent<DropObject>().SetDirection(-fireDirection);
    }
}
