/*
 * Deactivates itself at Awake when SCTest.IsEnable is false. While active, a pointer press pops up
 * the RuntimeTestWindow.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MoblieTestButton : MonoBehaviour, IPointerDownHandler
{
    void Awake() {
        if(SCTest.IsEnable == false){
            gameObject.SetActive(false);
        }
    }

    public void OnPointerDown(PointerEventData eventData) {
        RuntimeTestWindow.SharedInstance.Pop();
    }
}
