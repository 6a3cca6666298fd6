using UnityEngine;

/// <summary>
/// 序列帧动画
/// Plays sprites on this object's SpriteRenderer, one frame every duration seconds, so 8 sprites
/// at 0.1 last 0.8 s. It plays once from the first frame whenever the object is enabled (with
/// playOnEnable) or Replay is called, and then holds the last frame, or starts over with isLoop.
/// </summary>
public class BiboxAnimation : MonoBehaviour
{
    /// <summary>
    /// Seconds each sprite is shown.
    /// </summary>
    public float duration = 0.1f;
    public Sprite[] sprites = new Sprite[0];
    public bool isLoop;
    public bool playOnEnable = true;

    private SpriteRenderer render;
    private float timer;
    private bool isPlaying;

    private void Awake()
    {
        render = GetComponent<SpriteRenderer>();
    }

    private void OnEnable()
    {
        if (playOnEnable)
        {
            Replay();
        }
    }

    /// <summary>
    /// Starts again from the first frame.
    /// </summary>
    public void Replay()
    {
        timer = 0;
        isPlaying = true;
        ShowFrame(0);
    }

    private void Update()
    {
        if (!isPlaying || sprites == null || sprites.Length == 0)
        {
            return;
        }
        timer += Time.deltaTime;
        int frame = duration > 0 ? (int)(timer / duration) : sprites.Length;
        if (frame >= sprites.Length)
        {
            if (isLoop && duration > 0)
            {
                frame %= sprites.Length;
            }
            else
            {
                frame = sprites.Length - 1;
                isPlaying = false;
            }
        }
        ShowFrame(frame);
    }

    private void ShowFrame(int frame)
    {
        if (render == null || sprites == null || frame < 0 || frame >= sprites.Length)
        {
            return;
        }
        render.sprite = sprites[frame];
    }
}
