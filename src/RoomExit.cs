/*
 * Room exit door. At runtime it builds a row of blocking wall prefabs and a trigger-only obstacle
 * child, registers with the level manager, and saves a lockdown flag through a StorageItem. On the
 * server, Open, Close, SetCover and Lockdown pass state to clients through RPCs. These switch the
 * exit between a passable trigger on the Trigger layer and a solid collider on Terrain, animate
 * the blocks, and show or hide a pooled smoke hint. On the server, the first player-controlled,
 * non-trigger collider staying in the exit raises one ExitRoomEvent with the exit's side. Static
 * helpers convert between sides, inward unit steps and opposite sides.
 */
using System.Collections.Generic;
using DG.Tweening;
using Mirror;
using NorbeVex;
using UnityEngine;

[ExecuteInEditMode]
public class RoomExit : NetworkBehaviour
{
    public enum Location
    {
        None = 0, // 不能更改值，由于进出门的方向校验
        
        /// <summary>
        /// Each side has its own power of two: Bottom 1, Top 2, Right 4, Left 8. Up and Down are
        /// aliases with the values of Top and Bottom.
        /// </summary>
        Top = 2,
        Right = 4,
        Bottom = 1,
        Left = 8,
        Up = Top,
        Down = Bottom
    }

    /// <summary>
    /// Number of wall blocks laid across the opening.
    /// </summary>
    public int length = 2;

    public Location exitLocation = Location.Top;

    public Transform mapCover;

    public Transform mapLight;

    /// <summary>
    /// 到暴风雨上锁
    /// </summary>
    private bool isLockdown;

    public Vector3 TowardPos {
        // Point 3 units into the room from the exit; a Top exit gives position plus (0, -3, 0).
        get { return transform.position + (Vector3) GetInDirection(exitLocation) * 3f; }
    }

    private BoxCollider2D exitCollider;

    /// <summary>
    /// World size of one wall block. tileSize, half of it, shifts rows of odd or even length.
    /// </summary>
    private const float blockSize = 1.28f;
    private const float tileSize = 0.64f;
    private List<GameObject> blocks;

    private void Awake()
    {
        exitCollider = GetComponent<BoxCollider2D>();
        // The collider is cached in edit mode too, but the obstacle, the blocks and registration
        // are made only in play mode.
        if (!Application.isPlaying) {
            return;
        }
        
        GameObject child = new GameObject("Obstacle");
        child.layer = LayerMask.NameToLayer("Obstacle");
        child.transform.SetParent(transform);
        child.transform.position = transform.position;
        // 给他造成最开始的断绝感
        BoxCollider2D childCollider = child.AddComponent<BoxCollider2D>();
        childCollider.isTrigger = true;
        childCollider.offset = exitCollider.offset;
        childCollider.size = exitCollider.size;

        blocks = new List<GameObject>();
        // Blocks are spaced 1.28 apart and indexed from -mid. For a Top exit of length 2, offsets
        // -1 and 0 give x shifts of -0.64 and +0.64, each lowered by 0.64.
        int mid = length / 2;
        int isOdd = length % 2;
        for (int i = 0; i < length; i++)
        {
            int offset = i - mid;
            Vector3 pos = transform.position;
            switch (exitLocation) {
                case Location.Left:
                case Location.Right:
                    float y = blockSize * offset - tileSize * isOdd;
                    pos.y += y;
                    break;
                case Location.Top:
                case Location.Bottom:
                    float x = blockSize * offset + tileSize * (1 - isOdd);
                    pos.x += x;
                    pos.y -= tileSize;
                    break;
            }

            GameObject blockGo = GameObject.Instantiate(Resources.Load<GameObject>("Prefab/blockwall"));
            blockGo.transform.SetParent(transform);
            blockGo.transform.position = pos;
            blocks.Add(blockGo);
        }

        // The door's own sprite is hidden at runtime and the block prefabs show the exit instead.
        GetComponent<SpriteRenderer>().enabled = false;

        StorageItem storageItem = GetComponent<StorageItem>();
        if (storageItem == null) storageItem = gameObject.AddComponent<StorageItem>();
        // On save it writes the current lockdown flag. On load it calls Lockdown again when the
        // stored flag is true, which also closes the door.
        storageItem.Setup(() =>
        {
            storageItem.SetData("Lockdown", isLockdown);
        }, ()=>
        {
            if (storageItem.GetData("Lockdown") == true)
            {
                Lockdown();
            }
        });

        // OnDestroy removes this registration again.
        GameManager.GetManager<LevelManager>().AddRoomExit(this);
    }

    void Start()
    {
        hasPlayerEntered = false;
    }

    private void OnDestroy()
    {
        if (!Application.isPlaying) {
            return;
        }

        GameManager.GetManager<LevelManager>().RemoveRoomExit(this);
        // A smoke hint still held is deactivated and released.
        if (outTip != null) {
            outTip.SetActive(false);
            outTip = null;
        }
    }

    public void SetCover(bool isValid)
    {
        RpcSetCover(isValid);
        // Disabling the component makes Open and Close ignore later calls, since both check
        // isActiveAndEnabled.
        enabled = isValid;
    }

