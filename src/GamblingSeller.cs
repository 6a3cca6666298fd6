/*
 * A networked gambling vendor where a player pays an escalating coin price and the server rolls
 * either a normal spin, which queues one weighted reward, or a self-destruct, which queues
 * several. On the server, OnInteraction charges the player and starts EndSpin or SelfDestroy.
 * Either path calls GenerateItem, which fills dropOutItems with hidden spawned objects or pending
 * coin and core counts, then fires an animator trigger four seconds later. DropOutItem later
 * releases the queue, clears it, re-enables the seller and recomputes the price. The index counter
 * drives price, destruction chance and burst size, and StorageItem persists it along with
 * hadDestroy and destroyRatio.
 */
using DG.Tweening;
using Mirror;
using SimpleJSON;
using NorbeVex;
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// One weighted roll option: rate is its weight for GlobalFunction.Choose, prefab supplies the id
/// for Hamburger and Candy, and prefab2 is instantiated for Bomb and Enemy.
/// </summary>
[Serializable]
public class Reward
{
    public RewardMode mode;
    public ItemObject prefab;
    public GameObject prefab2;
    public int rate;
}


/// <summary>
/// A queued payout: either a spawned but hidden object in go, or coin and core counts paid out one
/// unit event per count; canLoot false keeps LootObject disabled.
/// </summary>
public class DropOutItem
{
    public GameObject go;
    public bool isWeapon;
    public int coin;
    public int core;
    public bool canLoot = true;
}


public class GamblingSeller : InteractiveObject
{
    public int price = 10;
    public Reward[] rewards;

    /// <summary>
    /// Filled by GenerateItem and emptied by DropOutItem; entries wait here between purchase and
    /// release.
    /// </summary>
    private List<DropOutItem> dropOutItems = new List<DropOutItem>();
    public Transform outPosition;
    public GameObject boomMark;
    public Text welcomeText;
    public Text getMoneyText;

    private Animator animator;
    protected override Vector3 InfoPosition
    {
        get
        {
            return transform.position + new Vector3(0, 4.3f, 0);
        }
    }

    /// <summary>
    /// False while a spin or destruction is running; blocks interaction and highlight updates.
    /// </summary>
    private bool isEnable;
    /// <summary>
    /// Chance that a purchase destroys the seller, recomputed from index in UpdatePrice.
    /// </summary>
    private float destroyRatio;
    /// <summary>
    /// Incremented once per normal spin, before its reward is generated.
    /// </summary>
    private int index;

    private bool hadDestroy;

    private int coin, core;

    /// <summary>
    /// Registers save and load delegates; the load casts must match the saved types (bool, float,
    /// int) or unboxing throws.
    /// </summary>
    private void Awake()
    {
        StorageItem storageItem = GetComponent<StorageItem>();
        if (storageItem == null) storageItem = gameObject.AddComponent<StorageItem>();
        storageItem.Setup(delegate
        {
            storageItem.SetData("HadDestroy", hadDestroy);
            storageItem.SetData("DestroyRatio", destroyRatio);
            storageItem.SetData("Index", index);

        }, delegate
        {
            hadDestroy = (bool)storageItem.GetData("HadDestroy");
            destroyRatio = (float)storageItem.GetData("DestroyRatio");
            index = (int)storageItem.GetData("Index");
        });
    }

    protected override void Init()
    {
        base.Init();
        // A seller restored as destroyed is hidden and replaced by its boom mark.
        if (hadDestroy)
        {
            gameObject.SetActive(false);

            PoolManager.SharedInstance.GetEntity(boomMark).transform.position = transform.position;
        }

        animator = GetComponent<Animator>();
        interactionArea.radius = 2;

        isEnable = true;
        // Overwrites the serialized price with one derived from the restored index.
        UpdatePrice();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Shows any still-queued object and makes lootable ones pickable so rewards are not left
        // invisible; coin and core entries have no go and are skipped.
        foreach (var item in dropOutItems)
        {
            if (item.go != null)
            {
                if (item.canLoot)
                    item.go.GetComponent<LootObject>().enabled = true;
                item.go.SetActive(true);
            }
        }
    }

    public void Explosion()
    {
        if (!NetworkServer.active)
            return;

        // Server only: a neutral area explosion at the seller, then clients show the blast effect
        // and boom mark.
        var go = PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyAOEExplosion);
        var x = go.GetComponent<AOEExplosion>();
        x.Init(0, Faction.Neutral, 2, 8);
        x.Setup(4);
        go.transform.position = transform.position;

