/*
 * Instantiates residue at this position, world scale and given rotation. If the prefab has a
 * NetworkIdentity, only the server creates it and then spawns it to clients.
 */
using Mirror;
using UnityEngine;

public class ResidueGenerator : RemainGenerator {
    public GameObject residue;

    public override void Generate(Quaternion rotation) {
        bool isNetwork = residue.GetComponent<NetworkIdentity>() != null;
        if (isNetwork && !NetworkServer.active) {
            return;
        }
        var go = Instantiate(residue);
        go.transform.position = transform.position;
        go.transform.localScale = transform.lossyScale;
        go.transform.rotation = rotation;
        if (isNetwork) {
           NetworkServer.Spawn(go);
        }
    }
}
