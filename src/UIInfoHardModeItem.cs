/*
 * Forwards pointer enter and exit as plain events that UIInfoHardMode subscribes to. UpdateView
 * stores the term that the list reads when it fills the detail popup, and sets the icon at its
 * native size.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class UIInfoHardModeItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public string term;
    public Image icon;
    public event Action OnMouseEnter;
    public event Action OnMouseExit;

    public void OnPointerEnter(PointerEventData eventData)
    {
        if(OnMouseEnter != null)
        {
            OnMouseEnter();
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (OnMouseExit != null)
        {
            OnMouseExit();
        }
    }

    public void UpdateView(string term, Sprite sprite)
    {
        this.term = term;
        icon.sprite = sprite;
        icon.SetNativeSize();
    }
}
