/*
 * Holds loot items on the server, keeps them hidden in a display container on clients while the
 * chest is closed, and scatters them when it opens. SetLoot and AddLoot spawn each item and send
 * it to clients. OnInteraction starts the open animation, and DropLoot, which runs only on the
 * server, hands each item to LootManager with a spread-out landing point. hadOpen marks an opened
 * chest so that the next scene load returns it to the pool. Serialize and Deserialize round-trip
 * the chest type, coin and core counts and the loot list as JSON.
 */
using UnityEngine;
using NorbeVex;
using DG.Tweening;
using Mirror;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine.SceneManagement;

public class TreasureChest : InteractiveObject, IDamageable
{
    public ChestType chestType;
    public CenterShow container;
    public GameObject chestOpenFXPrefab;
    protected int coinDrop;
    protected int coreDrop;

    /// <summary>
    /// Set by DropLoot and cleared by PutBack. While it is true, OnEnable replays the opened pose
    /// on clients and a scene load pools the chest.
    /// </summary>
    protected bool hadOpen = false;
    /// <summary>
    /// Blocks a second interaction once opening has started. It is reset on every enable so a
    /// reused pooled chest can be opened again.
    /// </summary>
    private bool isOpening = false;
    /// <summary>
    /// Hashed once so RpcOnDamage can compare it with shortNameHash.
    /// </summary>
    private int hashIdle = Animator.StringToHash("idle");
    private List<GameObject> lootList = new List<GameObject>();

    protected virtual void Awake()
    {
        // Only the server tracks scene loads. OnDestroy unsubscribes whether or not the server is
        // still running, since the host may stop before the chest is destroyed.
        if (!NetworkServer.active) return;

        SceneManager.sceneLoaded += OnSceneLoad;
    }
    protected override void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoad;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Client FIX
        if (NetworkServer.active && hadOpen)
        {
            // A chest re-enabled after opening jumps straight to open_idle on clients instead of
            // showing as closed.
            RpcOnEnable();
        }

