/*
 * Scrolls the texture of a sibling Image or RawImage by runRate UV units per second, optionally
 * ignoring time scale. For an Image, Start clones the material so the scroll stays off the shared
 * one. For a RawImage, the uvRect is moved instead. Each frame the vertical UV scale is set from
 * the rect's aspect times widthHeightRatio.
 */
using UnityEngine;
using UnityEngine.UI;

public class MaterialRun : MonoBehaviour {
    public Vector2 runRate;
    public bool ignoreTimeScale;
    public float widthHeightRatio = 1f;
    private Vector2 current;
    private Material material;
    private Image image;
    private RawImage rawImage;

    private void Start()
    {
        image = GetComponent<Image>();
        if (image != null)
        {
            material = Instantiate(image.material);
            image.material = material;
            current = material.mainTextureOffset;
        }

        rawImage = GetComponent<RawImage>();
        if (rawImage != null)
        {
            current = rawImage.uvRect.position;
        }
    }

    private void Update()
    {
        current += runRate * (ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime);
        if (image != null)
        {
            material.SetTextureOffset("_MainTex", current);
            float x = material.GetTextureScale("_MainTex").x;
            // E.g. a rect 200 wide and 100 high with x scale 2 and ratio 1 gives a y scale of 1.
            float y = (image.rectTransform.rect.height / image.rectTransform.rect.width) * x * widthHeightRatio;
            material.SetTextureScale("_MainTex", new Vector2(x, y));

        }

        if (rawImage != null)
        {
            float x = rawImage.uvRect.width;
            float y = (rawImage.rectTransform.rect.height / rawImage.rectTransform.rect.width) * x * widthHeightRatio;
            rawImage.uvRect = new Rect(current, new Vector2(x, y));
        }
    }
}
