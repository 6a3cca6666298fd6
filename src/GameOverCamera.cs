/*
 * Plays a game-over slow motion. On enable, time drops to 0.1, postCamera hides and SFX stop. Time
 * then eases back up to maxTimeScale over duration. Afterwards postCamera shows, and one real
 * second later time freezes.
 */
using DG.Tweening;
using NorbeVex;
using System.Collections;
using UnityEngine;

public class GameOverCamera : MonoBehaviour
{
    public GameObject postCamera;
    public float maxTimeScale = 1;
    public float duration = 4.5f;
    public Ease ease = Ease.InOutCubic;

    float timeScale;

    private void OnEnable()
    {
        timeScale = 0.1f;
        Time.timeScale = timeScale;
        postCamera.SetActive(false);
        SFXManager.SharedInstance.Stop();
        DOTween.To(() => Time.timeScale, (x) => Time.timeScale = x, maxTimeScale, duration)
            .SetEase(ease)
            .SetUpdate(true)
            .OnComplete(() => StartCoroutine(ShowMenu()));
    }

    private void OnDisable()
    {
        // Restores normal time even if disabled mid-tween or after the freeze.
        Time.timeScale = 1f;
    }

    IEnumerator ShowMenu()
    {
        postCamera.SetActive(true);
        // Realtime wait keeps counting after time is frozen.
        yield return new WaitForSecondsRealtime(1f);
        Time.timeScale = 0f;
    }
}
