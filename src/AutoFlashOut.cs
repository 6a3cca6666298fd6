using Mirror;
using UnityEngine;

/// <summary>
/// Makes dropped loot vanish if nobody takes it: after lifeTime seconds the object blinks every
/// flashInterval and fades out over flashDuration, then it is removed (back to the pool). The
/// countdown starts again each time the component or its object is enabled, and turning it off
/// shows the object fully again.
/// </summary>
public class AutoFlashOut : MonoBehaviour
{
    public float lifeTime = 8f;
    public float flashDuration = 2f;
    public float flashInterval = 0.1f;

    private Renderer[] renders;
    private float[] initalAlphas;
    private float timer;
    private bool isFlashing;

    private void Awake()
    {
        renders = GetComponentsInChildren<Renderer>(true);
        initalAlphas = new float[renders.Length];
        for (int i = 0; i < renders.Length; i++)
        {
            var sprite = renders[i] as SpriteRenderer;
            initalAlphas[i] = sprite != null ? sprite.color.a : 1f;
        }
    }

    private void OnEnable()
    {
        timer = 0;
        Restore();
    }

    private void OnDisable()
    {
        Restore();
    }

    /// <summary>
    /// Undoes the blinking and fading, if any was shown.
    /// </summary>
    private void Restore()
    {
        if (isFlashing)
        {
            isFlashing = false;
            Show(true, 1f);
        }
    }

    private void Update()
    {
        timer += Time.deltaTime;
        if (timer < lifeTime)
        {
            return;
        }

        float flashTime = timer - lifeTime;
        if (flashTime >= flashDuration)
        {
            Vanish();
            return;
        }

        isFlashing = true;
        // Visible on even intervals, hidden on odd ones, and fading linearly to nothing.
        bool visible = flashInterval <= 0 || ((int)(flashTime / flashInterval)) % 2 == 0;
        Show(visible, 1f - flashTime / flashDuration);
    }

    private void Show(bool visible, float alphaRatio)
    {
        if (renders == null)
        {
            return;
        }
        for (int i = 0; i < renders.Length; i++)
        {
            if (renders[i] == null)
                continue;
            renders[i].enabled = visible;
            var sprite = renders[i] as SpriteRenderer;
            if (sprite != null)
            {
                Color color = sprite.color;
                color.a = initalAlphas[i] * alphaRatio;
                sprite.color = color;
            }
        }
    }

    private void Vanish()
    {
        // Deactivating hands a pooled object back to its pool; OnDisable restores its look.
        if (NetworkServer.active)
        {
            NetworkServer.UnSpawn(gameObject);
        }
        gameObject.SetActive(false);
    }
}
