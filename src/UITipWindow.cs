/*
 * A tip window that hides itself on either submit or cancel by deactivating its GameObject.
 */
using UnityEngine;

public class UITipWindow : UIBase {
    public override void OnUISubmit() {
        Close();
    }

    public override void OnUICancel() {
        Close();
    }

    public void Close() {
        gameObject.SetActive(false);
    }
}
