/*
 * Handles an NPC that lets a player switch to, or buy, another playable character. The server
 * raises OnInteraction and forwards it through a TargetRpc, so only the interacting player's
 * client runs the dialog. isSaying splits the dialog into two steps: the first interaction greets
 * the player, plays the stand-up animation and shows the tips, and the second changes character or
 * offers to buy it. When no interactor is left, the highlight RPC closes the UI and resets the NPC
 * to its resting state.
 */
using DG.Tweening;
using I2.Loc;
using Mirror;
using Pathfinding;
using Rewired;
using NorbeVex;
using Spine.Unity;
using System;
using UnityEngine;


public class NPCCharacter : NPC
{
    /// <summary>
    /// Raised by ChangeCharacterInvoke with this NPC and the player who is switching.
    /// </summary>
    public event Action<NPCCharacter, PlayerObject> OnChangeCharacter;

    public Character character;
    /// <summary>
    /// False means the next interaction greets the player; true means it confirms the change or
    /// purchase.
    /// </summary>
    private bool isSaying;

    /// <summary>
    /// Filled in Init. Rest returns early while this is null, but StandUp does not check it.
    /// </summary>
    private SkeletonAnimation[] spines;

    protected override void Init() {
        base.Init();
        spines = GetComponentsInChildren<SkeletonAnimation>();
    }

    protected override void UpdateHighlight() {
        base.UpdateHighlight();
        // Sends whether any interactor is still nearby; clients only act when this is false.
        RpcUpdateHighlight(interactors.Count > 0);
    }

    [ClientRpc]
    private void RpcUpdateHighlight(bool isHighlight) {
        if (!isHighlight) {
            UIManager uiManager = GameManager.GetManager<UIManager>();

            uiManager.CloseUIPanel(GlobalConstant.KeyPanelTip, this);
            uiManager.HideUnlockPlayerTip(this);
            uiManager.FruitCoreHide("Npc");

            // Resetting the pose and isSaying makes the next approach start again with the
            // greeting.
            Rest();
            isSaying = false;
        }
    }

    public override void OnInteraction(PlayerObject target) {
        // Resolves the player's own connection so the TargetRpc reaches only that client.
        NetworkConnection targetConnection = GameManager.GetManager<LogicManager>().GetPlayerConnection(target);
        TargetOnInteraction(targetConnection, target.gameObject);
    }

    [TargetRpc]
    private void TargetOnInteraction(NetworkConnection connection, GameObject playerGO) {
        // The player object may be missing on this client, and then the interaction is ignored.
        if (playerGO == null) {
            return;
        }

        var target = playerGO.GetComponent<PlayerObject>();
        var uiManager = GameManager.GetManager<UIManager>();

        DataManager dataManager = GameManager.GetManager<DataManager>();
        PlayerDefine define = dataManager.GetPlayerDefineByCharacter(character);
        // Characters that have no PlayerDefine cannot be interacted with at all.
        if (define == null) {
            return;
        }

        bool isUnlock = dataManager.IsCharacterUnlock(character);
        if (!isSaying) {
            // The chat icon is turned off and the reference cleared, so it stays hidden after the
            // first talk.
            if (iconChat != null) {
                iconChat.SetActive(false);
                iconChat = null;
            }

            Say();
            isSaying = true;
            StandUp();

            // An unlocked character gets the key tip panel; a locked one with a price shows the
            // currency display instead.
            if (isUnlock) {
                uiManager.OpenUIPanel(GlobalConstant.KeyPanelTip, this, InfoPosition + new Vector3(0, -0.2f, 0), target);
            }
            else if (define.UnlockPrice > 0) {
                uiManager.FruitCoreShow("Npc");
            }

            // The unlock tip sits one unit left of and half a unit below InfoPosition, and the key
            // panel sits 0.2 below it.
            uiManager.ShowUnlockPlayerTip(character, isUnlock, define.UnlockPrice, this, InfoPosition + new Vector3(-1.0f, -0.5f, 0));
        }
        else {
            if (isUnlock) {
                ClientManager.Instance.CmdChangeCharacterInvoke(gameObject, playerGO);
            }
            else {
                if (define.UnlockPrice > 0) {
                    // With Core 120 and price 100, a confirmed purchase unlocks the character,
                    // requests the change and leaves Core at 20. With Core 80, the player sees the
                    // not-enough bubble.
                    if (dataManager.Core >= define.UnlockPrice) {
                        string content = "menu_label_confirmUnlockCharacter";
                        uiManager.OpenPopupWindow(content, null, () => {
                            dataManager.SetCharacterUnlock(character);
                            ClientManager.Instance.CmdChangeCharacterInvoke(this.gameObject, playerGO);
                            dataManager.Core -= define.UnlockPrice;

                        });

                        // The UI closes and isSaying resets as soon as the popup opens, before the
                        // player answers; the purchase itself runs only in the confirm callback.
                        isSaying = false;
                        uiManager.CloseUIPanel(GlobalConstant.KeyPanelTip, this);
                        uiManager.HideUnlockPlayerTip(this);
                        uiManager.FruitCoreHide("Npc");

                        Rest();
                    }
                    else {
                        string content = "chat_character_coreNotEnough";
                        ShowBubble(content, true);

                        uiManager.FruitCoreNotEnough();
                    }
                }
            }
        }
    }

    public void ChangeCharacterInvoke(PlayerObject player) {
        OnChangeCharacter(this, player);
    }

    private void StandUp() {
        foreach (var spine in spines) {
            // Plays the one-shot intro where it exists and queues the looping select_idle after
            // it; with no intro, select_idle starts at once.
            var into_select_idle = spine.Skeleton.Data.FindAnimation("into_select_idle");
            Spine.TrackEntry trackEntry = null;
            if (into_select_idle != null) {
                trackEntry = spine.state.SetAnimation(0, into_select_idle, false);
            }

            var select_idle = spine.Skeleton.Data.FindAnimation("select_idle");
            if (select_idle != null) {
                if(trackEntry == null) {
                    spine.state.SetAnimation(0, select_idle, true);
                }
                else {
                    spine.state.AddAnimation(0, select_idle, true, 0);
                }
            }
        }
    }

    private void Rest() {
        if (spines == null) {
            return;
        }

        foreach (var spine in spines) {
            // Prefers a looping rest animation and falls back to idle; a skeleton with neither
            // keeps its current animation.
            var rest = spine.Skeleton.Data.FindAnimation("rest");
            if (rest != null) {
                spine.state.SetAnimation(0, rest, true);
            }
            else {
                var idle = spine.Skeleton.Data.FindAnimation("idle");
                if (idle != null) {
                    spine.state.SetAnimation(0, idle, true);
                }
            }
        }
    }
}
