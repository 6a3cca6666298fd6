/*
 * Runs on the server only: it waits until every client is ready, asks the level manager for a
 * monument time task, and tells all clients to show either the shop or the task object.
 */
using System.Collections;
using Mirror;
using NorbeVex;
using UnityEngine;

/// <summary>
/// 如果存在商店则是商店，如果存在任务则是任务
/// </summary>
public class MonumentRoom : NetworkBehaviour
{
    public GameObject shop;

    public GameObject timeTask;

    IEnumerator Start()
    {
        if (!NetworkServer.active)
        {
            yield break;
        }
        yield return new WaitUntil(() => { return JRNetworkManager.Instance.IsClientsReady; });
        var task = GameManager.GetManager<LevelManager>().GetMonumentTimeTask();
        // A null task means a shop room, so no task gives RpcInit(true), leaving shop active and
        // timeTask inactive.
        RpcInit(task == null);
    }

    [ClientRpc]
    void RpcInit(bool isShop)
    {
        shop.SetActive(true);
        timeTask.SetActive(true);

        shop.SetActive(isShop);
        timeTask.SetActive(!isShop);
    }
}
