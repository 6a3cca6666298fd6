/*
 * A networked station where a player spends core to raise their talent level by one, followed by a
 * timed training show. Through the InteractiveObject overrides, highlight changes reach every
 * client by ClientRpc, which switches the animator and shows the tip and cost UI. OnInteraction
 * sends a TargetRpc to the interacting player's connection; that client checks core and asks
 * ClientManager to start training, which leads to Train. The coroutine upgrades and charges the
 * player, locks them at trainPos, plays animations on fixed waits, then Recover restores them.
 * isUsing and usingPlayer hold the session and block new interactions and highlights while it
 * runs.
 */
using System.Collections;
using Mirror;
using Spine.Unity;
using NorbeVex;
using UnityEngine;

public class BodyIncreaser : InteractiveObject
{
    public Transform trainPos; 
    public UIBodyIncreaser uiPanel;
    private Animator animator;

    private bool isUsing;
    private PlayerObject usingPlayer;

    /// <summary>
    /// Maxed when the current level is at or above the DataManager cap for this player's key, e.g.
    /// level 5 with a cap of 5 returns true.
    /// </summary>
    public bool IsMaxLevel(PlayerObject target)
    {
        DataManager dm = GameManager.GetManager<DataManager>();
        int maxLevel = dm.MaxTalentLevel(target.key);
        return target.talentLevel >= maxLevel;
    }

    /// <summary>
    /// The cost is for the next level, so a level-2 player is checked against the level-3 cost; the
    /// shared Core must be equal or greater.
    /// </summary>
    public bool IsCoreEnough(PlayerObject target)
    {
        DataManager dm = GameManager.GetManager<DataManager>();
        int currentCore = dm.GetTalentCost(target.key, target.talentLevel + 1);
        return dm.Core >= currentCore;
    }
    
    private void Awake()
    {
        animator = GetComponent<Animator>();
    }
    
    public override bool CanInteractive(PlayerObject target)
    {
        // Check if the interactor already uses, and avoid a strange cross from full body to training
        if (isUsing) return false;

        // Outside single player, only the local client's own player may interact.
        return JRNetworkManager.Instance.IsSinglePlayer || target == ClientManager.Instance.player;
    }

    protected override void UpdateHighlight()
    {
        // If the body increaser is being used, don't show the highlight
        if (isUsing)
        {
            return;
        }
        
        // Null when nobody is in range; RpcUpdateHighlight only reads it when the highlight is on.
        GameObject lastPlayer = CurrentInteractor != null ? CurrentInteractor.gameObject : null; 
        RpcUpdateHighlight(interactors.Count > 0, lastPlayer);
    }

    [ClientRpc]
    private void RpcUpdateHighlight(bool isHighlight, GameObject playerGO)
    {
        UIManager ui = GameManager.GetManager<UIManager>();
        if (isHighlight)
        {
            PlayerObject target = playerGO.GetComponent<PlayerObject>();
            // The state is checked first, so repeated highlight updates don't restart the enable
            // clip.
            if (!animator.GetCurrentAnimatorStateInfo(0).IsName("enable"))
            {
                animator.CrossFade("enable", 0f);
            }
            
            // A maxed player gets no tip, but UIShow still runs so the panel can show the maxed
            // state.
            if (!IsMaxLevel(target))
            {
                ui.OpenUIPanel(GlobalConstant.KeyPanelTip, this, InfoPosition, target);
            }

            UIShow(target);
        }
        else
        {
            ui.CloseUIPanel(GlobalConstant.KeyPanelTip, this);

            // CrossFade is skipped when the animator is inactive or disabled.
            if (animator.isActiveAndEnabled)
            {
                animator.CrossFade("disable", 0f);
            }

            UIHide();
        }
    }

    public override void OnInteraction(PlayerObject target)
    {
        // Only the first player in the interactors list can start training.
        if (isUsing || interactors[0] != target || IsMaxLevel(target)) return;

        GameObject lastPlayer = CurrentInteractor != null ? CurrentInteractor.gameObject : null;
        // No RPC is sent when the player has no connection.
        NetworkConnection connection = GameManager.GetManager<LogicManager>().GetPlayerConnection(target);
        if (connection != null)
            TargetOnInteraction(connection, lastPlayer);
    }

    [TargetRpc]
    void TargetOnInteraction(NetworkConnection connection, GameObject playerGO)
    {
        PlayerObject target = playerGO.GetComponent<PlayerObject>();
        // Core is checked here, on the receiving client; on failure both the panel and the fruit
        // core UI show the shortage, and no command is sent.
        if (IsCoreEnough(target))
        {
            GameManager.GetManager<UIManager>().CloseUIPanel(GlobalConstant.KeyPanelTip, this);
            ClientManager.Instance.CmdBodyIncreaserTrain(this.gameObject, playerGO);
        }
        else
        {
            uiPanel.CoreNotEnough();
            GameManager.GetManager<UIManager>().FruitCoreNotEnough();
        }
    }
    
    public void UIShow(PlayerObject target)
    {
        GameManager.GetManager<UIManager>().FruitCoreShow("BodyIncreaser");
        uiPanel.UIShow(target, IsMaxLevel(target));
    }

    public void UIHide()
    {
        GameManager.GetManager<UIManager>().FruitCoreHide("BodyIncreaser");
        uiPanel.UIHide();
    }

