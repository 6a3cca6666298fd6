/*
 * Base popup for a manual entry's full text. Open fades in a dark backdrop and springs two side
 * panels in from ±300. Close fades them out, slides them to ±1800 and then deactivates the popup.
 * Every tween uses DOTween's SetUpdate(true), which ignores Time.timeScale, so the popup still
 * animates while the game is paused.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using DG.Tweening;

public class UIManualInfoDetail : UIBase {
    public RectTransform left;
    public RectTransform right;
    public Image bg;
    public Localize nameText;
    public Localize infoText;
    public Button exitButton;

    public override void Init() {
        base.Init();
        exitButton.onClick.AddListener(() => { Close(); });
    }
    public override void OnUISubmit() {
        Close();
    }

    public override void OnUICancel() {
        Close();
    }

    protected void Open() {
        gameObject.SetActive(true);
        // The backdrop colour is 21,21,21; its alpha rises from 0 to 216 of 255 over 0.2s.
        bg.color = new Color32(21, 21, 21, 0);
        bg.DOColor(new Color32(21, 21, 21, 216), 0.2f).SetUpdate(true);
        left.anchoredPosition = new Vector2(-300f, 0);
        left.DOAnchorPosX(0, 0.5f).SetUpdate(true).SetEase(Ease.OutElastic);
        right.anchoredPosition = new Vector2(300f, 0);
        right.DOAnchorPosX(0, 0.5f).SetUpdate(true).SetEase(Ease.OutElastic);
    }

    protected void Close() {
        bg.DOColor(new Color32(21, 21, 21, 0), 0.15f).SetUpdate(true);
        left.DOAnchorPosX(-1800f, 0.15f).SetUpdate(true).SetEase(Ease.Linear);
        // Deactivation waits for the right panel's 0.15s tween to complete.
        right.DOAnchorPosX(1800f, 0.15f).SetUpdate(true).SetEase(Ease.Linear).OnComplete(() => {
            gameObject.SetActive(false);
        });
    }
}
