/*
 * Hides its object on all clients with the chance given by possibility. The outcome is kept across
 * room reloads through a StorageItem. Awake registers save and restore callbacks. Start runs only
 * on the server: it waits until clients are ready, rolls only if no saved value was restored, and
 * sends the result by RPC.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class ProbablyHide : NetworkBehaviour
{
    [Range(0f, 1f)]
    public float possibility = 0.5f;

    /// <summary>
    /// Null means no outcome yet. Awake's restore callback can fill it before Start runs.
    /// </summary>
    private bool? isHide;

    private void Awake() {
        StorageItem sItem = GetComponent<StorageItem>();
        if (sItem == null) {
            sItem = gameObject.AddComponent<StorageItem>();
        }
        sItem.Setup (()=> {
            sItem.SetData("IsHide", isHide);

        },()=>{
            isHide = (bool)sItem.GetData("IsHide");
        });
    }

    IEnumerator Start()
    {
        if (!NetworkServer.active)
        {
            yield break;
        }

        yield return new WaitUntil(() => {return JRNetworkManager.Instance.IsClientsReady;});


        if (isHide == null) {
            // With possibility 0.5, a roll of 0.3 hides the object and a roll of 0.7 shows it. A
            // possibility of 0 never hides it.
            isHide = Random.Range(0f, 1f) < possibility;
        }

        RpcHide(!(bool)isHide);
    }

    [ClientRpc]
    private void RpcHide(bool isShow)
    {
        gameObject.SetActive(isShow);
    }
}
