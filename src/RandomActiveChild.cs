/*
 * Activates one of several child objects, chosen by the index taken from rates, and keeps that
 * choice in StorageItem. Only the server sends the result to clients, once they are all ready.
 */
using NorbeVex;
using UnityEngine;
using Mirror;
using System.Collections;

public class RandomActiveChild:NetworkBehaviour
{
        public GameObject[] rooms;
        public float[] rates;
        private int index = -1;

        private void Awake()
        {
                // Unlike the NPC/chest variant, Awake does no server check, so clients also pick
                // an index, but only the server's value is sent.
                StorageItem storageItem = GetComponent<StorageItem>();
                if (storageItem == null) storageItem = gameObject.AddComponent<StorageItem>();
                storageItem.Setup(() => {
                        storageItem.SetData("Index", this.index);
                }, () => {
                        this.index = storageItem.GetData("Index") != null ? storageItem.GetData("Index").AsInt : -1;
                });

                if(index == -1)
                {
                        // The result is used directly as an index into rooms, so rates must line
                        // up with rooms one entry for one.
                        index = GlobalFunction.Choose(rates);
                }
        }

        IEnumerator Start()
        {
                if(!NetworkServer.active) yield break;
                yield return new WaitUntil(() => JRNetworkManager.Instance.IsClientsReady);
                RpcInit(index);
        }
        [ClientRpc]
        private void RpcInit(int index)
        {
                for(int i = 0; i < rooms.Length; i++)
                        rooms[i].SetActive(true);
                for(int i = 0; i < rooms.Length; i++)
                        rooms[i].SetActive(false);
                // Whatever the earlier state, each room ends inactive except this one.
                rooms[index].SetActive(true);
        }
}
