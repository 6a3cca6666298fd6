/*
 * Shows queued tips one at a time from the static tips list, and returns to the basement once the
 * list is empty. ShowNext activates the config that matches the head of the queue and removes that
 * entry. Closing a tip, by its button or by submit after a one-second delay, fades the background
 * to black and calls ShowNext again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NorbeVex;
using UnityEngine.UI;
using DG.Tweening;
using Mirror;

public class TipScene : UIBase 
{
    /// <summary>
    /// Static, so tips queued before this UI opens are still there to be consumed here.
    /// </summary>
    public static List<TipType> tips = new List<TipType>();

    public Tip[] tipConfigs;
    public Image fadeOutBg;

    bool isCloseValid = false;
    bool isFading;

    public override void Init()
    {
        base.Init();

        foreach (Tip item in tipConfigs)
        {
            item.button.onClick.AddListener(()=>{
                FadeOut();
            });
        }

        ShowNext();
    }

    void ShowNext() {
        if (tips.Count == 0) {
            GameManager.GetManager<LogicManager>().BackToBasement();
            return;
        }

        isFading = false;

        foreach (Tip item in tipConfigs)
        {
            item.go.SetActive(false);
        }

        // Resets the black overlay to transparent for each new tip.
        fadeOutBg.color = new Color(0,0,0,0);

        foreach (Tip item in tipConfigs)
        {
            if (item.type == tips[0]) {
                item.go.SetActive(true);
                StartCoroutine(DelayClose());

                tips.RemoveAt(0);
                return;
            }
        }

        // A type with no matching config is dropped, and the next type is tried recursively.
        tips.RemoveAt(0);
        ShowNext();
    }

    IEnumerator DelayClose() {
        isCloseValid = false;
        yield return new WaitForSeconds(1f);
        isCloseValid = true;
    }

    /// <summary>
    /// Submit is ignored for the first second of each tip; the button path has no such wait.
    /// </summary>
    public override void OnUISubmit()
    {
        base.OnUISubmit();
        if (isCloseValid) {
            FadeOut();
        }
    }

    /// <summary>
    /// isFading blocks a second fade until ShowNext clears it for the next tip.
    /// </summary>
    void FadeOut() {
        if (isFading) {
            return;
        }
        isFading = true;
        fadeOutBg.DOColor(Color.black,0.6f).OnComplete(()=>{
            ShowNext();
        });
    }

}

[System.Serializable]
public class Tip {
    public TipType type;
    public GameObject go;
    public Button button;
}
