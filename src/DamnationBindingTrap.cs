/*
 * Room trap that the server keeps with probability onRatio. While the room is locked, it throws a
 * binding trap ahead of a player every interval seconds. Lock and unlock room events toggle
 * isLock, and Update counts time only while it is set.
 */
using Mirror;
using NorbeVex;
using UnityEngine;

public class DamnationBindingTrap : MonoBehaviour
{
    [Range(0, 1)]
    public float onRatio = 1;
    public GameObject bindingTrapPrefab;
    public float interval = 7;
    public float distance = 3;
    public Vector2 offset = new Vector2(0, 1);

    float timer;
    bool isLock = false;

    private void Awake()
    {
        if (!NetworkServer.active)
        {
            return;
        }
        // Random.Range(0, 1f) can return 1, so onRatio 1 always keeps the trap.
        if (Random.Range(0, 1f) > onRatio)
        {
            gameObject.SetActive(false);
            return;
        }
        EventDispatcher.Instance.AddListener<LockRoomEvent>(OnLockRoom);
        EventDispatcher.Instance.AddListener<UnlockRoomEvent>(OnUnlockRoom);
    }

    private void OnDestroy()
    {
        EventDispatcher.Instance.RemoveListener<LockRoomEvent>(OnLockRoom);
        EventDispatcher.Instance.RemoveListener<UnlockRoomEvent>(OnUnlockRoom);
    }

    void OnLockRoom(LockRoomEvent e)
    {
        if (!NetworkServer.active)
        {
            return;
        }
        isLock = true;
    }

    void OnUnlockRoom(UnlockRoomEvent e)
    {
        if (!NetworkServer.active)
        {
            return;
        }
        isLock = false;
    }

    private void Update()
    {
        if (!NetworkServer.active)
        {
            return;
        }
        if (!isLock)
        {
            return;
        }
        timer += Time.deltaTime;
        if (timer > interval)
        {
            timer = 0;
            foreach (var item in GameManager.GetManager<LogicManager>().GetPlayers())
            {
                if (item.creature.isAlive)
                {
                    var go = PoolManager.SharedInstance.GetEntity(bindingTrapPrefab);
                    // The trap lands distance units along the player's movement plus a random
                    // offset; a standing player has zero velocity, so only the offset applies.
                    go.transform.position = item.creature.transform.position + (Vector3)item.creature.velocity.normalized * distance + GlobalFunction.GetRandomOffset(offset.x, offset.y);
                    NetworkServer.Spawn(go);
                    // Only the first living player returned gets a trap in each cycle.
                    break;
                }
            }
        }
    }
}
