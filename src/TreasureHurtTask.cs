/*
 * The server spawns a Hurt chest at this object's position once clients are ready, unless saved
 * data shows the room was already visited. The save callback always writes HadLoad as true, so any
 * restored state stops a second chest from being spawned.
 */
using Mirror;
using NorbeVex;
using System.Collections;
using UnityEngine;


public class TreasureHurtTask : MonoBehaviour
{

    bool hadLoad;

    /// <summary>
    /// The callbacks are registered in Awake, which runs before Start reads hadLoad.
    /// </summary>
    private void Awake()
    {
        var source = GetComponent<StorageItem>();
        if (source == null) source = gameObject.AddComponent<StorageItem>();
        source.Setup(() =>
        {
            source.SetData("HadLoad", true);
        }, () =>
        {
            hadLoad = source.GetData("HadLoad");
        });
    }

    IEnumerator Start()
    {

        if (NetworkServer.active == false) yield break;

        yield return new WaitUntil(() => JRNetworkManager.Instance.IsClientsReady);

        if (!hadLoad)
        {
            var lootManager = GameManager.GetManager<LootManager>();
            var chest = lootManager.GenerateChest(ChestType.Hurt);
            lootManager.ShowChest(chest, transform.position);
        }

    }
}
