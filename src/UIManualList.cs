using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using NorbeVex;

/// <summary>
/// One page of the compendium: a scrolling grid of entries (weapons, common enemies, or leaders and
/// bosses) with one selected entry, whose details the manual's panel shows. The grid fills rows
/// left to right; how many entries fit in a row is measured from the scroll view's width.
/// </summary>
public class UIManualList : MonoBehaviour {
    public enum Category {
        Weapon,
        Enemy,
        Boss,
    }

    public Category category;
    public GameObject itemPrefab;
    /// <summary>
    /// The visible window of the scroll view.
    /// </summary>
    public RectTransform viewport;
    /// <summary>
    /// Holds the entries; moved up and down to scroll.
    /// </summary>
    public RectTransform content;
    /// <summary>
    /// Frame put on the selected entry.
    /// </summary>
    public RectTransform highlight;

    [HideInInspector]
    public int index;
    [HideInInspector]
    public List<UIManualListItem> itemList = new List<UIManualListItem>();

    UIManual manual;
    /// <summary>
    /// Entries per row, from the last GetScrollviewWidth.
    /// </summary>
    int lineCount = 1;

    /// <summary>
    /// Builds one entry per config row of this page's category: every weapon, the Normal enemies,
    /// or the Leader and Boss enemies.
    /// </summary>
    public void Create(UIManual manual) {
        this.manual = manual;
        foreach (var item in itemList) {
            if (item != null) Destroy(item.gameObject);
        }
        itemList.Clear();

        Config config = GameManager.GetManager<DataManager>().config;
        if (category == Category.Weapon) {
            foreach (WeaponDefine weapon in config.Weapon) {
                CreateItem().weapon = weapon;
            }
        } else {
            foreach (EnemyDefine enemy in config.Enemy) {
                bool isBoss = enemy.EnemyCategory == EnemyCategory.Leader || enemy.EnemyCategory == EnemyCategory.Boss;
                if (isBoss == (category == Category.Boss)) {
                    CreateItem().enemy = enemy;
                }
            }
        }
        index = 0;
    }

    UIManualListItem CreateItem() {
        UIManualListItem item = Instantiate(itemPrefab, content).GetComponent<UIManualListItem>();
        item.transform.localScale = Vector3.one;
        item.Setup(this);
        itemList.Add(item);
        return item;
    }

    string GetKey(UIManualListItem item) {
        if (category == Category.Weapon) {
            return item.weapon != null ? item.weapon.Key : null;
        }
        return item.enemy != null ? item.enemy.Key : null;
    }

    /// <summary>
    /// Reloads every entry's picture and unlock state, keeping the selection.
    /// </summary>
    public void Refresh() {
        DataManager dataManager = GameManager.GetManager<DataManager>();
        foreach (UIManualListItem item in itemList) {
            string key = GetKey(item);
            item.SetSprite(key != null ? dataManager.GetSpriteByKey(key) : null);
            item.IsUnlocked = key != null && dataManager.IsManualItemUnlock(key);
        }
        index = Mathf.Clamp(index, 0, Mathf.Max(0, itemList.Count - 1));
        UpdateSelection();
    }

    /// <summary>
    /// Measures the scroll view once the layout has run and works out how many entries fit in a
    /// row: (width - horizontal padding + spacing) / (cell width + spacing), at least 1.
    /// </summary>
    public float GetScrollviewWidth() {
        float width = viewport.rect.width;
        GridLayoutGroup grid = content.GetComponent<GridLayoutGroup>();
        float step = grid.cellSize.x + grid.spacing.x;
        lineCount = Mathf.Max(1, Mathf.FloorToInt((width - grid.padding.horizontal + grid.spacing.x) / step));

        UpdateSelection();
        return width;
    }

    /// <summary>
    /// One row up; stays on the first row.
    /// </summary>
    public void UpLine() {
        if (index - lineCount >= 0) {
            Select(index - lineCount);
        }
    }

    /// <summary>
    /// One row down; from the row above a shorter last row it lands on the last entry.
    /// </summary>
    public void BelowLine() {
        int row = index / lineCount;
        int lastRow = (itemList.Count - 1) / lineCount;
        if (row < lastRow) {
            Select(Mathf.Min(index + lineCount, itemList.Count - 1));
        }
    }

    /// <summary>
    /// Next entry, running on to the next row; stays on the last entry.
    /// </summary>
    public void NextItem() {
        if (index + 1 < itemList.Count) {
            Select(index + 1);
        }
    }

    public void PreviousItem() {
        if (index > 0) {
            Select(index - 1);
        }
    }

    public void OnItemClicked(UIManualListItem item) {
        int clicked = itemList.IndexOf(item);
        if (clicked != -1) {
            Select(clicked);
        }
    }

    void Select(int newIndex) {
        index = newIndex;
        UpdateSelection();

        if (manual == null || index < 0 || index >= itemList.Count) {
            return;
        }
        UIManualListItem item = itemList[index];
        if (category == Category.Weapon) {
            manual.UpdateWeaponManual(item.weapon, item.item.sprite, item.IsUnlocked);
        } else {
            manual.UpdateEnemyManual(item.enemy, item.IsUnlocked);
        }
    }

    /// <summary>
    /// Puts the frame on the selected entry and scrolls so its row is inside the viewport.
    /// </summary>
    void UpdateSelection() {
        if (index < 0 || index >= itemList.Count) {
            highlight.gameObject.SetActive(false);
            return;
        }

        highlight.gameObject.SetActive(true);
        highlight.SetParent(itemList[index].transform, false);
        highlight.anchoredPosition = Vector2.zero;
        highlight.SetAsLastSibling();

        ScrollToRow(index / lineCount);
    }

    void ScrollToRow(int row) {
        GridLayoutGroup grid = content.GetComponent<GridLayoutGroup>();
        float cellHeight = grid.cellSize.y;

        // Content offsets grow downwards from the top of the content; anchoredPosition.y is how far
        // the content has been pushed up.
        // The first row also shows the top padding and the last row the bottom padding.
        int lastRow = (itemList.Count - 1) / lineCount;
        float rowStart = grid.padding.top + row * (cellHeight + grid.spacing.y);
        float rowTop = row == 0 ? 0f : rowStart;
        float rowBottom = rowStart + cellHeight + (row == lastRow ? grid.padding.bottom : 0f);
        float viewHeight = viewport.rect.height;
        float scroll = content.anchoredPosition.y;

        if (rowTop < scroll) {
            scroll = rowTop;
        } else if (rowBottom > scroll + viewHeight) {
            scroll = rowBottom - viewHeight;
        }
        content.anchoredPosition = new Vector2(content.anchoredPosition.x, Mathf.Max(0f, scroll));
    }
}
