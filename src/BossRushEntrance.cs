/*
 * Runs a networked entrance that sends one player into the boss rush. It counts as unlocked when
 * any pass count for indices 3 to 9 is nonzero. When unlocked, highlighting shows price, record
 * and award UI on every client. When locked, highlighting shows only a chat icon, and interacting
 * shows random bubble lines. The server resolves each interaction and asks only that player's
 * client to check cores and confirm. Fly then runs a server coroutine that walks the player in and
 * launches them through client RPCs, then loads the boss rush and charges cores in the load
 * callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using Mirror;
using NorbeVex;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;

public class BossRushEntrance : InteractiveObject
{
    /// <summary>
    /// Checked against this client's cores before the confirm popup, but charged only after
    /// LoadBossRush calls back.
    /// </summary>
    public int coreCost = 10;
    public Vector3 recordOffset;
    public Vector3 priceOffset;

    /// <summary>
    /// One term is picked at random on each locked interaction, so the array needs at least one
    /// entry.
    /// </summary>
    [TermsPopup()]
    public string[] unactiveChats;
    /// <summary>
    /// Player-prefs key recording that the unlock tip timeline has already played.
    /// </summary>
    string bossRushTipKey = "BOSSRUSH_TIP";

    public GameObject cameraVirtual;
    public GameObject awardInfo;

    bool isUnlock = false;
    GameObject iconChat;
    Animator animator;
    /// <summary>
    /// Set by Fly; once it is set, OnInteraction ignores further requests.
    /// </summary>
    PlayerObject playerObject;
    /// <summary>
    /// Ignores which player asks; only the inherited canNotInteractive flag decides.
    /// </summary>
    public override bool CanInteractive(PlayerObject target)
    {
        return !canNotInteractive;
    }

    void Awake()
    {
        EventDispatcher.Instance.AddListener<ExitTentEvent>(OnExitTentEvent);

        DataManager dataManager = GameManager.GetManager<DataManager>();

        // Unlocked if any pass count for indices 3 through 9 is nonzero; the first hit ends the
        // scan.
        for (int i = 3; i < 10; i++)
        {
            if (dataManager.GetPassGameCount(i) != 0)
            {
                isUnlock = true;
                break;
            }
        }

        this.animator = GetComponent<Animator>();
        awardInfo.SetActive(false);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        EventDispatcher.Instance.RemoveListener<ExitTentEvent>(OnExitTentEvent);
    }

    void OnExitTentEvent(ExitTentEvent e)
    {
        // The tip plays at most once: only after unlock and while the pref is still false.
        if (!isUnlock) return;
        if (NorbeVexPlayerPrefs.GetBool(bossRushTipKey, false)) return;

        RpcOnExitTentEvent();
    }

    [ClientRpc]
    void RpcOnExitTentEvent()
    {
        // Written on each receiving client before enabling the PlayableDirector, so the check in
        // OnExitTentEvent stops the tip on later tent exits.
        NorbeVexPlayerPrefs.SetBool(bossRushTipKey, true);
        GetComponent<PlayableDirector>().enabled = true;
    }

    protected override void UpdateHighlight()
    {
        base.UpdateHighlight();

        // Pushes true to all clients while at least one interactor remains, and false otherwise.
        RpcUpdateHighlight(interactors.Count > 0);
    }

    [ClientRpc]
    void RpcUpdateHighlight(bool isHighlight)
    {
        UIManager uiManager = GameManager.GetManager<UIManager>();

        if (isHighlight)
        {
            // Unlocked: shows the core cost at priceOffset and the record at recordOffset, and
            // switches the animator and award info on; the unhighlight branch undoes each step.
            if (isUnlock)
            {
                uiManager.FruitCoreShow("BossRush");
                Vector3 pricePos = this.transform.position + this.priceOffset;
                uiManager.OpenUIPanel(GlobalConstant.KeyPanelCore, this, pricePos, coreCost);
                uiManager.BossRushRecordShow(this.transform.position + this.recordOffset);

                animator.SetBool("IsEnable", true);
                awardInfo.SetActive(true);
            }
            else
            {
                // The null check keeps repeated highlights from fetching a second pooled chat
                // icon.
                if (iconChat == null)
                {
                    iconChat = PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyIconChat);
                    iconChat.transform.position = InfoPosition;
                    return;
                }
            }
        }
        else
        {
            if (isUnlock)
            {
                uiManager.FruitCoreHide("BossRush");
                uiManager.CloseUIPanel(GlobalConstant.KeyPanelCore, this);
                uiManager.BossRushRecordHide();

                animator.SetBool("IsEnable", false);
                awardInfo.SetActive(false);
            }
            else
            {
                if (iconChat != null)
                {
                    // Deactivates the icon and clears the field so the next highlight fetches a
                    // new one.
                    iconChat.SetActive(false);
                    iconChat = null;
                }
            }
        }
    }

    public override void OnInteraction(PlayerObject target)
    {
        // Refused while a scene load is running or once a flight has started.
        if (SceneStorageManager.SharedInstance.IsLoading)
        {
            return;
        }

        if (playerObject != null)
        {
            return;
        }

        LogicManager logicManager = GameManager.GetManager<LogicManager>();
        var players = logicManager.GetPlayers();

        // Maps the interacting creature to its connection, so the reply reaches only that player's
        // client.
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].creature == target)
            {
                TargetOnInteraction(players[i].con, target.gameObject);
            }
        }
    }

    [TargetRpc]
    void TargetOnInteraction(NetworkConnection connection, GameObject playerGO)
    {
        UIManager uiManager = GameManager.GetManager<UIManager>();

        if (!isUnlock)
        {
            // Integer Random.Range excludes the upper bound, so the index runs from 0 to Length-1.
            int index = UnityEngine.Random.Range(0, unactiveChats.Length);
            string chat = unactiveChats[index];


            // Closing first lets a repeated interaction replace the current bubble rather than
            // stack a second one.
            uiManager.CloseUIPanel(GlobalConstant.KeyPanelBubbleChat, this);
            uiManager.OpenUIPanel(GlobalConstant.KeyPanelBubbleChat, this, InfoPosition, new TextReadI2(chat));

            if (iconChat != null)
            {
                iconChat.SetActive(false);
                iconChat = null;
                return;
            }
        }
        else
        {
            DataManager dataManager = GameManager.GetManager<DataManager>();
            if (dataManager.Core >= coreCost)
            {
                // The confirm callback sends a command carrying this entrance and the player
                // object.
                uiManager.OpenPopupWindow("menu_label_bossRushConfirm", null,
                    () => { ClientManager.Instance.CmdBossRushEntranceFly(gameObject, playerGO); });
            }
            else
            {
                uiManager.FruitCoreNotEnough();
            }
        }
    }

    public void Fly(GameObject playerGO)
    {
        playerObject = playerGO.GetComponent<PlayerObject>();
        StartCoroutine(Fly());
    }

    protected override void OnDrawGizmos()
    {
        base.OnDrawGizmos();
        Gizmos.DrawSphere(transform.position + recordOffset, 0.2f);
        Gizmos.DrawSphere(transform.position + priceOffset, 0.2f);
    }

    IEnumerator Fly()
    {
        // Loading stays locked under this key for the whole flight and is released just before
        // LoadBossRush.
        SceneStorageManager.SharedInstance.LockLoading("BossRushEntrance");

        LogicManager logicManager = GameManager.GetManager<LogicManager>();
        LevelManager levelManager = GameManager.GetManager<LevelManager>();
        DataManager dataManager = GameManager.GetManager<DataManager>();

        playerObject.HideCurrentWeapon("BossRush");
        // The weapon is hidden and the controller disabled under the same tag, so input cannot
        // move the player during the sequence.
        this.playerObject.GetComponent<PlayerController>().Disable("BossRush");

        RpcFlyBefore(playerObject.gameObject);

        bool isFinished = false;
        // Walks the player to 0.2 units below the entrance. The loop waits for the arrival
        // callback but gives up after about one second of frame time, e.g. 60 frames at 60 fps, so
        // a stuck path cannot stall the flight.
        playerObject.SeekTo(transform.position + new Vector3(0, -0.2f), () =>
        {
            playerObject.Idle();
            isFinished = true;
        });

        float timer = 0;
        while (!isFinished && timer < 1)
        {
            timer += Time.deltaTime;
            yield return 0;
        }

        // Snaps the player to the entrance and triggers Go, waits 0.7 s, launches, then waits 1.5
        // s before resetting and loading.
        RpcFly(playerObject.gameObject);

        yield return new WaitForSeconds(0.7f);

        RpcFly2(playerObject.gameObject);

        playerObject.InTrouble();

        yield return new WaitForSeconds(1.5f);
        levelManager.WaitResetGame();

        SceneStorageManager.SharedInstance.CancelLoading("BossRushEntrance");
        levelManager.LoadBossRush(() =>
        {
            ClientManager.Instance.CostCore(playerObject, coreCost);
        });
    }

    [ClientRpc]
    void RpcFlyBefore(GameObject playerGO)
    {
        // Turns on the entrance camera and moves the player's sprites to the top sorting layer.
        cameraVirtual.SetActive(true);

        BatchQueueY bqy = playerGO.GetComponent<BatchQueueY>();
        bqy.SetRendererLayer(BatchQueueY.SpriteRendererSortingLayerName.Top.ToString());
    }

    [ClientRpc]
    void RpcFly(GameObject playerGO)
    {
        animator.SetTrigger("Go");
        playerGO.transform.position = transform.position;
    }

    [ClientRpc]
    void RpcFly2(GameObject playerGO)
    {
        if (playerGO == null) return;

        PlayerObject playerObject = playerGO.GetComponent<PlayerObject>();

        // Parenting the player under a pivot at their center makes the spin turn around that
        // center. DontDestroyOnLoad keeps the pivot and its child through the scene load.
        GameObject tempGo = new GameObject("TempGO");
        GameObject.DontDestroyOnLoad(tempGo);

        tempGo.transform.position = playerObject.Center.position;
        playerGO.transform.SetParent(tempGo.transform);

        if (playerGO.GetComponent<PlayerOutMapCheck>() != null)
        {
            playerGO.GetComponent<PlayerOutMapCheck>().enabled = false;
        }

        // 1800 degrees added over 2 seconds is five full turns while the pivot rises 60 units
        // above the entrance. The pivot is destroyed when the move completes.
        tempGo.transform.DORotate(new Vector3(0, 0, 1800), 2, RotateMode.LocalAxisAdd);
        tempGo.transform.DOMove(this.transform.position + 60 * Vector3.up, 2).OnComplete(() =>
        {
            GameObject.Destroy(tempGo);
        });

    }
}
