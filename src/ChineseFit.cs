/*
 * Switches a Text between a fixed font size for Chinese or Japanese and its original size with
 * best fit for any other language. ChangeSize relies on Awake having recorded the original size
 * first.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class ChineseFit : MonoBehaviour
{
    public Text targetText;
    public int size;
    private int originalSize;

    private void Awake()
    {
        originalSize = targetText.fontSize;
    }

    public void ChangeSize()
    {
        var language = LocalizationManager.CurrentLanguage;
        if (language.Contains("Chinese") || language.Contains("Japanese"))
        {
            targetText.fontSize = size;
            targetText.resizeTextForBestFit = false;
        }
        else
        {
            targetText.fontSize = originalSize;
            targetText.resizeTextForBestFit = true;
        }
    }
}
