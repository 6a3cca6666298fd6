/*
 * Each late frame places this rect at the HUD position stored for its key. When nothing is stored,
 * it falls back to the default position in CustomHud.HudPosData.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomHudGet : MonoBehaviour
{
    public HudKey key;

    private RectTransform rectTransform;

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
    }
    private void LateUpdate()
    {
        float x = NorbeVexPlayerPrefs.GetFloat(CustomHud.CustomSavaKeyX + key, CustomHud.HudPosData[key].x);
        float y = NorbeVexPlayerPrefs.GetFloat(CustomHud.CustomSavaKeyY + key, CustomHud.HudPosData[key].y);

        rectTransform.anchoredPosition = new Vector2(x, y);
    }
}
