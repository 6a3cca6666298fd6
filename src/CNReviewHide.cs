/*
 * On iPhone or Android, when the current language name contains "Chinese", hides this object's
 * renderer, or deactivates the whole object if it has no Renderer.
 */
using I2.Loc;
using UnityEngine;

    public class CNReviewHide : MonoBehaviour
    {
        void Awake()
        {
            if (!LocalizationManager.CurrentLanguage.Contains("Chinese")) return;
            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
            {
                var myRenderer = GetComponent<Renderer>();
                if (myRenderer != null)
                {
                    myRenderer.enabled = false;
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }
