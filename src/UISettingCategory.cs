/*
 * A settings page of GUIList rows with a highlight bar. PreviousItem and NextItem move the
 * selected row without wrapping, and PreviousSetting and NextSetting change the selected row's
 * value. Disable saves every row, unless told not to, before hiding the page.
 */
using NorbeVex;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UISettingCategory : UISettingCategoryBase {
    public RectTransform highlightBar;
    public List<GUIList> settingList;
    private int index;

    /// <summary>
    /// Keeps the bar hidden for one frame before reading row positions for the first selection.
    /// </summary>
    IEnumerator Start() {
        highlightBar.gameObject.SetActive(false);
        yield return 0;
        OnSelect(0);
        highlightBar.gameObject.SetActive(true);
    }

    public override void Enable() {
        gameObject.SetActive(true);
        OnSelect(0);
    }

    /// <summary>
    /// Returns at once when already inactive, so a second call does not save again.
    /// </summary>
    public override void Disable(bool willSave = true) {
        if (!gameObject.activeSelf)
            return;
        if (willSave) {
            for (int i = 0; i < settingList.Count; i++)
                settingList[i].Save();
        }
        gameObject.SetActive(false);
    }

    void Update() {
    }

    public override void PreviousItem() {
        // Clamps at the ends: PreviousItem from row 0 stays at 0, and NextItem from the last row
        // stays there.
        int newIndex = index - 1 < 0 ? 0 : index - 1;
        OnSelect(newIndex);
    }

    public override void NextItem() {
        int newIndex = index + 1 > settingList.Count - 1 ? settingList.Count - 1 : index + 1;
        OnSelect(newIndex);
    }

    public override void PreviousSetting() {
        settingList[index].PreviousItem();
    }

    public override void NextSetting() {
        settingList[index].NextItem();
    }

    /// <summary>
    /// Every row loses its highlight before the chosen one gains it, and the bar takes that row's
    /// anchoredPosition.
    /// </summary>
    public void OnSelect(int newIndex) {
        index = newIndex;

        foreach (GUIList gui in settingList) {
            gui.CancelHighlight();
        }
        highlightBar.anchoredPosition = settingList[index].GetComponent<RectTransform>().anchoredPosition;
        settingList[index].Highlight();
    }
}