        transform.localScale = Vector3.one;
        isOpening = false;
    }
    [ClientRpc]
    private void RpcOnEnable()
    {
        GetComponent<Animator>().CrossFade("open_idle", 0f);
    }

    public override bool CanInteractive(PlayerObject target)
    {
        if (!base.CanInteractive(target)) return false;
        if (isOpening) return false;

        return true;

    }
    /// <summary>
    /// Appends to lootList rather than replacing it, but overwrites the coin and core counts.
    /// </summary>
    public void SetLoot(List<GameObject> loots, int coinDrop = 0, int coreDrop = 0)
    {
        foreach(var loot in loots)
        {
            AddLoot(loot);
        }

        this.coinDrop = coinDrop;
        this.coreDrop = coreDrop;
    }
    public void AddLoot(GameObject loot)
    {
        if (loot != null)
        {
            lootList.Add(loot);
            // Items already spawned have a nonzero netId and are not spawned twice; the RPC that
            // follows needs the object to exist on clients.
            if (loot.GetComponent<NetworkIdentity>().netId == 0) NetworkServer.Spawn(loot);
            RpcSetLoot(loot);
        }
    }
    [ClientRpc]
    private void RpcSetLoot(GameObject loot)
    {
        // Hands the item to the container's display, then hides it until RpcDropLoot activates it
        // again.
        container.SetupShow(loot.transform);
        loot.transform.localScale = Vector3.one;
        loot.SetActive(false);
    }

    protected override void UpdateHighlight()
    {
        base.UpdateHighlight();

        // With no current interactor, null is sent in place of a player object.
        GameObject playerGO = CurrentInteractor != null ? CurrentInteractor.gameObject : null;
        RpcUpdateHighlight(interactors.Count > 0, playerGO);
    }

    [ClientRpc]
    private void RpcUpdateHighlight(bool isHighlight, GameObject playerGO)
    {
        if (isHighlight)
        {
            PlayerObject player = playerGO.GetComponent<PlayerObject>();

            GameManager.GetManager<UIManager>().OpenUIPanel(GlobalConstant.KeyPanelTip, this, InfoPosition, player);
        }
        else
        {
            GameManager.GetManager<UIManager>().CloseUIPanel(GlobalConstant.KeyPanelTip, this);
        }
    }

    public override void OnInteraction(PlayerObject target)
    {
        base.OnInteraction(target);

        // Only the animation starts here; DropLoot releases the items.
        RpcOnInteraction();

        isOpening = true;
    }
    [ClientRpc]
    private void RpcOnInteraction()
    {
        GetComponent<Animator>().SetTrigger("open");
    }

    public virtual void DropLoot()
    {
        if (!NetworkServer.active)
            return;

        hadOpen = true;
        EndInteraction();

        LootManager lootManager = GameManager.GetManager<LootManager>();
        // The chest leaves LootManager's tracked objects, and each released item is added inside
        // the loop.
        lootManager.RemoveLootObject(gameObject);

        for (int i = 0; i < lootList.Count; i++)
        {
            GameObject loot = lootList[i];
            // AddLoot has spawned every item already, so clients have the object the RPC refers
            // to.

            Vector3 endPos = loot.transform.position;
            float radius = Random.Range(1.4f, 1.6f);

            // Spreads items alternately left and right of their position. With 3 items the weights
            // are 0, 1 and 1, so item 0 stays centered, item 1 goes +radius and item 2 goes
            // -radius. With 2 items both weights are 1, giving -radius and +radius. Every item
            // also drops 0.3 lower.
            int weight = (i + 1 + (lootList.Count % 2 == 0 ? 1 : 0)) / 2;

            Vector3 dest = endPos + new Vector3(radius * (weight) * (i % 2 == 0 ? -1 : 1), -0.3f);

            Vector3? safePos = GlobalFunction.FindSafePos(dest);
            // FindSafePos may return null, in which case the raw offset point is used.
            dest = safePos != null ? (Vector3)safePos : dest;

            lootManager.AddLootObject(loot);
            RpcDropLoot(loot, dest);
        }

        // Coin and core
        EventDispatcher.Instance.Raise(new CoinDropEvent(coinDrop, container.ShowPositionInWorld));
        EventDispatcher.Instance.Raise(new CoreDropEvent(coreDrop, container.ShowPositionInWorld));

        RpcDropLootFX();
    }
    [ClientRpc]
    private void RpcDropLoot(GameObject loot, Vector3 endPos)
    {
        loot.SetActive(true);
        GlobalFunction.DropSomeThing(loot, endPos);
    }
    [ClientRpc]
    private void RpcDropLootFX()
    {
        GameObject fx = null;
        if (chestOpenFXPrefab != null)
        {
            fx = PoolManager.SharedInstance.GetEntity(chestOpenFXPrefab);
        }
        else
        {
            // Falls back to the shared chest-open effect when no prefab is assigned.
            fx = PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyFxChestOpen);
        }
        fx.transform.position = transform.position;
    }

    public void OnDamage(DamageInfo damageInfo)
    {
        RpcOnDamage();
    }
    [ClientRpc]
    private void RpcOnDamage()
    {
        Animator animator = GetComponent<Animator>();
        // The hit reaction plays only from idle, so it never interrupts the opening or the open
        // state.
        if (animator.GetCurrentAnimatorStateInfo(0).shortNameHash == hashIdle)
        {
            animator.SetTrigger("hited");
        }
    }

    // loot chest will being destory when player go back to map
    // so need to check if the chest is open and add it again if needed
    private void OnSceneLoad(Scene s, LoadSceneMode m)
    {
        if (hadOpen)
        {
            PutBack();
        }
    }
    public void PutBackAndSmoke()
    {
        if (!NetworkServer.active)
            return;

        ClientManager.Instance.RpcSpawnWithTransform(GlobalConstant.KeyFXSmokeS, transform.position, Quaternion.identity);

        PutBack();
    }
    /// <summary>
    /// Only the references to the loot items are cleared; the items themselves are not unspawned
    /// here. The chest goes back to the pool before it is unspawned.
    /// </summary>
    public void PutBack()
    {
        hadOpen = false;
        lootList.Clear();

        ResetInteraction();

        PoolManager.SharedInstance.PutBackEntity(gameObject);
        NetworkServer.UnSpawn(gameObject);
    }

    public JSONNode Serialize()
    {
        JSONObject json = new JSONObject();

        // The enum is stored as an int and cast back in Deserialize.
        json["ChestType"] = (int)chestType;
        json["CoinDrop"] = coinDrop;
        json["CoreDrop"] = coreDrop;

        JSONArray js = new JSONArray();
        foreach (var loot in lootList)
        {
            var loot_json = GameManager.GetManager<LootManager>().SerializeLoot(loot);
            js.Add(loot_json);
        }
        json["LootList"] = js;

        return json;
    }
    /// <summary>
    /// Runs only where the server is active, because it calls NetworkServer.Spawn. The JSON type
    /// only selects the prefab: Trap shares the Nice prefab, and any unlisted type keeps the Normal
    /// default. The chest is spawned before SetLoot so that the loot RPCs target a spawned object,
    /// and loot entries that deserialize to null are skipped.
    /// </summary>
    public static GameObject Deserialize(JSONNode json)
    {
        string chest_res = "Prefab/LootChest_Normal";

        ChestType type = (ChestType)json["ChestType"].AsInt;
        switch (type)
        {
            case ChestType.Normal:
            case ChestType.Guide:
                chest_res = "Prefab/LootChest_Normal";
                break;
            case ChestType.Nice:
                chest_res = "Prefab/LootChest_Nice";
                break;
            case ChestType.Pro:
            case ChestType.EndPro:
                chest_res = "Prefab/LootChest_Pro";
                break;
            case ChestType.Trap:
                chest_res = "Prefab/LootChest_Nice";
                break;
            case ChestType.Hurt:
                chest_res = "Prefab/LootChest_Hurt";
                break;
        }

        GameObject prefab = Resources.Load<GameObject>(chest_res);
        GameObject chest_GameObject = PoolManager.SharedInstance.TakeOutEntity(prefab);

        NetworkServer.Spawn(chest_GameObject);

        TreasureChest chest = chest_GameObject.GetComponent<TreasureChest>();
        List<GameObject> loots = new List<GameObject>();

        foreach (var item in json["LootList"])
        {
            var node = item.Value;

            GameObject obj = GameManager.GetManager<LootManager>().DeserializeLoot(node);
            if (obj != null)
            {
                loots.Add(obj);
            }
        }
        // The JSON coin and core nodes convert to int implicitly.
        chest.SetLoot(loots, json["CoinDrop"], json["CoreDrop"]);

        return chest_GameObject;
    }
}