    [ClientRpc]
    void RpcSetCover(bool isValid)
    {
        if (isValid) {
            mapCover.gameObject.SetActive(false);
            mapLight.gameObject.SetActive(true);
            ShowOutTip();
        } else {
            // An invalid exit becomes solid terrain under its cover. A valid one only reveals the
            // light and hint; the trigger state is left for Open to set.
            exitCollider.isTrigger = false;
            gameObject.layer = LayerMask.NameToLayer("Terrain");
            mapCover.gameObject.SetActive(true);
            mapLight.gameObject.SetActive(false);
            HideOutTip();
        }
    }

    public void HideTrigger(bool isHide)
    {
        // Only the collider is toggled; the layer and trigger state stay as they are.
        exitCollider.enabled = !isHide;
    }

    public void Open()
    {
        // Once locked down the exit cannot be opened, and nothing in this class sets isLockdown
        // back to false.
        if (!isActiveAndEnabled || isLockdown) {
            return;
        }
        RpcOpen();
    }

    [ClientRpc]
    private void RpcOpen()
    {
        gameObject.layer = LayerMask.NameToLayer("Trigger");
        exitCollider.isTrigger = true;
        for (int i = 0; i < blocks.Count; i++)
        {
            blocks[i].GetComponent<Animator>().SetBool("IsLock", false);
        }
        ShowOutTip();
    }

    public void Close()
    {
        if (!isActiveAndEnabled) {
            return;
        }
        RpcClose();
    }

    [ClientRpc]
    private void RpcClose()
    {
        gameObject.layer = LayerMask.NameToLayer("Terrain");
        exitCollider.isTrigger = false;
        for (int i = 0; i < blocks.Count; i++)
        {
            blocks[i].GetComponent<Animator>().SetBool("IsLock", true);
        }
        HideOutTip();
    }

    GameObject outTip;
    void ShowOutTip()
    {
        if (PoolManager.SharedInstance == null) {
            return;
        }

        // The hint is fetched once and reused until HideOutTip releases it.
        if (outTip == null) {
            outTip = PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyRoomExitSmoke);
        }

        // The rotation turns the hint's right axis toward the exit side, so Top at 90 degrees
        // points up. The position then steps 1.5 units back along it, into the room. None leaves
        // the rotation unchanged.
        switch (exitLocation) {
            case Location.Top:
                outTip.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
                break;
            case Location.Bottom:
                outTip.transform.rotation = Quaternion.Euler(0f, 0f, 270f);
                break;
            case Location.Right:
                outTip.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
                break;
            case Location.Left:
                outTip.transform.rotation = Quaternion.Euler(0f, 0f, 180f);
                break;
        }

        outTip.transform.position = transform.position + outTip.transform.right * -1.5f;
    }

    void HideOutTip()
    {
        if (outTip != null) {
            outTip.SetActive(false);
            outTip = null;
        }
    }

    /// <summary>
    /// 上锁
    /// </summary>
    public void Lockdown()
    {
        isLockdown = true;
        Close();
    }

    public static Location GetContraryDirection(Location exitLocation)
    {
        // None maps to itself.
        switch (exitLocation) {
            case Location.Bottom:
                return Location.Top;
            case Location.Top:
                return Location.Bottom;
            case Location.Left:
                return Location.Right;
            case Location.Right:
                return Location.Left;
        }

        return exitLocation;
    }

    public static Vector3Int GetInDirection(Location exitLocation)
    {
        // Unit step pointing into the room from an exit on that side: Top gives (0,-1,0) and None
        // gives zero.
        Vector3Int inDir = Vector3Int.zero;
        switch (exitLocation) {
            case Location.Top:
                inDir.y = -1;
                break;
            case Location.Right:
                inDir.x = -1;
                break;
            case Location.Bottom:
                inDir.y = 1;
                break;
            case Location.Left:
                inDir.x = 1;
                break;
        }

        return inDir;
    }

    public static Vector3Int GetContraryInDirection(Location exitLocation)
    {
        return GetInDirection(exitLocation) * -1;
    }

    public static Location GetLocationByDirection(Vector3Int dir)
    {
        // Only nonzero vectors along one axis map to a side. (0,3,0) gives Top, while (1,1,0) or
        // zero give None. This matches GetContraryInDirection, not GetInDirection.
        if ((dir.x != 0 && dir.y != 0) || (dir.x == 0 && dir.y == 0)) {
            return Location.None;
        }

        if (dir.x > 0) {
            return Location.Right;
        } else if (dir.x < 0) {
            return Location.Left;
        } else if (dir.y > 0) {
            return Location.Top;
        } else if (dir.y < 0) {
            return Location.Bottom;
        }

        return Location.None;
    }

    private bool hasPlayerEntered;

    void OnTriggerStay2D(Collider2D other)
    {
        // No exit is raised while scene storage is loading.
        if(SceneStorageManager.SharedInstance.IsLoading)
        {
            return;
        }
        
        if (!NetworkServer.active) {
            return;
        }

        // Trigger colliders and objects with no PlayerController beneath them are ignored.
        // hasPlayerEntered limits the event to once per exit.
        if (other.isTrigger || other.GetComponentInChildren<PlayerController>() == null || hasPlayerEntered) {
            return;
        }

        hasPlayerEntered = true;
        EventDispatcher.Instance.Raise(new ExitRoomEvent(exitLocation));
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawSphere(TowardPos, 0.1f);
    }
}

/// <summary>
/// Event carrying the side of the room the player left through.
/// </summary>
public class ExitRoomEvent : NorbeVex.Event
{
    public RoomExit.Location exitLocation;

    public ExitRoomEvent(RoomExit.Location exitLocation)
    {
        this.exitLocation = exitLocation;
    }
}
