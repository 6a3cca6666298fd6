/*
 * Shows one lobby slot as a ready or not-ready marker, with a slot-number image set once and a
 * platform icon picked from an inspector list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UILANHostPlayerStatus : MonoBehaviour
{
    public GameObject ready;
    public GameObject notReady;
    public Image indexImage;
    public Image platformImage;
    public List<PlatformIcon> icons;
    public List<Sprite> indexSprites;

    public void Init(int index) {
        // The index must lie within indexSprites.
        indexImage.sprite = indexSprites[index];
        indexImage.SetNativeSize();
    }

    public void Setup(RuntimePlatform platform) {
        ready.SetActive(true);
        notReady.SetActive(false);
        // Uses the first matching entry; if none matches, the previous platform sprite stays on
        // screen.
        foreach (PlatformIcon icon in icons) {
            if (icon.platform == platform) {
                platformImage.sprite = icon.sprite;
                platformImage.SetNativeSize();
                break;
            }
        }
    }

    public void Reset() {
        ready.SetActive(false);
        notReady.SetActive(true);
    }
}

[System.Serializable]
public class PlatformIcon {
    public RuntimePlatform platform;
    public Sprite sprite;
}
