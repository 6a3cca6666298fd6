using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using NorbeVex;

/// <summary>
/// Map tab of the UITab window: the rooms of the current level map on a grid by room position,
/// with the corridors between them. Which rooms and corridors show, and how, is up to
/// UIMapRoomItem and UIMapCorridorItem (explored state, current room, rooms already entered).
/// While the window exists it follows the level: MapRepaintEvent redraws everything, MapUpdateEvent
/// refreshes the states and the current room, MapCloseEvent closes the window and clears it.
/// </summary>
public class UIMapBig : UITabBase
{
    /// <summary>
    /// Parent of the drawn rooms and corridors; its centre is the centre of the view.
    /// </summary>
    public RectTransform mapContent;
    public GameObject roomItemPrefab;
    public GameObject corridorItemPrefab;
    /// <summary>
    /// Distance between the centres of two neighbouring rooms; a corridor sits halfway.
    /// </summary>
    public Vector2 roomSpacing = new Vector2(160f, 120f);
    /// <summary>
    /// Shown in place of the rooms when the level map is lost (LevelMap.IsLock).
    /// </summary>
    public GameObject lostMapGO;

    /// <summary>
    /// Remaining time to reach the timed relic room, placed over that room.
    /// </summary>
    [Header("MonumentTime")]
    public GameObject monumentTimeGO;
    public Text monumentTimeText;
    /// <summary>
    /// Where the time sits, in the local space of the MonumentTime room item.
    /// </summary>
    public Vector3 monumentTimeOffset = new Vector3(0f, 60f, 0f);

    private LevelMap map;
    private RoomNode currentRoom;
    private MonumentTimeTask task;
    private readonly Dictionary<Vector3Int, UIMapRoomItem> roomItems = new Dictionary<Vector3Int, UIMapRoomItem>();
    private readonly List<UIMapCorridorItem> corridorItems = new List<UIMapCorridorItem>();

    public override void Init()
    {
        base.Init();
        EventDispatcher.Instance.AddListener<MapRepaintEvent>(OnMapRepaint);
        EventDispatcher.Instance.AddListener<MapUpdateEvent>(OnMapUpdate);
        EventDispatcher.Instance.AddListener<MapCloseEvent>(OnMapClose);
    }

