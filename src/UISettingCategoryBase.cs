/*
 * Settings category base: Enable and Disable show or hide its GameObject, and the navigation hooks
 * do nothing unless a subclass overrides them.
 */
using UnityEngine;

public abstract class UISettingCategoryBase : MonoBehaviour {
    public virtual void Enable() {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// willSave is unused in this base version.
    /// </summary>
    public virtual void Disable(bool willSave = true) {
        gameObject.SetActive(false);
    }

    public virtual void PreviousItem() {
    }

    public virtual void NextItem() {
    }

    public virtual void PreviousSetting() {
    }

    public virtual void NextSetting() {
    }
}
