using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using NorbeVex;

/// <summary>
/// Detail panel of the weapon page: picture, name, damage and description of the selected weapon,
/// or its silhouette and unlock progress (kills made with it) while it is locked. A description
/// too long for the panel can be opened in full in the detail pop-up.
/// </summary>
public class UIManualPanelWeapon : UIManualPanel {
    public Image avatar;
    public Localize nameText;
    public Text damageText;
    /// <summary>
    /// Kills made with the weapon toward its unlock, e.g. "12/20".
    /// </summary>
    public Text progressText;
    public UIManualInfoDetailWeapon infoDetail;

    WeaponDefine weapon;
    Sprite sprite;

    public void Setup(WeaponDefine weapon, Sprite sprite, bool isUnlocked) {
        this.weapon = weapon;
        this.sprite = sprite;
        this.isUnlocked = isUnlocked;

        if (avatar != null) {
            avatar.sprite = sprite;
            avatar.SetNativeSize();
            avatar.color = isUnlocked ? new Color(1, 1, 1) : new Color(0, 0, 0);
        }
        if (unlockSign != null) unlockSign.SetActive(isUnlocked);
        if (lockSign != null) lockSign.SetActive(!isUnlocked);

        string key = weapon != null ? weapon.Key : "";
        if (isUnlocked) {
            SetTerm(nameText, key);
            SetTerm(infoKeyText, key + "_info");
        } else {
            SetHidden(nameText);
            SetHidden(infoKeyText);
        }

        if (damageText != null) {
            damageText.text = isUnlocked && weapon != null ? weapon.Damage.ToString("0.#") : "?";
        }
        if (progressText != null) {
            DataManager dataManager = GameManager.GetManager<DataManager>();
            progressText.gameObject.SetActive(!isUnlocked);
            progressText.text = Mathf.Min(dataManager.GetWeaponKillCount(key), dataManager.GetWeaponUnlockNeedCount(key))
                + "/" + dataManager.GetWeaponUnlockNeedCount(key);
        }

        UpdateDetailTip();
    }

    /// <summary>
    /// Opens the full description, only when CanShowDetail.
    /// </summary>
    public override void ShowDetail() {
        if (weapon == null || !CanShowDetail || infoDetail == null) {
            return;
        }
        infoDetail.Setup(weapon.Key, sprite);
    }
}