    public void Train(GameObject playerGO)
    {
        StartCoroutine(OnInteractionCoroutine(playerGO.GetComponent<PlayerObject>()));
    }
    
    IEnumerator OnInteractionCoroutine(PlayerObject target)
    {
        // Data
        DataManager dm = GameManager.GetManager<DataManager>();
        // Max level is checked again because the request came from a client.
        if (IsMaxLevel(target)) yield break;
        
        // Local side
        ClientManager.Instance.UpgradeTalent(target);
        ClientManager.Instance.CostCore(target, dm.GetTalentCost(target.key, target.talentLevel + 1));

        /// Remote side (Server already do): disable collider, make target to select_training and traning animation
        this.usingPlayer = target;
        // isUsing is set before the player moves, so CanInteractive and UpdateHighlight turn away
        // everyone until Recover.
        this.isUsing = true;
        usingPlayer.GetComponent<PlayerController>().Disable("BodyIncreaser");
        usingPlayer.HideCurrentWeapon("BodyIncreaser");
        RpcStartTrain(usingPlayer.gameObject);
        
        // Select
        bool isFinished = false;
        float timer = 0f;
        usingPlayer.SeekTo(trainPos.position, () => {  isFinished = true;}, true);
        // The loop waits for SeekTo's callback but gives up after about one second of frame time,
        // and the position is then forced.
        while (!isFinished && timer < 1f)
        {
            timer += Time.deltaTime;
            yield return 0;
        }
        
        NetworkConnection connection = GameManager.GetManager<LogicManager>().GetPlayerConnection(target);
        // The position is pushed to the owning client and set here too, so they agree even if the
        // seek timed out.
        if (connection != null)
            ClientManager.Instance.TargetSetPosition(connection, target.gameObject, trainPos.position);
        usingPlayer.Idle();
        usingPlayer.transform.position = trainPos.position;
        yield return new WaitForSeconds(1f);
        
        // Training
        RpcTraining();
        yield return new WaitForSeconds(2f);
        
        // Training complete, play death animation
        SkeletonAnimation spine = usingPlayer.GetComponent<SkeletonAnimation>();
        Spine.Animation deathAnimation = spine.skeleton.Data.FindAnimation("death");
        if (deathAnimation != null)
        {
            spine.state.SetAnimation(0, deathAnimation, true);
            usingPlayer.transform.position = trainPos.position + usingPlayer.transform.right * (-0.8f);
        }

        // After the seek, the waits total 1 + 2 + 5.517 + 1 + 2 = 11.517 seconds.
        yield return new WaitForSeconds(5.517f);
        
        // Winning
        usingPlayer.transform.position = trainPos.position;
        usingPlayer.MoveTo(trainPos.position + Vector3.down, 1f);
        yield return new WaitForSeconds(1f);
        
        RpcEndTrain();
        Spine.Animation winAnimation = spine.skeleton.Data.FindAnimation("win");
        if (winAnimation != null)
        {
            usingPlayer.GetComponent<SkeletonAnimation>().state.SetAnimation(0, winAnimation, true);
        }
        // After this pause, Recover clears isUsing, so the next UpdateHighlight can highlight
        // again for players still in range.
        yield return new WaitForSeconds(2f);
        
        // Done
        Recover();
        
        /// Client side: check if the player's core is enough to update the highlight:
        UpdateHighlight();
    }

    [ClientRpc]
    void RpcStartTrain(GameObject usingPlayer)
    {
        if (usingPlayer != null)
        {
            // The collider is switched off on every client while training runs.
            usingPlayer.GetComponent<CircleCollider2D>().enabled = false;
        }
        
        animator.CrossFade("select_training", 0f);
        uiPanel.SetTraingAnimation(UIBodyIncreaser.TrainState.Select);
    }

    [ClientRpc]
    void RpcTraining()
    {
        animator.CrossFade("training", 0f);
        uiPanel.SetTraingAnimation(UIBodyIncreaser.TrainState.Training);
    }

    [ClientRpc]
    void RpcEndTrain()
    {
        uiPanel.SetTraingAnimation(UIBodyIncreaser.TrainState.Complete);
    }

    void Recover()
    {
        // Arrive recover condition, set back status
        this.isUsing = false;
        // isUsing is cleared first, so the station unlocks even when no player is stored.
        if (usingPlayer == null) return;
        
        // The server sets its own collider right after; RpcRecover covers the other clients.
        RpcRecover(usingPlayer.gameObject);
        usingPlayer.GetComponent<CircleCollider2D>().enabled = true;
        usingPlayer.GetComponent<PlayerController>().Enable("BodyIncreaser");
        usingPlayer.ShowCurrentWeapon("BodyIncreaser");
        usingPlayer.LoadTalent();
        usingPlayer = null;
    }

    [ClientRpc]
    void RpcRecover(GameObject usingPlayer)
    {
        // On a host the server side has already turned the collider on in Recover.
        if (NetworkServer.active) return;
        
        if (usingPlayer != null)
        {
            usingPlayer.GetComponent<CircleCollider2D>().enabled = true;
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        
        // If the station is disabled during a session, the player is released here instead.
        if (isUsing)
        {
            Recover();
        }
        GameManager.GetManager<UIManager>().FruitCoreHide("BodyIncreaser");
    }
}
