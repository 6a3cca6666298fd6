/*
 * Gives a continued-attack pet a server-side chance to drop a Candy item whenever a room-unlock
 * event fires. The listener is added in Awake and removed in OnDestroy.
 */
using Mirror;
using NorbeVex;
using UnityEngine;

public class HedgehogPet : ContinuedAttackFollowPet
{
    public float dropCandyProbability = 0.2f;
    
    protected override void Awake()
    {
        base.Awake();
        EventDispatcher.Instance.AddListener<UnlockRoomEvent>(OnUnlockRoom);
    }
    
    protected override void OnDestroy()
    {
        base.OnDestroy();
        EventDispatcher.Instance.RemoveListener<UnlockRoomEvent>(OnUnlockRoom);
    }
    
    private void OnUnlockRoom(UnlockRoomEvent e)
    {
        if (!NetworkServer.active)
            return;
        
        // With the default 0.2, roughly one unlock in five produces candy; inactive or
        // uninitialised pets never drop.
        if (gameObject.activeInHierarchy && IsInit && UnityEngine.Random.Range(0f, 1f) < dropCandyProbability)
        {
            GameObject go = GameManager.GetManager<LootManager>().GenerateItem("Candy", true);
            Vector3 endPos = transform.position + GlobalFunction.GetRandomOffset(1, 3);
            // The item is generated and its end point chosen on the server, so every client places
            // it at the same spot.
            RpcDrop(go, transform.position, endPos);
        }
    }
    
    [ClientRpc]
    private void RpcDrop(GameObject go, Vector3 startPos, Vector3 endPos)
    {
        GlobalFunction.DropSomeThing(go, endPos);
    }
}
