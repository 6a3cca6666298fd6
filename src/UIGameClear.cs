/*
 * Runs the results panel for a cleared run. On enable it scales the panel in, fills time, gold,
 * kill and weapon data from the statistics manager, and starts three coroutines: one cycling poses
 * of recorded bosses, one that blocks closing for two seconds, and one that animates gold turning
 * into cores. Closing leaves the panel and returns to the basement or, in single player on certain
 * hard mode clears, queues tips and loads the tip scene.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using NorbeVex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIGameClear : UIBase
{
    public RectTransform panel;

    public TextMeshProUGUI timeText;
    public TextMeshProUGUI coinText;
    public TextMeshProUGUI coreText;
    public TextMeshProUGUI enemyKillText;
    public Transform weaponList;

    public GameObject weaponIconPrefab;

    public Button backButton;

    private bool isCloseValid;

    public BossPose[] bossPoses;

    private List<GameObject> spriteObjs = new List<GameObject>();

    private int gold;

    public override void Init()
    {
        base.Init();
        backButton.onClick.AddListener(new UnityEngine.Events.UnityAction(() => Back()));
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        panel.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        panel.DOScale(Vector3.one, 1f).SetEase(Ease.OutQuint);


        // Icons from the previous opening are removed before new ones are added under the same
        // parent.
        for (int i = 0; i < this.weaponList.childCount; i++)
        {
            Destroy(this.weaponList.GetChild(i).gameObject);
        }


        float time = 0;
        int killcount = 0;
        gold = 0;
        int core = 0;
        var sm = GameManager.GetManager<StatisticManager>();
        sm.GetOnceData(ref time, ref killcount, ref gold, ref core);//玩家重生后就会重置，结算时取得的最后存活的数据

        timeText.text = GlobalFunction.TimeToStringSpecial(time);
        coinText.text = string.Format("{0:000}", gold);
        enemyKillText.text = string.Format("{0:000}", killcount);

        var playerList = GameManager.GetManager<LogicManager>().GetPlayers();
        List<Sprite> weaponList = new List<Sprite>();

        for (int i = 0; i < playerList.Count; i++)
        {
            weaponList.AddRange(playerList[i].creature.GetWeaponList());
        }

        for (int i = 0; i < weaponList.Count; i++)
        {
            GameObject weaponIcon = GameObject.Instantiate(this.weaponIconPrefab);
            weaponIcon.transform.SetParent(this.weaponList);
            weaponIcon.transform.localRotation = Quaternion.identity;
            weaponIcon.transform.localScale = Vector3.one;

            var im = weaponIcon.GetComponent<Image>();
            im.sprite = weaponList[i];

            // Icons taller than 90 units are scaled down to height 90 keeping the aspect ratio, so
            // a 60 x 180 sprite becomes 30 x 90.
            var r = weaponList[i].textureRect.size;
            if (r.y > 90)
            {
                r.x /= r.y / 90;
                r.y = 90;
            }

            im.rectTransform.sizeDelta = r;

        }



        // Each recorded boss key is matched against the configured poses, and every match is
        // appended to spriteObjs in key order.
        var keys = sm.GetBossKeys();

        foreach (var key in keys)
        {
            foreach (var boss in bossPoses)
            {
                if (boss.key == key)
                {
                    spriteObjs.Add(boss.pose);
                }
            }
        }

        StartCoroutine(BossPoseCoroutine());

        StartCoroutine(DelayClose());

        StartCoroutine(CoinToCoreCoroutine(gold, core));

    }

    /// <summary> 金币转核心动画 </summary>
    private IEnumerator CoinToCoreCoroutine(int gold, int core)
    {
        // 显示颜色
        var coinColor = new Color32(255, 185, 73, 255);
        var coreColor = new Color32(217, 255, 45, 255);
        var middleColor = new Color32(73, 73, 73, 255);
        // 临时核心变量
        var currentCore = core;
        coinText.color = coinColor;
        coreText.color = middleColor;
        // 初值
        coinText.text = string.Format("{0:000}", gold);
        coreText.text = string.Format("{0:000}", currentCore);
        var goldToCoreRate = GlobalConstant.Setting_CoinToCoreRate;
        // With less gold than one rate, only the starting values are shown. Otherwise the 5.5
        // second pause and each step pause use real time, as the tweens do through
        // SetUpdate(true), so the animation runs even when the time scale is zero.
        if (gold < goldToCoreRate) yield break;
        // 当前核心与转换时的比例
        yield return new WaitForSecondsRealtime(5.5f);
        // 此次动画需添加的核心数量
        var maxCore = gold / goldToCoreRate;
        Tween tween1 = null, tween2 = null;
        // 中场金币转核心动画
        var scale = coinText.rectTransform.localScale;
        // Each step converts one rate's worth of gold into one core; leftover gold below the rate
        // adds none, so ratio ends at 1.
        while (gold >= goldToCoreRate)
        {
            // 旧数小和大时有不同的渐变时间
            var time = Mathf.Max(0.05f, 50f / gold);
            // Step pauses shrink as gold runs down: 200 gold waits 0.25 seconds, while from 1000
            // gold up the 0.05 second floor applies.
            yield return new WaitForSecondsRealtime(time);
            // 每次递增的核心数量
            currentCore++;
            gold -= goldToCoreRate;
            // With a rate of 10 and 35 gold, maxCore is 3 and ratio goes 1/3, 2/3, then 1 over the
            // three steps, while 5 gold stays unconverted.
            var ratio = (currentCore - core) * 1f / maxCore;
            coinText.color = ((Color)middleColor - (Color)coinColor) * ratio + (Color)coinColor;
            coreText.color = ((Color)coreColor - (Color)middleColor) * ratio + (Color)middleColor;
            coreText.text = string.Format("{0:000}", currentCore);
            // Running punches are killed and scales reset first, so rapid steps do not stack scale
            // offsets.
            tween1?.Kill();
            tween2?.Kill();
            coinText.rectTransform.localScale = scale;
            coreText.rectTransform.localScale = scale;
            // On the last step the coin text gets no punch, the core text a larger one, and the
            // finishing sound plays instead of the step sound.
            tween1 = coinText.rectTransform.DOPunchScale(Vector3.one * (ratio >= 1 ? 0 : 0.1f), 0.1f, 10)
                .SetUpdate(true);
            tween2 = coreText.rectTransform.DOPunchScale(Vector3.one * (ratio >= 1 ? 0.35f : 0.1f), 0.1f, 10)
                .SetUpdate(true);
            if (ratio < 1) SFXManager.SharedInstance.PlayGlobalUISound("CoinToCore");
            else SFXManager.SharedInstance.PlayGlobalUISound("CoinToCoreDone");
        }
    }

    private IEnumerator BossPoseCoroutine()
    {
        // 默认关闭
        foreach (var item in spriteObjs)
        {
            item.SetActive(false);
        }

        // 无Boss时什么也不做
        if (spriteObjs.Count == 0)
            yield break;

        // 先开启第一只
        var index = 0;
        while (true)
        {
            // Each pose stays visible for six seconds before the next is shown, wrapping to the
            // first after the last; the loop ends only when the coroutine is stopped.
            spriteObjs[index].SetActive(true);
            yield return new WaitForSeconds(6);
            spriteObjs[index].SetActive(false);
            index = (index + 1) % spriteObjs.Count;
        }

    }


    private IEnumerator DelayClose()
    {
        isCloseValid = false;
        yield return new WaitForSeconds(2f);
        isCloseValid = true;
    }


    public override void OnUISubmit()
    {
        // Submit is ignored until DelayClose has run for two seconds, so the panel cannot close
        // right after opening.
        if (!isCloseValid) return;
        base.OnUISubmit();
        Back();
    }

    private void Back()
    {
        gameObject.SetActive(false);

        var logic = GameManager.GetManager<LogicManager>();

        if (!JRNetworkManager.Instance.IsSinglePlayer)
        {
            ClientManager.Instance.CmdBackToBasement();
        }
        else
        {
            // In single player, a pass count of exactly 1 at degree 0, 3 or 6 clears the players
            // and loads the tip scene with the matching tips queued; any other case returns to the
            // basement.
            if (logic.HardModeDegree == 0 && GameManager.GetManager<DataManager>().GetPassGameCount(0) == 1)
            {
                logic.ClearPlayer();
                TipScene.tips.Add(TipType.HardModeOpen);
                SceneStorageManager.SharedInstance.LoadNewScene("TipScene");
            }
            else if (logic.HardModeDegree == 3 && GameManager.GetManager<DataManager>().GetPassGameCount(3) == 1)
            {
                logic.ClearPlayer();
                TipScene.tips.Add(TipType.HardModeMore);
                TipScene.tips.Add(TipType.BossRushOpen);
                SceneStorageManager.SharedInstance.LoadNewScene("TipScene");
            }
            else if (logic.HardModeDegree == 6 && GameManager.GetManager<DataManager>().GetPassGameCount(6) == 1)
            {
                logic.ClearPlayer();
                TipScene.tips.Add(TipType.HardModeMore);
                SceneStorageManager.SharedInstance.LoadNewScene("TipScene");
            }
            else
            {
                ClientManager.Instance.CmdBackToBasement();
            }
        }



    }
}

/// <summary>
/// Pairs a boss key from the statistics manager with the pose object shown for it on the clear
/// panel.
/// </summary>
[System.Serializable]
public class BossPose
{
    public string key;
    public GameObject pose;
}
