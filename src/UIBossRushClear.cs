/*
 * Boss-rush completion screen, built in Init. It may unlock one random eligible weapon, saves the
 * run's time as a boss-rush record, and fills in the time, new-record sign, player avatars,
 * difficulty stars and weapon unlock notice. When a server is active it also hands the game finish
 * and player clearing to the wait-for-RPC helper. Submit is ignored for the first two seconds and
 * afterwards asks the client manager to return to the basement.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using Mirror;
using NorbeVex;
using NorbeVex.Logic.Action;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIBossRushClear : UIBase
{
    private bool isCloseValid = false;
    private bool isCouple=false;
    
    public Button confirmButton;
    public Image avatar1;
    public Image avatar2;
    public RectTransform tvDisplay;
    public TextMeshProUGUI timeText;
    public GameObject newRecordSign;

    public List<GameObject> starList;
    
    public GameObject weaponObj;
    public Image weaponImage;
    public Text unlockTipText;
    public override void Init()
    {
        base.Init();
        
        LogicManager logic = GameManager.GetManager<LogicManager>();
        DataManager data = GameManager.GetManager<DataManager>();
        
        //随机解锁一把武器
        WeaponDefine weapon = null;
        // A weapon qualifies when its LockLevel is a boss-rush unlock, it is not yet available,
        // and the difficulty is at least LockLevel-1; e.g. LockLevel 3 needs HardModeDegree 2 or
        // more.
        List<WeaponDefine> lockedItem = data.config.Weapon.FindAll(x => data.IsNeedUnlockByBossRush(x.LockLevel) && !data.IsItemAvailable(x.Key) && logic.HardModeDegree >= x.LockLevel - 1);
        if (lockedItem.Count > 0)
        {
            // The integer Random.Range excludes its upper bound, so any index from 0 to Count-1
            // can be picked.
            weapon = lockedItem[Random.Range(0, lockedItem.Count)];
            data.SetItemAvailable(weapon.Key);
        }

        //写入记录
        StatisticManager statistic = GameManager.GetManager<StatisticManager>();
        float time = 0;
        int cat = 0;
        int kill = 0;
        int damage = 0;
        int hardModeDegree = logic.HardModeDegree;

        // Fills all four values by reference; only the time is used on this screen.
        statistic.GetOnceData(ref time,ref cat, ref kill, ref damage);
        
        Character[] characters = logic.GetCharacters().ToArray();
        // Two or more characters count as a pair: the second avatar and second sound are used only
        // then.
        isCouple = characters.Length > 1;
        // Returns whether this run set a new record, which shows the record sign.
        var isNewRecord = data.SetBossRushRecord(time, characters, hardModeDegree);

        //设置展示信息
        timeText.text = GlobalFunction.TimeToStringSpecial(time);
        newRecordSign.SetActive(isNewRecord);
        avatar1.sprite = Resources.Load<Sprite>("Textures/PlayerAvatar/" + characters[0]);
        avatar1.SetNativeSize();
        avatar2.gameObject.SetActive(isCouple);
        if (isCouple)
        {
            avatar2.sprite = Resources.Load<Sprite>("Textures/PlayerAvatar/" + characters[1]);
            avatar2.SetNativeSize();
        }

        Vector2 pos = tvDisplay.anchoredPosition;
        // Any nonzero difficulty moves the TV display up (y 53 instead of 28) and shrinks it to
        // 92%.
        pos.y = hardModeDegree != 0 ? 53 : 28;
        tvDisplay.anchoredPosition = pos;
        tvDisplay.localScale = (hardModeDegree != 0 ? 0.92f : 1f) * Vector3.one;

        weaponObj.SetActive(weapon != null);
        if (weapon != null)
        {
            weaponImage.sprite =
                Resources.Load<GameObject>("Weapon/" + weapon.Prefab).GetComponent<SpriteRenderer>().sprite;
            weaponImage.SetNativeSize();
            string weaponName = LocalizationManager.GetTranslation(weapon.Key);
            unlockTipText.text = string.Format(LocalizationManager.GetTranslation("menu_label_unlockWeaponTip"),
                weaponName);
        }

        for (int i = 0; i < starList.Count; i++)
        {
            // Lights one star per difficulty level: degree 2 shows stars 0 and 1, and degree 0
            // shows none.
            starList[i].SetActive(hardModeDegree > i);
        }

        if (NetworkServer.active)
        {
            // Runs only where a network server is active; the game finish and player clearing are
            // passed as a callback to WaitForRpc on the client manager.
            GlobalFunction.WaitForRpc(ClientManager.Instance, () =>
            {
                logic.GameFinish(true);
                logic.ClearPlayer();
            });
        }

        if (confirmButton != null)
        {
            confirmButton.onClick.AddListener(() =>
            {
                // The button goes through OnUISubmit, so it obeys the same two-second gate.
                OnUISubmit();
            });
        }

        StartCoroutine(DelayClose());
    }

    IEnumerator DelayClose()
    {
        // Submit stays blocked for two seconds after Init starts this coroutine.
        isCloseValid = false;
        yield return new WaitForSeconds(2);
        isCloseValid = true;
    }

    public override void OnUISubmit()
    {
        if (!isCloseValid)
            return;
        ClientManager.Instance.CmdBackToBasement();
    }

    public void PlayPlayerOutSoundFirst()
    {
        SFXManager.SharedInstance.PlayGlobalSound("PlayerIconOut");
    }

    public void PlayPlayerOutSoundSecond()
    {
        if (isCouple)
            SFXManager.SharedInstance.PlayGlobalSound("PlayerIconOut");
    }
}
