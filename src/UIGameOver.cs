/*
 * Runs the game-over results panel. On enable it mutes the SFX mixer, fills time, gold and kill
 * counts from the statistics manager, spawns weapon icons and one death spot per player, and
 * starts the gold-to-core animation; every spawned object is tracked in onceGOList. On disable it
 * restores SFX volume from saved preferences, stops the BGM and destroys the tracked objects.
 * Buttons restart the run or return to the basement, through client commands when a network client
 * is active.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using NorbeVex;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;

public class UIGameOver : UIMenu
{
    public TextMeshProUGUI timeText;
    public TextMeshProUGUI coinText;
    public TextMeshProUGUI coreText;
    public TextMeshProUGUI enemyKillText;
    public Transform weaponList;

    public GameObject weaponIconPrefab;
    public AudioClip bgm;

    public RectTransform[] spotPosition;
    public RectTransform singleSpotPosition;
    public GameObject deathSpotPrefab;

    public AudioMixer sfxMixer;

    private List<GameObject> onceGOList;
    private int gold;

    protected override void OnEnable()
    {
        base.OnEnable();

        // Setting -80 dB silences SFX while the panel is open, and OnDisable sets the saved volume
        // back.
        sfxMixer.SetFloat("VOLUME", -80);

        float time = 0;
        int killcount = 0;
        gold = 0;
        int core = 0;
        var sm = GameManager.GetManager<StatisticManager>();
        sm.GetOnceData(ref time, ref killcount, ref gold, ref core); // 玩家重生后就会重置，结算时取得的最后存活的数据
        timeText.text = GlobalFunction.TimeToStringSpecial(time);
        coinText.text = string.Format("{0:000}", gold);
        enemyKillText.text = string.Format("{0:000}", killcount);

        onceGOList = new List<GameObject>();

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

            var im = weaponIcon.GetComponent<UnityEngine.UI.Image>();
            im.sprite = weaponList[i];

            // Sprites taller than 90 units are shrunk to height 90 with the aspect kept, so 120 x
            // 180 becomes 60 x 90.
            var r = weaponList[i].textureRect.size;
            if (r.y > 90)
            {
                r.x /= r.y / 90;
                r.y = 90;
            }

            im.rectTransform.sizeDelta = r;

            // Tracking each icon here lets OnDisable destroy it, so the next opening starts with
            // an empty list.
            onceGOList.Add(weaponIcon);
        }

        for (int i = 0; i < playerList.Count; i++)
        {
            var player = playerList[i];
            var deathGo = GameObject.Instantiate(this.deathSpotPrefab);
            deathGo.GetComponent<DeathSpot>().SetPlayer(player.creature.key);
            
            // The player's id picks the spot, and an id past the end of spotPosition falls back to
            // spot 0, so with four spots id 5 uses spot 0.
            var index = player.playerId;
            if (index > spotPosition.Length - 1) index = 0;


            // A lone player always goes to singleSpotPosition, whatever its id.
            if (playerList.Count == 1)
            {
                deathGo.transform.SetParent(singleSpotPosition.transform);
            }
            else
            {
                deathGo.transform.SetParent(spotPosition[index].transform);
            }

            deathGo.transform.localPosition = Vector3.zero;
            deathGo.transform.localScale = Vector3.one;

            onceGOList.Add(deathGo);
        }


        StartCoroutine(CoinToCoreCoroutine(this.gold, core));


    }

    /// <summary> 金币转核心动画 </summary>
    private IEnumerator CoinToCoreCoroutine(int gold, int core)
    {

        // 显示颜色
        var coinColor = new Color32(255, 185, 73, 255);
        var coreColor = new Color32(217, 255, 45, 255);
        var middleColor = new Color32(73, 73, 73, 255);

        // 临时核心变量
        int currentCore = core;
        coinText.color = coinColor;
        coreText.color = middleColor;
        // 初值
        coinText.text = string.Format("{0:000}", gold);
        coreText.text = string.Format("{0:000}", currentCore);

        int goldToCoreRate = GlobalConstant.Setting_CoinToCoreRate; // 当前核心与转换时的比例

        // Below one rate's worth of gold only the starting values are shown and the coroutine
        // ends.
        if (gold < goldToCoreRate)
            yield break;

        // Real-time waits and SetUpdate(true) tweens keep this animation running even if the time
        // scale is zero.
        yield return new WaitForSecondsRealtime(5.5f);

        // Number of cores this animation adds; leftover gold below the rate adds none.
        int maxCore = gold / goldToCoreRate; // 此次动画需添加的核心数量

        Tween tween1 = null, tween2 = null;
        // 中场金币转核心动画
        var scale = coinText.rectTransform.localScale;
        while (gold >= goldToCoreRate)
        {
            // 旧数小和大时有不同的渐变时间
            var time = Mathf.Max(0.05f, 50f / gold);
            // Pauses get shorter as gold grows: 100 gold waits 0.5 seconds, and 1000 gold or more
            // waits the 0.05 second floor.
            yield return new WaitForSecondsRealtime(time);
            currentCore++;   // 每次递增的核心数量
            gold -= goldToCoreRate;
            // ratio is the share of this animation's cores added so far; with a rate of 10 and 42
            // gold, maxCore is 4 and ratio runs 0.25, 0.5, 0.75, 1.
            var ratio = (currentCore - core) * 1f / maxCore;
            coinText.color = ((Color)middleColor - (Color)coinColor) * ratio + (Color)coinColor;
            coreText.color = ((Color)coreColor - (Color)middleColor) * ratio + (Color)middleColor;
            coreText.text = string.Format("{0:000}", currentCore);
            // Killing the previous punches and restoring the saved scale keeps quick steps from
            // piling up scale offsets.
            tween1?.Kill(); tween2?.Kill();
            coinText.rectTransform.localScale = scale;
            coreText.rectTransform.localScale = scale;
            // At ratio 1 the coin text stops punching and the core text punches harder, with the
            // finishing sound.
            tween1 = coinText.rectTransform.DOPunchScale(Vector3.one * (ratio >= 1 ? 0 : 0.1f), 0.1f, 10)
                .SetUpdate(true);
            tween2 = coreText.rectTransform.DOPunchScale(Vector3.one * (ratio >= 1 ? 0.35f : 0.1f), 0.1f, 10)
                .SetUpdate(true);
            if (ratio < 1) SFXManager.SharedInstance.PlayGlobalUISound("CoinToCore");
            else SFXManager.SharedInstance.PlayGlobalUISound("CoinToCoreDone");

        }
    }



    protected override void OnDisable()
    {
        base.OnDisable();

        // The volume comes from the saved SFX preference, or its default, converted to decibels.
        float volume = GlobalFunction.GetDbByRatio(NorbeVexPlayerPrefs.GetFloat(GlobalConstant.SFX_VOLUME, GlobalConstant.Setting_SFXVolume_Default));
        sfxMixer.SetFloat("VOLUME", volume);

        if (BGMManager.SharedInstance != null)
        {
            BGMManager.SharedInstance.StopBGM();
        }

        for (int i = 0; i < onceGOList.Count; i++)
        {
            Destroy(onceGOList[i]);
        }
        onceGOList.Clear();
    }

    public override void OnButtonClick(int index)
    {
        switch (index)
        {
            case 0:
                RestartGame();
                break;
            case 1:
                BackToBasement();
                break;
        }
    }

    /// <summary>
    /// 重开游戏
    /// </summary>
    public void RestartGame()
    {
        // With an active network client the restart goes through a client command, otherwise the
        // logic manager restarts locally.
        if (Mirror.NetworkClient.active) {
            ClientManager.Instance.CmdRestart();

        } else {
            GameManager.GetManager<LogicManager>().RestartGame();
        }

        gameObject.SetActive(false);
    }

    public void BackToBasement()
    {

        if (Mirror.NetworkClient.active) {

            ClientManager.Instance.CmdBackToBasement();

        } else {

            GameManager.GetManager<LogicManager>().BackToBasement();
        }

        gameObject.SetActive(false);
    }


    public void PlayGameOverBGM()
    {
        BGMManager.SharedInstance.PlayBGM(bgm);
    }


}
