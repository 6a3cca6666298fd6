/*
 * Implements a chest whose reward is drawn at random from a list of outcomes. On the server, Init
 * rolls three candidates (one from the whole list, one bad, one good), picks the real result
 * uniformly among them, and sends all four to clients so the preview cards and the result card
 * show each outcome's term, icon and good or bad frame. The rolls and the opened flag are saved
 * through a StorageItem set up in Awake, so a restored chest keeps its result instead of rolling
 * again. When opened, DropLoot applies the effect chosen by the result's position in states, and
 * RPCs copy level flags to remote clients.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NorbeVex;
using Mirror;
using I2.Loc;
using UnityEngine.UI;

[System.Serializable]
public class BoxCard
{
    public GameObject card;
    public Localize localizeText;
    public SpriteRenderer resultIcon;
    public SpriteRenderer boxFrame;
}

[System.Serializable]
public class RandomState
{
    [TermsPopup()]public string term;
    public float rate;
    public Sprite icon;
    public bool isBad;
}

public class TreasureChestRandom : TreasureChest,IDamageable
{
    /// <summary>
    /// Outcome table. An outcome's position here is the number DropLootFunction switches on, so
    /// reordering the list changes which effect each entry triggers.
    /// </summary>
    public List<RandomState> states;
    public GameObject boxPrefab;
    public GameObject boxSmoke;

    /// <summary>
    /// Preview cards. RpcLoadBoxCards fills exactly three of them, and Awake sizes indexs from this
    /// array's length.
    /// </summary>
    public BoxCard[] boxCards;
    public BoxCard resultCard;
    public Sprite goodFrame;
    public Sprite badFrame;

    private PlayerObject playerObject;
    /// <summary>
    /// Positions in states of the candidate outcomes shown on boxCards.
    /// </summary>
    private int[] indexs;
    /// <summary>
    /// Position in states of the outcome that is actually applied. Once rolled, it is one of the
    /// values in indexs.
    /// </summary>
    private int index;
    /// <summary>
    /// Hidden boxes built by RpcPreLoadBoxs and revealed by BoxCoroutine when the result is 9.
    /// </summary>
    private List<GameObject> boxList;
    /// <summary>
    /// Set once the roll has happened, so an Init after a restore reuses the saved indexs and
    /// index.
    /// </summary>
    private bool hadLoad;
    protected override void Awake()
    {
        base.Awake();
        indexs = new int[boxCards.Length];
        // Reuses an existing StorageItem or adds one. The first callback saves state and the
        // second restores it under the same keys, for example Index0, Index1 and Index2 for three
        // cards.
        StorageItem storageItem = GetComponent<StorageItem>() == null? gameObject.AddComponent<StorageItem>():GetComponent<StorageItem>();
        storageItem.Setup(()=>{
            storageItem.SetData("HadLoad",hadLoad);
            storageItem.SetData("HadOpen",hadOpen);
            for (int i = 0; i < boxCards.Length; i++)
            {
                storageItem.SetData("Index"+i,indexs[i]);
            }
            storageItem.SetData("Index",index);
        },()=>{hadLoad = (bool)storageItem.GetData("HadLoad");
                hadOpen = (bool)storageItem.GetData("HadOpen");
                for (int i = 0; i < boxCards.Length; i++)
                {
                    indexs[i] = (int)storageItem.GetData("Index"+i);
                }
                index = (int)storageItem.GetData("Index");
        });
    }
    protected override void Init()
    {
        base.Init();
        // Rolling and broadcasting run only on the server. Clients get the outcome through the
        // RPCs.
        if (!NetworkServer.active)
        {
            return;
        }
        // An opened chest is shown in its open pose with its cards hidden, and its interaction is
        // ended.
        if (hadOpen)
        {
			RpcOpen();
            EndInteraction();
        }
        else
        {
            if (!hadLoad)
            {
                hadLoad = true;
                List<RandomState> pools = new List<RandomState>();
                pools.AddRange(states);
                // The first candidate is drawn from all states. Each pick is removed from pools,
                // so the three candidates are distinct entries.
                RandomState state = RandomGet(pools);
                indexs[0] = GetIndexByState(state);
                pools.Remove(state);
                
                // The second candidate is restricted to bad outcomes and the third to good ones,
                // among the entries not yet picked.
                state = RandomGet(pools,true);
                indexs[1] = GetIndexByState(state);
                pools.Remove(state);
                
                state = RandomGet(pools,false);
                indexs[2] = GetIndexByState(state);
                pools.Remove(state);

                // Integer Random.Range excludes its upper bound, so each of the three candidates
                // has an equal chance of becoming the real result.
                index = indexs[Random.Range(0,indexs.Length)];
            }
            // Outcome 9 needs its boxes built before opening so that BoxCoroutine can reveal them.
            switch (index)
            {
                case 9:
                    RpcPreLoadBoxs();
                    break;
            }
            
        }
        // Sent on every server Init, including after a restore, so clients always show the stored
        // roll.
        RpcLoadBoxCards(indexs[0],indexs[1],indexs[2],index);
    }

	[ClientRpc]
	private void RpcOpen()
	{
		foreach (var item in boxCards)
        {
            item.card.SetActive(false);
        }
        GetComponent<Animator>().CrossFade("open_idle",0);
	}

    [ClientRpc]
    private void RpcPreLoadBoxs()
    {
        float angle = 0;
        float disance = 2f;
        boxList = new List<GameObject>();
        List<GameObject> smokeList = new List<GameObject>();
        int count = 25;
        for (int i = 0; i < count; i++)
        {
            GameObject obj = GameObject.Instantiate(boxPrefab);
            // Places each box on a spiral around the chest, using the direction from angle and the
            // radius from disance, plus a random offset of length one. For example, box 0 sits at
            // radius 2 and box 24 at radius 2 + 24 × 0.1 = 4.4.
            obj.transform.position =Quaternion.Euler(0,0,Random.Range(0f,360f)) * Vector3.right + transform.position + Quaternion.Euler(0,0,angle) * Vector3.right * disance;
            boxList.Add(obj);
            GameObject smoke = PoolManager.SharedInstance.GetEntity(boxSmoke);
            smokeList.Add(smoke);
            // Integer Random.Range adds 15 to 29 degrees per box.
            angle += Random.Range(15,30);
            disance+=0.1f;
        }
        // Boxes and smoke entities are hidden right after creation and stay hidden until
        // BoxCoroutine runs.
        for (int i = 0; i < count; i++)
        {
            boxList[i].SetActive(false);
            smokeList[i].SetActive(false);
        }
    }
    [ClientRpc]
    private void RpcLoadBoxCards(int index1,int index2,int index3,int realIndex)
    {
        indexs = new int[]{index1,index2,index3};
        for (int i = 0; i < 3; i++)
        {
            // Each preview card shows its candidate's term and icon, with badFrame for outcomes
            // flagged isBad and goodFrame for the rest.
            boxCards[i].localizeText.Term = states[indexs[i]].term;
            boxCards[i].resultIcon.sprite = states[indexs[i]].icon;
            boxCards[i].boxFrame.sprite = states[indexs[i]].isBad?badFrame:goodFrame;
        }
        // The result card shows the outcome that DropLoot will apply.
        resultCard.localizeText.Term = states[realIndex].term;
        resultCard.resultIcon.sprite = states[realIndex].icon;
        resultCard.boxFrame.sprite = states[realIndex].isBad?badFrame:goodFrame;

    }

    private int GetIndexByState(RandomState state)
    {
        // Matches by reference and returns -1 only if the state is absent. Init passes only
        // entries taken from states.
        for (int i = 0; i < states.Count; i++)
        {
            if (states[i] == state)
            {
                return i;
            }
        }
        return -1;
    }

    private RandomState RandomGet(List<RandomState> states,bool? isBad = null)
    {
        // Works on a copy so the caller's list is left unchanged.
        List<RandomState> pool = new List<RandomState>();
        pool.AddRange(states);
        if (isBad != null)
        {
            // Keeps only entries whose isBad equals the requested value. The i-- makes up for the
            // shift after RemoveAt, so no entry is skipped.
            for (int i = 0; i < pool.Count; i++)
            {
                if (pool[i].isBad != isBad)
                {
                    pool.RemoveAt(i);
                    i--;
                }
            }
        }

        float[] rates = new float[pool.Count];
        for (int i = 0; i < pool.Count; i++)
        {
            rates[i] = pool[i].rate;
        }

        // Rates are listed in pool order, so the position returned by Choose maps straight back to
        // pool.
        int index = GlobalFunction.Choose(rates);
        return pool[index];
    }

    public override void OnInteraction(PlayerObject target)
    {
        base.OnInteraction(target);
        // Remembers the interacting player, who receives the reward in DropLoot.
        playerObject = target;
    }

    public override void DropLoot()
    {
        if (!NetworkServer.active)
        {
            return;
        }
        // hadOpen is set before the loot is applied, so a later save restores the chest as opened.
        hadOpen = true;
        EndInteraction();
        DropLootFunction(playerObject,index);
    }


    /// <summary>
    /// Each case number is a position in states and must stay aligned with that list.
    /// </summary>
    public void DropLootFunction(PlayerObject playerObject,int index)
    {
        LevelManager loot = GameManager.GetManager<LevelManager>();
        switch (index)
        {
            case 0:
                new SkillHealHp(10,playerObject).Cast();
                break;
            case 1:
                playerObject.HealShield(5);
                break;
            case 2:
                EventDispatcher.Instance.Raise(new CoreDropEvent(10,container.ShowPositionInWorld));
                break;
            case 3:
                loot.ShowAllMap();
                break;
            case 4:
                loot.LostCurrentMap();
                break;
            case 5:
                loot.ResetCurrentLevel();
                // Clears scene storage on the server, and the RPC clears it on remote clients.
                SceneStorageManager.SharedInstance.ClearData();
                RpcClearSceneStorageData();
                break;
            case 6:
                List<GameMode> gameModes = new List<GameMode>();
                gameModes.Add(new BoomGameMode());
                gameModes.Add(new DebuffWhenHurtGameMode());
                gameModes.Add(new FasterGameMode());
                gameModes.Add(new PoisonGameMode());
                gameModes.Add(new SineBulletGameMode());
                gameModes.Add(new SmallViewGameMode());
                // Picks one of six game modes uniformly, appends its translated description to the
                // result card text on a new line, and pushes the full string to clients.
                int gamemodeIndex = Random.Range(0,gameModes.Count);
                loot.AddGameMode(gameModes[gamemodeIndex]);
				Text text = resultCard.localizeText.GetComponent<Text>();
				RpcSetText(text.text + "\n" + LocalizationManager.GetTranslation(gameModes[gamemodeIndex].describeTerm));
                break;
            case 7:
                // Integer range, so the drop is 100 to 149 coins.
                EventDispatcher.Instance.Raise(new CoinDropEvent(Random.Range(100,150),container.ShowPositionInWorld));
                break;
            case 8:
                loot.IsShopFree = true;
                RpcSetShopFree();
                break;
            case 9:
                // Reveals the boxes prepared during Init.
                StartCoroutine(BoxCoroutine());
                break;
            case 10:
                Weapon weapon = GameManager.GetManager<LootManager>().GenerateLevelWeapon(0,0,0).GetComponent<Weapon>();
                playerObject.ReplaceWeapon(weapon);
                break;
            case 11:
                playerObject.MaxHPChange(-2);
                break;
            case 12:
                StartCoroutine(LoadBossRoomCoroutine());
                break;
            case 13:
                loot.IsWeaponIncreaseDiscount = true;
                RpcWeaponIncreasseDiscount();
                break;
            case 14:
                playerObject.UpdateCurrentWeaponStar(3);
                break;
            case 15:
                playerObject.UpdateCurrentWeaponStar(0);
                break;
                
        }

        // Raised on every client after any outcome, including indexes that have no case.
        RpcRaiseLootRandomChestEvent();       
    }

	[ClientRpc]
	private void RpcSetText(string text)
	{
		Text t = resultCard.localizeText.GetComponent<Text>();
		t.text = text;
	}

    [ClientRpc]
    private void RpcSetShopFree()
    {
        // On a host, the server path has already set the flag, so only remote clients apply it
        // here.
        if (NetworkServer.active)
        {
            return;
        }
        LevelManager loot = GameManager.GetManager<LevelManager>();
        loot.IsShopFree = true;
    }

    [ClientRpc]
    private void RpcClearSceneStorageData()
    {
        if (NetworkServer.active)
        {
            return;
        }
        SceneStorageManager.SharedInstance.ClearData();
    }

    [ClientRpc]
    private void RpcWeaponIncreasseDiscount()
    {
        if (NetworkServer.active)
        {
            return;
        }
        LevelManager loot = GameManager.GetManager<LevelManager>();
        loot.IsWeaponIncreaseDiscount = true;
    }

    private IEnumerator BoxCoroutine()
    {
        // Activates and spawns one box every 0.05 s, so 25 boxes take about 1.25 s. Clients show
        // smoke at each box's position.
        for (int i = 0; i < boxList.Count; i++)
        {
            boxList[i].SetActive(true);
            NetworkServer.Spawn(boxList[i]);
            RpcSmoke(boxList[i].transform.position);
            yield return new WaitForSeconds(0.05f);
        }
    }

    [ClientRpc]
    private void RpcSmoke(Vector3 pos)
    {
        GameObject smoke = PoolManager.SharedInstance.GetEntity(boxSmoke);
        smoke.transform.position = pos;
        
    }

    private IEnumerator LoadBossRoomCoroutine()
    {
        // Waits one second before loading the boss room.
        yield return new WaitForSeconds(1);
        GameManager.GetManager<LevelManager>().LoadRoom(RoomCategory.Boss);
    }

    [ClientRpc]
    void RpcRaiseLootRandomChestEvent()
    {
        EventDispatcher.Instance.Raise(new LootRandomChestEvent());
    }
}
public class LootRandomChestEvent:Event{}
