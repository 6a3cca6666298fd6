/*
 * Picks which child room to show, on the server only, and mirrors that choice to every client.
 * Awake restores a saved index through StorageItem or picks one from the current room's category.
 * Start waits for all clients to be ready and then sends the index in an RPC that leaves only that
 * room active.
 */
using NorbeVex;
using UnityEngine;
using Mirror;
using System.Collections;

public class NpcOrChestRoom:NetworkBehaviour
{
        public GameObject[] rooms;
        private int index = -1;

        private void Awake()
        {
                if(!NetworkServer.active) return;

                // The first callback saves index under "Index" and the second restores it, falling
                // back to -1 when no value is stored.
                StorageItem storageItem = GetComponent<StorageItem>();
                if (storageItem == null) storageItem = gameObject.AddComponent<StorageItem>();
                storageItem.Setup(() => {
                        storageItem.SetData("Index", this.index);
                }, () => {
                        this.index = storageItem.GetData("Index") != null ? storageItem.GetData("Index").AsInt : -1;
                });

                // An index of -1 means nothing was restored, so a fresh choice is made from the
                // level's current room.
                if(index == -1)
                {
                        RoomNode room = GameManager.GetManager<LevelManager>().CurrentRoom;
                        if(room != null)
                        {
                                if(room.type == RoomCategory.NPC)
                                {
                                        index = 0;
                                        return;
                                }
                                else if(room.type == RoomCategory.Chest)
                                {
                                        // Chest rooms use a coin flip between entries 1 and 2, so
                                        // rooms needs at least three entries.
                                        index = Random.Range(0f, 1f) < 0.5f ? 1 : 2; 
                                }
                        }
                }
        }

        IEnumerator Start()
        {
                if(!NetworkServer.active) yield break;
                // The RPC is held back until the clients report ready, so that they receive the
                // choice.
                yield return new WaitUntil(() => JRNetworkManager.Instance.IsClientsReady);
                RpcSetActive(index);
        }
        [ClientRpc]
        private void RpcSetActive(int index)
        {
                // After these loops the only active room is rooms[index].
                for(int i = 0; i < rooms.Length; i++)
                        rooms[i].SetActive(true);
                for(int i = 0; i < rooms.Length; i++)
                        rooms[i].SetActive(false);
                rooms[index].SetActive(true);
        }
}
