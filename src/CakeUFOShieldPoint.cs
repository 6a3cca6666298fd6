/*
 * On the server only, spawns shieldCount shields as children of this object, then has each client
 * parent every shield here and place it on a ring.
 */
using Mirror;

using UnityEngine;

public class CakeUFOShieldPoint : NetworkBehaviour
{
    public float shieldPosOffset = 2;
    public int shieldCount = 6;
    public GameObject ufoShieldPrefab;

    void Start()
    {
        if (!NetworkServer.active)
        {
            return;
        }
        for (var i = 0; i < shieldCount; ++i)
        {
            var shield = Instantiate(ufoShieldPrefab, transform);
            NetworkServer.Spawn(shield);
            // Angles step evenly: with 6 shields, shield 2 sits at 120 degrees, shieldPosOffset
            // units out along the rotated right axis.
            RpcSetParent(shield, Quaternion.Euler(0, 0, 360f / shieldCount * i) * Vector3.right * shieldPosOffset);
        }
    }

    [ClientRpc]
    void RpcSetParent(GameObject shield, Vector3 localPosition)
    {
        shield.transform.SetParent(transform);
        shield.transform.localPosition = localPosition;
    }
}
