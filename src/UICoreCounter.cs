/*
 * Shows the core total, refreshed every frame from the data manager, and plays animations when
 * cores are gained or missing. Visibility is held open by string keys: each GetCore call shows the
 * counter under a random key and a coroutine releases that key 1.5 seconds later, so overlapping
 * gains keep it visible until the last one expires.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using NorbeVex;
using DG.Tweening;
using TMPro;

public class UICoreCounter : MonoBehaviour
{
    public Text coreCount;
    public Animator counterAnimator;

    MultiBool isOpening = new MultiBool();

    //核心不足时的提示动画，
    public DOTweenAnimation coreNotEnoughDt;

    //增加核心的动画
    public DOTweenAnimation coreGetDt;

    Color originalColor;

    private void Awake()
    {
        // The text stays black until a core is gained, and Hide puts black back.
        originalColor = coreCount.color;
        coreCount.color = Color.black;
    }

    private void Update()
    {
        coreCount.text = GameManager.GetManager<DataManager>().Core.ToString();
    }

    public void GetCore()
    {
        var key = Random.Range(0, 9999999) + "";
        Show(key);
        counterAnimator.SetTrigger("GetCoin");
        coreCount.color = originalColor;

        coreGetDt.DOPlay();
        StartCoroutine(GetCoreCoroutine(key));
    }

    private IEnumerator GetCoreCoroutine(string key)
    {
        yield return new WaitForSeconds(1.5f);
        Hide(key);
    }

    public void CoreNotEnough()
    {
        coreNotEnoughDt.DORestart();
    }


    public void Show(string key)
    {
        isOpening.SetTrue(key);
        gameObject.SetActive(true);
    }

    public void Hide(string key)
    {

        isOpening.SetFalse(key);
        if (!isOpening && this != null)
        {
            gameObject.SetActive(false);
            coreGetDt.DOPause();
            coreCount.color = Color.black;
        }
    }

    public void ClearHideValue()
    {
        isOpening.Clear();
        Hide("");
    }

}
