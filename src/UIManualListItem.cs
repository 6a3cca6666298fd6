/*
 * One entry in a manual list. It holds a weapon or enemy definition, its icon image and a lock
 * state, and forwards clicks to the list that owns it. Setting IsUnlocked swaps the background
 * sprite and tints the icon white, or black when locked, so a locked entry shows only as a
 * silhouette.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using NorbeVex;
using DG.Tweening;

public class UIManualListItem : MonoBehaviour {
    public Image item;
    public Image bgImage;
    public Sprite bgLockSprite;
    public Sprite bgUnlockSprite;
    public WeaponDefine weapon;
    public EnemyDefine enemy;
    UIManualList manualList;
    private bool isUnlocked;
    /// <summary>
    /// The setter updates the visuals on every assignment, even when the value is unchanged.
    /// </summary>
    public bool IsUnlocked { 
        get { return isUnlocked; }
        set {
            isUnlocked = value;
            if (value) {
                bgImage.sprite = bgUnlockSprite;
                item.color = new Color(1, 1, 1);
            } else {
                bgImage.sprite = bgLockSprite;
                item.color = new Color(0, 0, 0);
            }
        }
    }

    //UIManual를 연결하기 위해 사용
    public void Setup(UIManualList manualList) {
        this.manualList = manualList;
    }

    //SetSprite, SetNativeSize, GetMaxSize가 계속 따라 다녀서 모으기로 했음
    public void SetSprite(Sprite sprite) {
        item.sprite = sprite;
        item.SetNativeSize();
        // The native size and a 180 by 180 box are passed to GlobalFunction.GetMaxSize, and its
        // result becomes the icon's size.
        item.rectTransform.sizeDelta = GlobalFunction.GetMaxSize(item.rectTransform.sizeDelta, new Vector2(180, 180));
    }
    public void OnMouseClicked() {
        // Relies on Setup having been called first, since manualList is only assigned there.
        manualList.OnItemClicked(this);
    }
}
