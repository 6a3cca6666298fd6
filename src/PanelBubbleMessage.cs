using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Speech or note bubble in the world showing one text. UIManager opens it for an owner (NPC
/// chats, notes, item descriptions, the Boss Rush record); it can also sit on an object and be
/// shown directly, and then hide itself after a while.
/// </summary>
public class PanelBubbleMessage : MonoBehaviour
{
    public Text text;
    /// <summary>Seconds a self-hiding bubble stays up.</summary>
    public float autoHideTime = 3f;

    private InteractiveObject owner;
    private bool hasOwner;
    private bool isAutoHide;
    private float timer;

    /// <summary>
    /// Shows the text at pos. A bubble with an owner hides when the owner is gone; with isAutoHide
    /// it hides after autoHideTime seconds.
    /// </summary>
    public void ShowPanel(ITextRead textRead, InteractiveObject owner, Vector3 pos, bool isAutoHide)
    {
        this.owner = owner;
        hasOwner = owner != null;
        this.isAutoHide = isAutoHide;
        timer = 0;

        text.text = textRead != null ? textRead.GetText() : "";
        transform.position = pos;
        gameObject.SetActive(true);
    }

    private void Update()
    {
        if (hasOwner && owner == null)
        {
            gameObject.SetActive(false);
            return;
        }

        if (isAutoHide)
        {
            timer += Time.deltaTime;
            if (timer >= autoHideTime)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
