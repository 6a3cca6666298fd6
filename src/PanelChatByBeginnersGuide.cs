using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Speech bubble of the tutorial guide. A line either asks for an action, showing the button
/// icon of each player (one, or two in local co-op), or closes a step (isEnd), and then the bubble
/// hides itself after endHideTime seconds.
/// </summary>
public class PanelChatByBeginnersGuide : MonoBehaviour
{
    public Text text;
    /// <summary>Icon slots, one per player.</summary>
    public Image[] icons;
    /// <summary>Button names shown in a slot when its button has no icon.</summary>
    public Text[] iconTexts;
    /// <summary>Shown instead of the button when a single Joy-Con attacks by its stick.</summary>
    public Sprite switchJoyAttackSprite;
    public float endHideTime = 4f;

    private bool isEnd;
    private float timer;

    public void ShowPanel(string term, bool isEnd)
    {
        ShowPanel(term, null, null, isEnd);
    }

    public void ShowPanel(string term, IconInfo icon1, IconInfo icon2, bool isEnd)
    {
        text.text = LocalizationManager.GetTranslation(term);
        SetIcon(0, icon1);
        SetIcon(1, icon2);

        this.isEnd = isEnd;
        timer = 0;
        gameObject.SetActive(true);
    }

    private void SetIcon(int slot, IconInfo info)
    {
        if (slot >= icons.Length)
        {
            return;
        }

        Image icon = icons[slot];
        Text iconText = slot < iconTexts.Length ? iconTexts[slot] : null;

        Sprite sprite = null;
        if (info != null)
        {
            sprite = info.IsSwitchJoyAndAttack && switchJoyAttackSprite != null ? switchJoyAttackSprite : info.sprite;
        }

        // A slot with no binding stays empty; one with a binding but no icon shows the button's
        // name.
        icon.gameObject.SetActive(sprite != null);
        if (sprite != null)
        {
            icon.sprite = sprite;
            icon.SetNativeSize();
        }

        if (iconText != null)
        {
            bool showName = sprite == null && info != null && info.buttonIndex != -1;
            iconText.gameObject.SetActive(showName);
            iconText.text = showName ? info.buttonName : "";
        }
    }

    private void Update()
    {
        if (!isEnd)
        {
            return;
        }

        timer += Time.deltaTime;
        if (timer >= endHideTime)
        {
            gameObject.SetActive(false);
        }
    }
}
