/*
 * Opens the weapon detail popup, shows the sprite at native size, and sets the name term and the
 * "_info" term from the key.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using I2.Loc;
using NorbeVex;

public class UIManualInfoDetailWeapon : UIManualInfoDetail {
    public Image avatar;

    public void Setup(string key, Sprite sprite) {
        Open();
        avatar.sprite = sprite;
        avatar.SetNativeSize();
        nameText.Term = key;
        infoText.Term = key + "_info";
    }
}