        RpcExplosion();
    }

    [ClientRpc]
    void RpcExplosion()
    {
        PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyFXBombBoomL).transform.position = PoolManager.SharedInstance.GetEntity(boomMark).transform.position = transform.position;
    }

    protected override void UpdateHighlight()
    {
        if (!isEnable)
            return;

        base.UpdateHighlight();

        // Sends the current price with the highlight so clients open the panel showing the right
        // amount.
        RpcUpdateHighlight(interactors.Count > 0, price);
    }

    [ClientRpc]
    void RpcUpdateHighlight(bool isHighlight, int price)
    {
        if (isHighlight)
        {
            if (animator.isActiveAndEnabled)
                animator.SetTrigger("playerCome");
            GameManager.GetManager<UIManager>().OpenUIPanel(GlobalConstant.KeyPanelPrice, this, InfoPosition, price);
        }
        else
        {
            if (animator.isActiveAndEnabled)
                animator.SetTrigger("playerLeave");
            GameManager.GetManager<UIManager>().CloseUIPanel(GlobalConstant.KeyPanelPrice, this);
        }
    }

    public override void OnInteraction(PlayerObject target)
    {
        if (!isEnable)
            return;

        // Payment succeeds only if UseCoin returns true; otherwise clients play a
        // squash-and-bounce.
        if (target.UseCoin(price))
        {
            RpcBuy();

            // Random.value is in [0,1), so a ratio of 0 never destroys; with index 3 the ratio is
            // 0.3, a 30% chance.
            if (UnityEngine.Random.value < destroyRatio)
            {
                StartCoroutine(SelfDestroy());
            }
            else
            {
                StartCoroutine(EndSpin());
            }

            return;
        }

        RpcNotEnough();
    }

    [ClientRpc]
    void RpcBuy()
    {
        GameManager.GetManager<UIManager>().CloseUIPanel(GlobalConstant.KeyPanelPrice, this);
        animator.SetTrigger("buy");
    }

    [ClientRpc]
    void RpcNotEnough()
    {
        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(transform.DOScale(new Vector3(1, 0.9f, 1), 0.1f));
        mySequence.Append(transform.DOScale(new Vector3(1, 1, 1), 0.6f).SetEase(Ease.OutElastic));
    }

    IEnumerator EndSpin()
    {
        // Disables the seller until DropOutItem re-enables it.
        isEnable = false;
        index++;

        GenerateItem();

        yield return new WaitForSeconds(4);

        RpcEndSpin();
    }

    [ClientRpc]
    void RpcEndSpin()
    {
        animator.SetTrigger("endSpin");
    }

    IEnumerator SelfDestroy()
    {
        // EndInteraction strips the colliders, so the seller cannot be used again; hadDestroy lets
        // the save record that.
        EndInteraction();

        isEnable = false;
        hadDestroy = true;

        RpcSelfDestroyBefore();

        // Burst size follows spins done: index 0 or 1 gives 2 rewards, index 4 gives 4, index 9
        // caps at 6.
        var rewardCount = Mathf.Clamp(index, 2, 6);

        for (int i = 0; i < rewardCount; i++)
        {
            GenerateItem();
        }

        yield return new WaitForSeconds(4);

        RpcSelfDestroy();
    }

    [ClientRpc]
    void RpcSelfDestroyBefore()
    {
        hadDestroy = true;
    }

    [ClientRpc]
    void RpcSelfDestroy()
    {
        animator.SetTrigger("burst");
    }
    public void GenerateItem()
    {
        var lm = GameManager.GetManager<LootManager>();
        // Weights are copied to floats; Choose returns the index of the picked reward.
        float[] rates = new float[rewards.Length];

        for (int i = 0; i < rewards.Length; i++)
        {
            rates[i] = rewards[i].rate;
        }

        int rat = GlobalFunction.Choose(rates);

        GameObject newLoot = null;
        switch (rewards[rat].mode)
        {
            // Coin and core rewards spawn nothing now; DropOutItem pays them as events.
            case RewardMode.OneCoin:
                dropOutItems.Add(new DropOutItem { coin = 1 });
                break;
            case RewardMode.Core:
                dropOutItems.Add(new DropOutItem { core = 5 });
                break;
            case RewardMode.Bomb:
            case RewardMode.Enemy:
                // Bomb and Enemy objects are network-spawned and queued with canLoot false.
                newLoot = Instantiate(rewards[rat].prefab2);
                NetworkServer.Spawn(newLoot, null);
                dropOutItems.Add(new DropOutItem { go = newLoot, canLoot = false });
                break;
            case RewardMode.Hamburger:
            case RewardMode.Candy:
                newLoot = lm.GenerateItem(rewards[rat].prefab.id);
                dropOutItems.Add(new DropOutItem { go = newLoot });
                break;
            case RewardMode.Weapon:
                newLoot = lm.GenerateLevelWeapon(0, 0, 0);
                dropOutItems.Add(new DropOutItem { go = newLoot, isWeapon = true });
                break;
            case RewardMode.Buff:
                newLoot = lm.GenerateMonumentItem(null, true);
                dropOutItems.Add(new DropOutItem { go = newLoot });
                break;
            case RewardMode.Pet:
                newLoot = lm.GenerateChestPet(true);
                dropOutItems.Add(new DropOutItem { go = newLoot });
                break;
            case RewardMode.HealShieldItem:
                newLoot = lm.GenerateItem("HealShieldItem", true);
                dropOutItems.Add(new DropOutItem { go = newLoot });
                break;
            case RewardMode.AddBuffCountItem:
                newLoot = lm.GenerateItem("AddBuffCountItem", true);
                dropOutItems.Add(new DropOutItem { go = newLoot });
                break;
            case RewardMode.WeaponBuff:
                newLoot = lm.GenerateChestWeaponBuffItem();
                dropOutItems.Add(new DropOutItem { go = newLoot });
                break;
        }

        // Only spawned objects are registered with LootManager and parked hidden below outPosition
        // until dropped.
        if (newLoot != null)
        {
            GameManager.GetManager<LootManager>().AddLootObject(newLoot);
            RpcInitLoot(newLoot, outPosition.position + new Vector3(0, -1.5f, 0));
        }
    }

    [ClientRpc]
    void RpcInitLoot(GameObject go, Vector3 pos)
    {
        go.transform.position = pos;
        go.SetActive(false);
    }

    public void DropOutItem()
    {
        if (!NetworkServer.active)
            return;

        // Iterates a copy because entries without an object are removed from the list inside the
        // loop.
        var s = dropOutItems.ToArray();

        foreach (var item in s)
        {
            for (int i = 0; i < item.coin; i++)
            {
                var ev = new CoinDropEvent(1, outPosition.position);
                // Each unit is its own event, aimed downward and rotated by a random angle within
                // 30 degrees either way.
                ev.direction = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-30f, 30f)) * Vector2.down;
                EventDispatcher.Instance.Raise(ev);

            }
            for (int i = 0; i < item.core; i++)
            {
                var ev = new CoreDropEvent(1, outPosition.position);
                ev.direction = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-30f, 30f)) * Vector2.down;
                EventDispatcher.Instance.Raise(ev);
            }

            if (item.go == null)
            {
                dropOutItems.Remove(item);
            }
        }

        for (int i = 0; i < dropOutItems.Count; i++)
        {
            // Spreads objects sideways by i minus Count/2 with integer division: 3 items sit at
            // -1, 0, 1 and 4 at -2, -1, 0, 1, plus a random jitter.
            DropThing(dropOutItems[i].go, dropOutItems[i].canLoot, dropOutItems[i].isWeapon, Vector3.right * (i - (dropOutItems.Count / 2)) * 1 + GlobalFunction.GetRandomOffset(0, 0.5f));
        }

        dropOutItems.Clear();

        // Re-enables the seller, then recomputes the price from the new index and re-sends the
        // highlight.
        isEnable = true;
        UpdatePrice();
        UpdateHighlight();
    }

    private void DropThing(GameObject newLoot, bool canLoot = true, bool isWeapon = false, Vector3? offset = null)
    {
        // Shows the object at outPosition and animates it 1.5 units lower plus the offset;
        // LootObject is enabled only when that drop completes, so it cannot be picked up
        // mid-flight.
        newLoot.SetActive(true);
        newLoot.transform.position = outPosition.position;
        var targetPosition = newLoot.transform.position + new Vector3(0, -1.5f, 0) + (offset ?? Vector3.zero);
        GlobalFunction.DropSomeThing(newLoot, targetPosition, null, delegate
        {
            if (canLoot)
                newLoot.GetComponent<LootObject>().enabled = true;
        });
        RpcDropThing(newLoot, outPosition.position, targetPosition);
    }

    [ClientRpc]
    void RpcDropThing(GameObject go, Vector3 startPos, Vector3 targetPos)
    {
        // On a host the server side already animated the object, so the replay is skipped.
        if (NetworkServer.active)
            return;
        go.SetActive(true);
        go.transform.position = startPos;
        GlobalFunction.DropSomeThing(go, targetPos, null, null);
    }

    void UpdatePrice()
    {
        if (!NetworkServer.active)
            return;

        // Price is 20 plus 20 per spin: index 0 costs 20, index 2 costs 60.
        price = 20 + index * 20;
        RpcUpdatePrice(price);
        // destroyRatio is 0.2 per spin minus 0.3, floored at 0: index 1 gives 0, index 2 gives
        // 0.1, index 5 gives 0.7.
        destroyRatio = (index * 0.2f) - 0.3f >= 0 ? ((index * 0.2f) - 0.3f) : 0;
    }

    [ClientRpc]
    private void RpcUpdatePrice(float price)
    {
        // The price is substituted into the translated templates.
        welcomeText.text = string.Format(LocalizationManager.GetTranslation("randomState_label_welcome"), price);
        getMoneyText.text = string.Format(LocalizationManager.GetTranslation("randomState_label_confirm"), price);
    }

    protected override void EndInteraction()
    {
        base.EndInteraction();

        // Colliders are removed on the server first, then on remote clients, and the highlight is
        // refreshed afterward.
        DestroyColliderFunction();
        RpcDestroyCollider();

        UpdateHighlight();
    }
    [ClientRpc]
    private void RpcDestroyCollider()
    {
        if (NetworkServer.active)
            return;

        DestroyColliderFunction();
    }

    private void DestroyColliderFunction()
    {
        var cs = GetComponentsInChildren<Collider2D>();
        foreach (var item in cs)
        {
            Destroy(item);
        }
    }
}
