/*
 * Shows the in-game manual: a row of category tabs, each with a scroll list of entries, plus a
 * weapon or enemy panel for the selected entry. Init creates the lists, wires the back buttons to
 * cancel and initialises both panels. Each enable refreshes the lists and reselects the current
 * category. In single player it also pauses the game under the key "UIManual", and in any mode the
 * camera is disabled under the same key; OnDisable releases both. Input either steps between
 * categories, clamped at both ends, or moves within the active list. SwitchCategory is the single
 * place that syncs tabs, lists and panels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using NorbeVex;

public class UIManual : UIBase {
    public UIManualCategory[] categoryButtons;
    public UIManualList[] scrollLists;
    /// <summary>
    /// 0 selects the weapon list, while 1 and 2 both use the enemy panel. The value is not reset on
    /// enable, so reopening keeps the last category.
    /// </summary>
    int categoryIdx;
    public UIManualPanelWeapon weaponPanel;
    public UIManualPanelEnemy enemyPanel;
    public DOTweenAnimation updateDta;
    public AudioClip clickSound;
    public Button[] backButtons;

    public override void Init() {
        base.Init();
        foreach (UIManualList list in scrollLists) {
            // Each list is created once, with a back reference to this manual.
            list.Create(this);
        }

        foreach (var btn in backButtons) {
            btn.onClick.AddListener(() => { OnUICancel(); });
        }

        weaponPanel.Init();
        enemyPanel.Init();
    }

    protected override void OnEnable() {
        base.OnEnable();
        foreach(UIManualList list in scrollLists) {
            list.Refresh();
        }
        SwitchCategory();
        // Pause and resume are tied to single player, while the camera is disabled and enabled in
        // any mode. The matching key strings pair these calls with OnDisable.
        if (JRNetworkManager.Instance.IsSinglePlayer) {
            GameManager.GetManager<LogicManager>().PauseGame("UIManual");
        }
        CameraController.Main.SetCameraDisable("UIManual");
    }

    protected override void OnDisable() {
        base.OnDisable();
        if (JRNetworkManager.Instance.IsSinglePlayer) {
            GameManager.GetManager<LogicManager>().ResumeGame("UIManual");
        }
        CameraController.Main.SetCameraEnable("UIManual");
    }

    IEnumerator Start() {
        // Waits one frame before reading scroll view widths, then reselects the category so the
        // panel is filled again.
        yield return null;
        foreach(UIManualList list in scrollLists) {
            list.GetScrollviewWidth();
        }
        SwitchCategory();
    }

    public override void OnUISubmit() {
        // Detail, line and item actions run only when the inherited TimeControl check returns
        // true.
        if (TimeControl()) {
            switch (categoryIdx) {
                case 0:
                    weaponPanel.ShowDetail();
                    break;
                case 1:
                // Categories 1 and 2 share the enemy panel; any other index does nothing.
                case 2:
                    enemyPanel.ShowDetail();
                    break;
                default:
                    break;
            }
        }
    }

    public override void OnUICancel() {
        CloseManual();
    }

    public void UpdateWeaponManual(WeaponDefine weapon, Sprite sprite, bool isUnlocked) { 
        weaponPanel.Setup(weapon, sprite, isUnlocked);
        // Restarting the tween replays it on every entry change, even when it is already playing.
        updateDta.DORestart();
    }

    public void UpdateEnemyManual(EnemyDefine creature, bool isUnlocked) { 
        enemyPanel.Setup(creature, isUnlocked);
        updateDta.DORestart();
    }

    /// <summary>
    /// Category stepping is not gated by TimeControl, unlike the vertical and horizontal moves.
    /// </summary>
    public override void OnUINext(bool isPositive) {
        if (isPositive) {
            NextCategory();
        } else {
            PreviousCategory();
        }
    }

    public override void OnUIVertical(bool isPositive) {
        if (isPositive) {
            if (TimeControl()) {
                scrollLists[categoryIdx].UpLine();
            }
        } else {
            if (TimeControl()) {
                scrollLists[categoryIdx].BelowLine();
            }
        }
    }

    public override void OnUIHorizontal(bool isPositive) {
        if (isPositive) {
            if(TimeControl()) {
                scrollLists[categoryIdx].NextItem();
            }
        } else {
            if (TimeControl()) {
                scrollLists[categoryIdx].PreviousItem();
            }
        }
    }

    #region Category
    void PreviousCategory() {
        // Clamps rather than wraps: at 0, Previous stays at 0 but still re-runs SwitchCategory and
        // reloads the panel.
        categoryIdx--;
        if(categoryIdx < 0) {
            categoryIdx = 0;
        }
        SwitchCategory();
    }

    void NextCategory() {
        categoryIdx++;
        // The top index is one less than the tab count, so with 3 tabs Next stops at 2.
        if(categoryIdx > categoryButtons.Length - 1) {
            categoryIdx = categoryButtons.Length - 1;
        }
        SwitchCategory();
    }

    /// <summary>
    /// For direct tab selection. The index is used as given, and unlike the stepping methods this
    /// also plays the click sound.
    /// </summary>
    public void ChangeCategory(int index) {
        categoryIdx = index;
        SwitchCategory();
        SFXManager.SharedInstance.PlayUISound(clickSound);
    }

    private void SwitchCategory() {
        // Only the current tab is turned on, and only its scroll list stays active.
        for(int i = 0; i < categoryButtons.Length; i++) {
            categoryButtons[i].TurnON(i == categoryIdx);
        }

        for (int i = 0; i < scrollLists.Length; i++) {
            scrollLists[i].gameObject.SetActive(i == categoryIdx);
        }

        // Each case reads the active list's current index and sends that entry to the matching
        // panel. UpdateWeaponManual and UpdateEnemyManual also restart updateDta.
        switch (categoryIdx) {
            case 0:
                weaponPanel.gameObject.SetActive(true);
                enemyPanel.gameObject.SetActive(false);

                List<UIManualListItem> weaponList = scrollLists[categoryIdx].itemList;
                int weaponIdx = scrollLists[categoryIdx].index;
                UpdateWeaponManual(weaponList[weaponIdx].weapon, weaponList[weaponIdx].item.sprite, weaponList[weaponIdx].IsUnlocked);
                break;
            case 1:
                weaponPanel.gameObject.SetActive(false);
                enemyPanel.gameObject.SetActive(true);

                List<UIManualListItem> enemyList = scrollLists[categoryIdx].itemList;
                int enemyIdx = scrollLists[categoryIdx].index;
                UpdateEnemyManual(enemyList[enemyIdx].enemy, enemyList[enemyIdx].IsUnlocked);
                break;
            case 2:
                weaponPanel.gameObject.SetActive(false);
                enemyPanel.gameObject.SetActive(true);

                List<UIManualListItem> monsterList = scrollLists[categoryIdx].itemList;
                int monsterIdx = scrollLists[categoryIdx].index;
                UpdateEnemyManual(monsterList[monsterIdx].enemy, monsterList[monsterIdx].IsUnlocked);
                break;
        }
    }
    #endregion

    void CloseManual() {
        // Deactivating triggers OnDisable, which resumes the game and re-enables the camera.
        gameObject.SetActive(false);
    }
}
