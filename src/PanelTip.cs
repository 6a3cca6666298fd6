using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Button prompt: shows the icon of the button bound to an action (Interaction unless the prefab
/// names another), for one player or, with no player, for the device used last. When the button
/// has no icon, its name is shown as text instead.
/// </summary>
public class PanelTip : MonoBehaviour
{
    public string actionName = "Interaction";
    public Image iconImage;
    public GameObject textObject;
    public Text buttonText;

    private PlayerObject player;

    private void OnEnable()
    {
        UpdateView();
    }

    /// <summary>
    /// Shows the prompt for this player's bindings.
    /// </summary>
    public void Setup(PlayerObject player)
    {
        this.player = player;
        UpdateView();
    }

    private void UpdateView()
    {
        IconInfo info = player != null
            ? RewiredActionIcon.GetIconByAction(actionName, player)
            : RewiredActionIcon.GetIconByAction(actionName);

        if (info.sprite == null)
        {
            buttonText.text = info.buttonName;
            iconImage.gameObject.SetActive(false);
            textObject.SetActive(true);
        }
        else
        {
            iconImage.sprite = info.sprite;
            iconImage.SetNativeSize();
            iconImage.gameObject.SetActive(true);
            textObject.SetActive(false);
        }
    }
}
