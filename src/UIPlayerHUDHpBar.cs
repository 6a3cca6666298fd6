/*
 * Updates the health bar after the base tile bar update, clamping its width and blending its color
 * from the colors array by fill ratio.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPlayerHUDHpBar : UITileBar {
    public Color[] colors;
    public Text text;
    Image image;
    void Awake() {
        image = GetComponent<Image>();
    }
    protected override void UpdateView(float ratio) {
        base.UpdateView(ratio);

        Vector2 size = bar.sizeDelta;
        // Width never drops below 73 unless the ratio is exactly zero.
        size.x = Mathf.Max(73, size.x);
        if (ratio == 0) size.x = 0;
        bar.sizeDelta = size;

        // With ratio 0.6 and three colors, cind is 1 and camod is 0.8, giving 20% colors[0] plus
        // 80% colors[1].
        int cind = (int)(ratio * colors.Length);
        float camod = ratio * colors.Length - cind;
        Color c = colors[Mathf.Clamp(cind - 1, 0, colors.Length - 1)] * (1f - camod) + colors[Mathf.Clamp(cind, 0, colors.Length - 1)] * camod;

        image.color = c;

        text.color = ratio > 0.5f ? (Color)new Color32(47, 43, 43, 255) : Color.white;
    }
}
