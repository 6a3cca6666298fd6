using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One reward weapon on the Boss Rush award board: whether it is already unlocked, and a star
/// that lights once the chosen hard-mode degree reaches it.
/// </summary>
public class PanelBossRushAwardInfoItem : MonoBehaviour
{
    public GameObject unlockedSign;
    public GameObject lockedSign;
    public Image star;

    public void Setup(bool isAvailable)
    {
        unlockedSign.SetActive(isAvailable);
        lockedSign.SetActive(!isAvailable);
    }

    public void SetHighlight(bool isHighlight, Sprite highlightSprite, Sprite unhighlightSprite)
    {
        star.sprite = isHighlight ? highlightSprite : unhighlightSprite;
        star.SetNativeSize();
    }
}
