/*
 * Clicking this HUD area opens the tab window and raises a tab-select event with index 2.
 */
using UnityEngine;
using NorbeVex;
using UnityEngine.EventSystems;

public class UIPlayerHUDTop_Mobile : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        NorbeVex.GameManager.GetManager<NorbeVex.UIManager>().OpenUIWindow(GlobalConstant.KeyUITab);
        NorbeVex.EventDispatcher.Instance.Raise(new UITabSelectEvent(2));
    }
}
