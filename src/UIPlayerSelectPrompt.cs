/*
 * Shows the unlock condition of a locked character. SetValue hides the prompt for unlocked ones
 * and otherwise looks up the character's definition. An UnlockPrice of -1 or -2 selects a
 * star-count condition text; any other value shows the Core condition with the price.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

using NorbeVex;

public class UIPlayerSelectPrompt : MonoBehaviour {
    public Localize condition;
    public GameObject priceObj;
    public Text priceText;

    public void SetValue(bool value, Character character) {
        gameObject.SetActive(value);

        if (!value)
            return;

        PlayerDefine define = GameManager.GetManager<DataManager>().config.Player.Find(x => x.Character == character);
        // Only -1 and -2 are special; zero or other negative prices take the price branch and show
        // their number.
        if (define.UnlockPrice == -1) {
            condition.Term = "menu_label_unlockCondition_threeStar";
            priceObj.SetActive(false);
        } else if (define.UnlockPrice == -2) {
            condition.Term = "menu_label_unlockCondition_sixStar";
            priceObj.SetActive(false);
        } else {
            priceObj.SetActive(true);
            condition.Term = "menu_label_unlockCondition_core";
            priceText.text = "" + define.UnlockPrice;
        }

    }
}
