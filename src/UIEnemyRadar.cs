/*
 * Shows an on-screen pointer toward the nearest monster once none has been in view for a while.
 * Each frame Update reads the logic manager's monster list and fades the radar out when there are
 * no living monsters, or when the radar is shown and a monster enters the viewport. While it is
 * hidden, Update counts time and fades it in once popupTime has passed with no monster in view.
 * While a 0.5 s fade runs, Update returns early, and the fade's completion sets isRadarShow.
 * Frames that pass these checks call UpdateRadar, which places and rotates the images along the
 * direction to the nearest monster.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using NorbeVex;
using UnityEngine.UI;

public class UIEnemyRadar : MonoBehaviour {
    public Image main;
    public Image indicator;
    public float popupTime = 6f;
    private float radarTimer;
    private bool isRadarShow;
    /// <summary>
    /// Set for the length of each fade so Update cannot start a second tween on top of it; only the
    /// tween's OnComplete clears it.
    /// </summary>
    private bool isFading;
    private CanvasGroup canvasGroup;

    private void Awake() {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    /// <summary>
    /// Restarts hidden with a fresh timer on every enable, not only the first.
    /// </summary>
    void OnEnable() {
        canvasGroup.alpha = 0f;
        radarTimer = 0;
        isRadarShow = false;
        isFading = false;
    }

    private void Update() {
        if (isFading) return;

        var monsters = NorbeVex.GameManager.GetManager<NorbeVex.LogicManager>().monsterList;
        if (monsters == null || monsters.Count == 0) {
            HideIndicators();
            return;
        }

        bool allDead = true;
        foreach (var m in monsters) {
            if (m.isAlive) {
                allDead = false;
                break;
            }
        }

        if (allDead) {
            HideIndicators();
            return;
        }

        if (isRadarShow && IsInCamera(monsters)) {
            HideIndicators();
            return;
        }

        if (!isRadarShow) {
            radarTimer += Time.deltaTime;
            // The timer is not reset while a monster is in view, so once popupTime has built up
            // the radar shows on the first frame with none visible.
            if (radarTimer > popupTime && !IsInCamera(monsters)) {
                radarTimer = 0;
                ShowIndicators();
            }
        }

        UpdateRadar(monsters);
    }

    void ShowIndicators() {
        isFading = true;
        canvasGroup.DOFade(1, 0.5f).OnComplete(() => {
            isFading = false;
            isRadarShow = true;
        });
    }

    void HideIndicators() {
        isFading = true;
        canvasGroup.DOFade(0, 0.5f).OnComplete(() => {
            isFading = false;
            isRadarShow = false;
        });
    }

    bool IsInCamera(List<CreatureObject> monsters) {
        foreach (var m in monsters) {
            var screenPos = m.transform.position;
            var cam = CameraController.Main.MainCamera;
            if (cam == null) return false;
            Vector2 viewportPos = cam.WorldToViewportPoint(screenPos);
            // The Vector2 conversion drops z, so only the x and y viewport coordinates are tested,
            // edges excluded.
            if (viewportPos.x > 0 && viewportPos.x < 1 && viewportPos.y > 0 && viewportPos.y < 1)
                return true;
        }

        return false;
    }

    Vector3 GetNearestEnemyDirection(List<CreatureObject> monsters) {
        Vector3 direction = Vector3.zero;
        float closestDistance = Mathf.Infinity;
        foreach (var m in monsters) {
            var cam = CameraController.Main.MainCamera;
            if (cam == null) return Vector2.zero;
            // Distance is measured in the XY plane only: an offset of (3, 4, 0) gives distance 5
            // and direction (0.6, 0.8).
            var worldPos = (Vector2) (m.transform.position - cam.transform.position);
            var distance = worldPos.magnitude;
            if (distance < closestDistance) {
                closestDistance = distance;
                direction = worldPos.normalized;
            }
        }

        return direction;
    }

    void UpdateRadar(List<CreatureObject> monsters) {
        var dir = GetNearestEnemyDirection(monsters);
        // A direction of (0.6, 0.8) places the marker at (360, 480); a zero direction leaves it at
        // the anchor.
        main.rectTransform.anchoredPosition = new Vector2(dir.x, dir.y) * 600;
        indicator.rectTransform.rotation = Quaternion.FromToRotation(Vector3.right, dir);
    }
}
