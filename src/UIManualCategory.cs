/*
 * Switches a manual tab's look, showing onItem when it is selected and offItem otherwise.
 */
using UnityEngine;

public class UIManualCategory : MonoBehaviour {
    public GameObject onItem;
    public GameObject offItem;

    public void TurnON(bool value) {
        onItem.SetActive(value);
        offItem.SetActive(!value);
    }
}
