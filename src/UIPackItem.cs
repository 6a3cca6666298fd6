using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// One cell of a pack screen area: an icon with a level text, plus optional lock, highlight and
/// price parts. Pointer events are passed on to the owning UIPackChild.
/// </summary>
public class UIPackItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    public Image icon;
    public Text levelText;
    public GameObject highlightGO;
    public GameObject lockGO;
    public Text priceText;

    public event Action<UIPackItem> OnEnter;
    public event Action<UIPackItem> OnExit;
    public event Action<UIPackItem> OnDown;
    public event Action<UIPackItem, PointerEventData.InputButton> OnUp;

    /// <summary>
    /// True while the item is picked up; its icon is then drawn faded.
    /// </summary>
    private bool isSelected;

    public void OnPointerEnter(PointerEventData eventData)
    {
        OnEnter?.Invoke(this);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        OnExit?.Invoke(this);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        OnDown?.Invoke(this);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        OnUp?.Invoke(this, eventData != null ? eventData.button : PointerEventData.InputButton.Left);
    }

    /// <summary>
    /// A null sprite hides the icon.
    /// </summary>
    public void SetIcon(Sprite sprite)
    {
        if (icon == null) return;
        icon.sprite = sprite;
        icon.gameObject.SetActive(sprite != null);
        UpdateIconColor();
    }

    /// <summary>
    /// Levels of 0 or less hide the level text; otherwise it reads "Lv2" and so on.
    /// </summary>
    public void SetLevel(int level)
    {
        if (levelText == null) return;
        levelText.gameObject.SetActive(level > 0);
        levelText.text = level > 0 ? "Lv" + level : "";
    }

    /// <summary>
    /// A negative price hides the price text.
    /// </summary>
    public void SetPrice(int price)
    {
        if (priceText == null) return;
        priceText.gameObject.SetActive(price >= 0);
        priceText.text = price >= 0 ? price.ToString() : "";
    }

    public void SetLock(bool isLock)
    {
        if (lockGO != null) lockGO.SetActive(isLock);
    }

    public void SetHighlight(bool isHighlight)
    {
        if (highlightGO != null) highlightGO.SetActive(isHighlight);
    }

    public void SetSelected(bool isSelected)
    {
        this.isSelected = isSelected;
        UpdateIconColor();
    }

    private void UpdateIconColor()
    {
        if (icon == null) return;
        // The picked-up chip is shown by the select sign, so the slot keeps only a faint copy.
        icon.color = isSelected ? new Color(1f, 1f, 1f, 0.3f) : Color.white;
    }

    /// <summary>
    /// World position for the pivot of a buff tooltip so that the tooltip sits just above this
    /// item with its right edge on the item's right edge. For a right-bottom pivot this is the
    /// item's top-right corner.
    /// </summary>
    public Vector3 GetBuffInfoPos(RectTransform info)
    {
        RectTransform rt = GetComponent<RectTransform>();
        if (rt == null) return transform.position;

        Rect rect = rt.rect;
        Vector3 topRight = rt.TransformPoint(new Vector3(rect.xMax, rect.yMax, 0f));
        if (info == null) return topRight;

        Vector3 infoScale = info.lossyScale;
        Rect infoRect = info.rect;
        float offsetX = -(1f - info.pivot.x) * infoRect.width * infoScale.x;
        float offsetY = info.pivot.y * infoRect.height * infoScale.y;
        return new Vector3(topRight.x + offsetX, topRight.y + offsetY, topRight.z);
    }
}
