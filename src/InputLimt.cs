/*
 * Filters the sibling InputField's text: one method keeps only ASCII digits 0 to 9, the other
 * removes them, e.g. "a1b2" becomes "12" or "ab".
 */
using UnityEngine;
using UnityEngine.UI;

public class InputLimt : MonoBehaviour
{
    private InputField inputField;

    private void Awake()
    {
        inputField = GetComponent<InputField>();
    }

    public void LimtDigit()
    {
        if (inputField != null)
            inputField.text = System.Text.RegularExpressions.Regex.Replace(inputField.text, @"[^0-9]", "");
    }

    public void LimtExceptDigit()
    {
        if (inputField != null)
            inputField.text = System.Text.RegularExpressions.Regex.Replace(inputField.text, @"[0-9]", "");
    }
}
