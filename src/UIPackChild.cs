using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using NorbeVex;

/// <summary>
/// Base for the areas of the pack screen (sell area, buff slots, player info, inventory). An area
/// is a grid of UIPackItem cells laid out row by row from the top left, ColumnCount per row. It
/// answers UIPack's questions about its cells (can they be highlighted, picked up, receive a
/// chip), moves a cursor inside the grid and reports pointer events by cell index.
/// </summary>
public abstract class UIPackChild : MonoBehaviour
{
    public GameObject itemPrefab;
    /// <summary>
    /// Parent of the cells; the area itself when not set.
    /// </summary>
    public RectTransform itemRoot;
    /// <summary>
    /// Gap between cells, used only when itemRoot has no layout group of its own.
    /// </summary>
    public Vector2 itemSpacing = new Vector2(10f, 10f);

    public event Action<int> OnMouseEnter;
    public event Action<int> OnMouseExit;
    public event Action<int> OnMouseDown;
    public event Action<int, PointerEventData.InputButton> OnMouseUp;

    protected List<UIPackItem> itemList = new List<UIPackItem>();

    public List<UIPackItem> ItemList { get { return itemList; } }

    /// <summary>
    /// Cells per row of the grid.
    /// </summary>
    protected abstract int ColumnCount { get; }

    #region Items

    protected Transform ItemParent { get { return itemRoot != null ? itemRoot : transform; } }

    /// <summary>
    /// Replaces the cells with count new ones made from itemPrefab.
    /// </summary>
    protected void CreateItems(int count)
    {
        ClearItems();
        for (int i = 0; i < count; i++)
        {
            UIPackItem item = Instantiate(itemPrefab, ItemParent).GetComponent<UIPackItem>();
            item.transform.localScale = Vector3.one;
            item.OnEnter += (it) => { int index = itemList.IndexOf(it); if (index != -1) OnMouseEnter?.Invoke(index); };
            item.OnExit += (it) => { int index = itemList.IndexOf(it); if (index != -1) OnMouseExit?.Invoke(index); };
            item.OnDown += (it) => { int index = itemList.IndexOf(it); if (index != -1) OnMouseDown?.Invoke(index); };
            item.OnUp += (it, button) => { int index = itemList.IndexOf(it); if (index != -1) OnMouseUp?.Invoke(index, button); };
            item.SetHighlight(false);
            item.SetSelected(false);
            item.SetLock(false);
            item.SetPrice(-1);
            itemList.Add(item);
        }
        LayoutItems();
    }

    protected void ClearItems()
    {
        foreach (var item in itemList)
        {
            if (item != null) Destroy(item.gameObject);
        }
        itemList.Clear();
    }

    /// <summary>
    /// Places the cells on the grid when no layout group does it: cell i goes to column
    /// i % ColumnCount and row i / ColumnCount, counted from the top-left corner of the parent.
    /// </summary>
    private void LayoutItems()
    {
        if (ItemParent.GetComponent<LayoutGroup>() != null) return;

        int columns = Mathf.Max(1, ColumnCount);
        for (int i = 0; i < itemList.Count; i++)
        {
            RectTransform rt = itemList[i].GetComponent<RectTransform>();
            if (rt == null) continue;
            Vector2 size = rt.sizeDelta;
            int column = i % columns;
            int row = i / columns;
            rt.anchorMin = rt.anchorMax = new Vector2(0f, 1f);
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.anchoredPosition = new Vector2(size.x / 2f + column * (size.x + itemSpacing.x),
                -(size.y / 2f + row * (size.y + itemSpacing.y)));
        }
    }

    protected bool IsInRange(int index)
    {
        return index >= 0 && index < itemList.Count;
    }

    #endregion

    #region Players

