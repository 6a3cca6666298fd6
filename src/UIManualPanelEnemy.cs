using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using NorbeVex;

/// <summary>
/// Detail panel of the enemy pages: picture, name, HP and description of the selected enemy, or
/// its silhouette and unlock progress (times it was killed) while it is locked. A description too
/// long for the panel can be opened in full in the detail pop-up.
/// </summary>
public class UIManualPanelEnemy : UIManualPanel {
    public Image avatar;
    public Localize nameText;
    public Text hpText;
    /// <summary>
    /// Kills of this enemy toward its unlock, e.g. "2/3" for a boss.
    /// </summary>
    public Text progressText;
    public UIManualInfoDetailEnemy infoDetail;

    EnemyDefine enemy;

    public void Setup(EnemyDefine enemy, bool unlocked) {
        this.enemy = enemy;
        this.isUnlocked = unlocked;

        DataManager dataManager = GameManager.GetManager<DataManager>();
        string key = enemy != null ? enemy.Key : "";

        if (avatar != null) {
            avatar.sprite = enemy != null ? dataManager.GetSpriteByKey(key) : null;
            avatar.SetNativeSize();
            avatar.color = unlocked ? new Color(1, 1, 1) : new Color(0, 0, 0);
        }
        if (unlockSign != null) unlockSign.SetActive(unlocked);
        if (lockSign != null) lockSign.SetActive(!unlocked);

        if (unlocked) {
            SetTerm(nameText, key);
            SetTerm(infoKeyText, key + "_info");
        } else {
            SetHidden(nameText);
            SetHidden(infoKeyText);
        }

        if (hpText != null) {
            hpText.text = unlocked && enemy != null ? enemy.HP.ToString("0") : "?";
        }
        if (progressText != null) {
            int need = dataManager.GetCreatureUnlockNeedCount(key);
            progressText.gameObject.SetActive(!unlocked);
            progressText.text = Mathf.Min(dataManager.GetCreatureDeadCount(key), need) + "/" + need;
        }

        UpdateDetailTip();
    }

    /// <summary>
    /// Opens the full description, only when CanShowDetail.
    /// </summary>
    public override void ShowDetail() {
        if (enemy == null || !CanShowDetail || infoDetail == null) {
            return;
        }
        infoDetail.Setup(enemy.Key);
    }
}