    private void OnDestroy()
    {
        EventDispatcher.Instance.RemoveListener<MapRepaintEvent>(OnMapRepaint);
        EventDispatcher.Instance.RemoveListener<MapUpdateEvent>(OnMapUpdate);
        EventDispatcher.Instance.RemoveListener<MapCloseEvent>(OnMapClose);
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        if (ClientManager.Instance != null && ClientManager.Instance.player != null)
            ClientManager.Instance.player.CmdPlayerStatusChange(PlayerObject.PlayerStatus.Map);

        // Drawn afresh on each opening, so changes missed while closed are shown too.
        LevelManager levelManager = GameManager.GetManager<LevelManager>();
        if (levelManager != null)
        {
            Repaint(levelManager.Map, levelManager.MonumentTimeTask);
            Refresh(levelManager.Map, levelManager.CurrentRoom);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if (ClientManager.Instance != null && ClientManager.Instance.player != null)
            ClientManager.Instance.player.CmdPlayerStatusChange(PlayerObject.PlayerStatus.Idle);
    }

    private void Update()
    {
        UpdateMonumentTime();
    }

    public override void OnUICancel()
    {
        base.OnUICancel();
        Close();
    }

    #region Events

    private void OnMapRepaint(MapRepaintEvent e)
    {
        Repaint(e.map, e.task);
        Refresh(e.map, currentRoom);
    }

    private void OnMapUpdate(MapUpdateEvent e)
    {
        Refresh(e.map, e.currentRoom);
    }

    private void OnMapClose(MapCloseEvent e)
    {
        if (gameObject.activeSelf)
        {
            Close();
        }
        Clear();
        map = null;
        currentRoom = null;
        task = null;
    }

    #endregion

    #region Drawing

    /// <summary>
    /// Throws away the drawn items and draws every non-virtual room of the map, and every corridor
    /// between two of them. Corridors come first so rooms are drawn over them.
    /// </summary>
    private void Repaint(LevelMap newMap, MonumentTimeTask newTask)
    {
        Clear();
        map = newMap;
        task = newTask;
        if (map == null) return;

        foreach (Corridor corridor in map.corridors.Values)
        {
            if (!IsDrawnCorridor(corridor)) continue;
            UIMapCorridorItem item = Instantiate(corridorItemPrefab, mapContent).GetComponent<UIMapCorridorItem>();
            item.transform.localScale = Vector3.one;
            item.GetComponent<RectTransform>().anchoredPosition = GridToPosition(corridor.pos);
            item.Init(corridor);
            corridorItems.Add(item);
        }

        foreach (RoomNode node in map.nodes.Values)
        {
            if (node.IsVirtual) continue;
            UIMapRoomItem item = Instantiate(roomItemPrefab, mapContent).GetComponent<UIMapRoomItem>();
            item.transform.localScale = Vector3.one;
            item.GetComponent<RectTransform>().anchoredPosition = GridToPosition(node.pos);
            item.Init(node, true);
            roomItems.Add(node.pos, item);
        }
    }

    /// <summary>
    /// Updates every drawn room and corridor, marks the current room, and centres the visible part
    /// of the map. A lost map hides the rooms and shows lostMapGO.
    /// </summary>
    private void Refresh(LevelMap newMap, RoomNode newCurrentRoom)
    {
        currentRoom = newCurrentRoom;
        // A map that was never painted (an update without a repaint) is drawn first.
        if (newMap != null && newMap != map)
        {
            Repaint(newMap, task);
        }

        bool isLost = map != null && map.IsLock;
        lostMapGO.SetActive(isLost);
        mapContent.gameObject.SetActive(map != null && !isLost);
        if (map == null) return;

        foreach (UIMapCorridorItem item in corridorItems)
        {
            item.UpdateInfo();
        }
        foreach (UIMapRoomItem item in roomItems.Values)
        {
            item.UpdateInfo(currentRoom != null && item.node.pos == currentRoom.pos);
        }

        CenterMap();
        UpdateMonumentTime();
    }

    private void Clear()
    {
        foreach (UIMapCorridorItem item in corridorItems)
        {
            if (item != null) Destroy(item.gameObject);
        }
        corridorItems.Clear();
        foreach (UIMapRoomItem item in roomItems.Values)
        {
            if (item != null) Destroy(item.gameObject);
        }
        roomItems.Clear();
    }

    /// <summary>
    /// A corridor joins the two rooms half a step away from it on its axis; it is drawn only when
    /// both rooms are real (the exits to virtual rooms lead off the map).
    /// </summary>
    private bool IsDrawnCorridor(Corridor corridor)
    {
        Vector3 half = corridor.dir == CorridorDirection.LeftRight ? new Vector3(0.5f, 0f, 0f) : new Vector3(0f, 0.5f, 0f);
        RoomNode first = map.GetNode(ToGrid(corridor.pos - half));
        RoomNode second = map.GetNode(ToGrid(corridor.pos + half));
        return first != null && second != null && !first.IsVirtual && !second.IsVirtual;
    }

    private static Vector3Int ToGrid(Vector3 pos)
    {
        return new Vector3Int(Mathf.RoundToInt(pos.x), Mathf.RoundToInt(pos.y), Mathf.RoundToInt(pos.z));
    }

    private Vector2 GridToPosition(Vector3 gridPos)
    {
        return new Vector2(gridPos.x * roomSpacing.x, gridPos.y * roomSpacing.y);
    }

    /// <summary>
    /// Moves the content so the middle of the shown rooms' bounds is at the centre of the view.
    /// </summary>
    private void CenterMap()
    {
        bool any = false;
        Vector2 min = Vector2.zero, max = Vector2.zero;
        foreach (UIMapRoomItem item in roomItems.Values)
        {
            if (!item.gameObject.activeSelf) continue;
            Vector2 pos = GridToPosition(item.node.pos);
            if (!any)
            {
                min = max = pos;
                any = true;
            }
            else
            {
                min = Vector2.Min(min, pos);
                max = Vector2.Max(max, pos);
            }
        }
        mapContent.anchoredPosition = any ? -(min + max) / 2f : Vector2.zero;
    }

    #endregion

    #region MonumentTime

    /// <summary>
    /// Shows the remaining time ("m:ss", never below 0:00) over the MonumentTime room while the
    /// task runs; hidden with no task, once it is over, or when the room is not shown.
    /// </summary>
    private void UpdateMonumentTime()
    {
        UIMapRoomItem roomItem = null;
        if (task != null && !task.IsOver && map != null && !map.IsLock)
        {
            foreach (UIMapRoomItem item in roomItems.Values)
            {
                if (item.node.type == RoomCategory.MonumentTime && item.gameObject.activeSelf)
                {
                    roomItem = item;
                    break;
                }
            }
        }

        monumentTimeGO.SetActive(roomItem != null);
        if (roomItem == null) return;

        monumentTimeGO.transform.position = roomItem.transform.TransformPoint(monumentTimeOffset);
        monumentTimeText.text = GlobalFunction.TimeToStringShort(Mathf.Max(0f, task.RemainTime));
    }

    #endregion
}
