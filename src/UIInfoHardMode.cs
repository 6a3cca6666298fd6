/*
 * Lists the active hard modes as icons in columns and shows a detail popup for the highlighted
 * one. Init creates 10 items and wires hover to highlighting. UpdateView fills the items, parents
 * each to a column point and clears the highlight. Arrow keys move the highlight: horizontal steps
 * one item and vertical steps a whole column. index -1 means nothing is highlighted.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using NorbeVex;
using System;

/// <summary>
/// Pairs a localization term with the icon shown for a hard mode whose describeTerm equals that
/// term.
/// </summary>
[Serializable]
public class HardModeConfig
{
    [I2.Loc.TermsPopup]
    public string key; 
    public Sprite sprite;
}

public class UIInfoHardMode : MonoBehaviour
{
    public HardModeConfig[] configs;
    public Transform[] points;
    public GameObject itemPrefab;
    public GameObject emptySign;
    public GameObject emptySignTip;
    public UIInfoHardModeDetail detail;
    private UIInfoHardModeItem[] items;
    private int maxCount;
    private int index;
    private int columnMaxCount;

    public void Init()
    {
        // This local shadows the maxCount field, which is only set in UpdateView.
        int maxCount = 10;
        items = new UIInfoHardModeItem[maxCount];
        for (int i = 0; i < maxCount; i++)
        {
            items[i] = Instantiate(itemPrefab, transform).GetComponent<UIInfoHardModeItem>();
            // Copying i gives each closure its own index. The exit handler clears the highlight
            // only if that item is still the highlighted one, so leaving one item does not undo a
            // highlight set on another.
            int index = i;
            items[i].OnMouseEnter += () => HighlightIndex(index);
            items[i].OnMouseExit += () => {
                if (this.index == index)
                {
                    HighlightIndex(-1);
                }
            };
        }
    }

    public void UpdateView(int columnMaxCount)
    {
        this.columnMaxCount = columnMaxCount;
        List<GameMode> gameModes = GameManager.GetManager<LogicManager>().GetHardModes();
        emptySign.SetActive(gameModes.Count == 0);
        emptySignTip.SetActive(GameManager.GetManager<DataManager>().GetPassGameCount(0) <= 0);
        maxCount = gameModes.Count;

        for (int i = 0; i < gameModes.Count; i++)
        {
            // Item i goes into column point i / columnMaxCount, so with 5 per column items 0–4 use
            // points[0] and items 5–9 use points[1]. More hard modes than the 10 items, or than
            // the points cover, would index out of range.
            Transform point = points[i / columnMaxCount];
            Sprite sprite = null;
            // The first config whose key matches supplies the sprite. With no match the sprite
            // stays null.
            for (int j = 0; j < configs.Length; j++)
            {
                if (gameModes[i].describeTerm == configs[j].key)
                {
                    sprite = configs[j].sprite;
                    break;
                }
            }
            items[i].UpdateView(gameModes[i].describeTerm, sprite);
            items[i].transform.SetParent(point);
        }

        for (int i = 0; i < items.Length; i++)
        {
            items[i].gameObject.SetActive(i < gameModes.Count);
        }

        HighlightIndex(-1);
    }

    public void OnUIHorizontal(bool isPositive)
    {
        if (maxCount == 0)
        {
            return;
        }
        // Clamped to the list. From no highlight (-1), either direction ends at item 0.
        int i = Mathf.Clamp(index + (isPositive ? 1 : -1), 0, maxCount - 1);
        HighlightIndex(i);
    }

    public void OnUIVertical(bool isPositive)
    {
        if (maxCount == 0)
        {
            return;
        }
        // "Positive" moves back one column length. With 5 per column, index 3 going negative
        // targets 8, clamped to the last item. The highlight only changes if the target falls in a
        // different column group, so a move that clamps within the same column is ignored.
        int i = Mathf.Clamp(index + (isPositive ? -columnMaxCount : columnMaxCount), 0, maxCount - 1);
        if(index == -1)
        {
            i = 0;
        }
        if (index == -1 || i / columnMaxCount != index / columnMaxCount)
        {
            HighlightIndex(i);
        }
    }

    /// <summary>
    /// Moves the detail popup onto the chosen item and shows its term. -1 hides the popup.
    /// </summary>
    void HighlightIndex(int index)
    {
        this.index = index;
        detail.gameObject.SetActive(index != -1);
        if (index != -1)
        {
            detail.transform.position = items[index].transform.position;
            detail.UpdateView(items[index].term);
        }
    }
}