    /// <summary>
    /// The character of a pack screen player: online only the local one (index 0) exists; in local
    /// play it is the creature of that player in LogicManager.
    /// </summary>
    protected static PlayerObject GetPlayer(int playerIndex)
    {
        if (JRNetworkManager.Instance != null && !JRNetworkManager.Instance.IsSinglePlayer)
        {
            return playerIndex == 0 && ClientManager.Instance != null ? ClientManager.Instance.player : null;
        }

        LogicManager logicManager = GameManager.GetManager<LogicManager>();
        List<SCPlayer> players = logicManager != null ? logicManager.GetPlayers() : null;
        if (players == null || playerIndex < 0 || playerIndex >= players.Count) return null;
        return players[playerIndex].creature;
    }

    #endregion

    #region Questions from UIPack

    /// <summary>
    /// Any visible cell can carry the cursor; -1 and other out-of-range values cannot.
    /// </summary>
    public virtual bool CanHighlight(int index)
    {
        return IsInRange(index) && itemList[index].gameObject.activeSelf;
    }

    /// <summary>
    /// Only a cell holding a chip can be picked up.
    /// </summary>
    public virtual bool CanSelectIndex(int index)
    {
        return CanHighlight(index) && GetBuff(index) != null;
    }

    /// <summary>
    /// Whether a held chip may be dropped on this cell.
    /// </summary>
    public virtual bool CanPutIndex(int index)
    {
        return false;
    }

    public virtual BuffAddWeaponBuff GetBuff(int index)
    {
        return null;
    }

    public virtual void AddBuff(BuffAddWeaponBuff buff, int index)
    {
    }

    public virtual void RemoveBuff(BuffAddWeaponBuff buff)
    {
    }

    /// <summary>
    /// Action for a cell that cannot be picked up, run when the player confirms on it.
    /// </summary>
    public virtual void Submit(UIPack pack, int playerIndex, int index)
    {
    }

    #endregion

    #region Highlight and selection

    public virtual void HighlightIndex(int index)
    {
        if (IsInRange(index)) itemList[index].SetHighlight(true);
    }

    public virtual void CancelHighlight(int index)
    {
        if (IsInRange(index)) itemList[index].SetHighlight(false);
    }

    public virtual void SelectItem(int index)
    {
        if (IsInRange(index)) itemList[index].SetSelected(true);
    }

    public virtual void CancelSelectItem(int index)
    {
        if (IsInRange(index)) itemList[index].SetSelected(false);
    }

    #endregion

    #region Cursor movement

    /// <summary>
    /// One step left or right inside the row; -1 when the step would leave the row (or the index
    /// is not a cell), so UIPack hands the cursor to the neighbouring area.
    /// </summary>
    public virtual int HorizontalMove(int index, bool isPositive)
    {
        if (!IsInRange(index)) return -1;
        int columns = Mathf.Max(1, ColumnCount);
        int column = index % columns;
        if (isPositive)
        {
            return column + 1 < columns && index + 1 < itemList.Count ? index + 1 : -1;
        }
        return column > 0 ? index - 1 : -1;
    }

    /// <summary>
    /// One row up (positive) or down; -1 when there is no row there.
    /// </summary>
    public virtual int VerticalMove(int index, bool isPositive)
    {
        if (!IsInRange(index)) return -1;
        int columns = Mathf.Max(1, ColumnCount);
        int next = isPositive ? index - columns : index + columns;
        return next >= 0 && next < itemList.Count ? next : -1;
    }

    /// <summary>
    /// Cell nearest to a world position where the cursor enters this area, skipping cells that
    /// cannot be highlighted and the cells the other player highlights (highIndex) or holds
    /// (selectIndex). A far-away point picks the cell at that edge or corner. Ties go to the lower
    /// index; -1 when no cell is free.
    /// </summary>
    public virtual int MoveIn(Vector3 pos, int highIndex, int selectIndex)
    {
        int best = -1;
        float bestDistance = float.MaxValue;
        for (int i = 0; i < itemList.Count; i++)
        {
            if (i == highIndex || i == selectIndex || !CanHighlight(i)) continue;
            Vector3 itemPos = itemList[i].transform.position;
            float distance = ((Vector2)itemPos - (Vector2)pos).sqrMagnitude;
            if (distance < bestDistance)
            {
                bestDistance = distance;
                best = i;
            }
        }
        return best;
    }

    #endregion
}
