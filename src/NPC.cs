/*
 * Networked interactable NPC built on Mirror. Server-side highlight and interaction hooks drive
 * client RPCs that show or return a pooled chat icon and open or close a localized speech bubble.
 * ShowBubble displays the bubble locally, then broadcasts it, and the RPC skips the host so the
 * bubble is not shown twice. A Spine skeleton, if present, plays talk or free-action clips, each
 * followed by a looping idle.
 */
using I2.Loc;
using Mirror;
using NorbeVex;
using Spine.Unity;
using System.Linq;
using UnityEngine;

public class NPC : InteractiveObject
{
    public Vector3 iconChatOffset;
    [TermsPopup("")]
    public string[] conversationList;

    protected GameObject iconChat;
    protected SkeletonAnimation spine;

    protected virtual void Awake()
    {
        spine = GetComponent<SkeletonAnimation>();
    }

    private bool isBubbleAutoHide;

    protected override void Update()
    {
        base.Update();

        // Random idle action
        if (spine != null && spine.state.GetCurrent(0).Animation.Name == "idle" && UnityEngine.Random.Range(0f, 1f) < 0.1f * Time.deltaTime)
        {
            // Chance scales with frame time, so this fires about 0.1 times per second of idle on
            // average; at 60 fps each frame has roughly a 0.0017 chance.
            Spine.Animation freeActionAnim = spine.skeleton.Data.FindAnimation("free_action");

            if (freeActionAnim != null)
            {
                spine.state.SetAnimation(0, freeActionAnim, false);
                // Queuing the idle clip lets the idle check above fire again.
                spine.state.AddAnimation(0, "idle", true, 0);
            }
        }
    }

    protected override void UpdateHighlight()
    {
        base.UpdateHighlight();

        // Losing every interactor closes the bubble, but only if it was shown with auto-hide.
        if (interactors.Count <= 0)
        {
            TryHideBubble();
        }

        RpcUpdateHighlight(interactors.Count > 0);
    }


    [ClientRpc]
    private void RpcUpdateHighlight(bool isHighlight)
    {
        // Show chat icon
        if (isHighlight)
        {
            if (iconChat == null)
            {
                iconChat = PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyIconChat);
                iconChat.transform.position = InfoPosition + iconChatOffset;
            }
        }
        else
        {
            if (iconChat != null)
            {
                // Deactivating the icon hands it back to the pool, and clearing the reference
                // makes the next highlight fetch a fresh one.
                iconChat.SetActive(false);
                iconChat = null;
            }
        }
    }


    public override void OnInteraction(PlayerObject target)
    {
        RpcOnInteraction();

        Say();
    }

    [ClientRpc]
    private void RpcOnInteraction()
    {
        if (iconChat != null)
        {
            iconChat.SetActive(false);
            iconChat = null;
        }
    }


    public virtual void Say()
    {
        // The upper bound is exclusive, so with three terms the index is 0, 1 or 2; an empty list
        // leaves no valid index.
        int index = Random.Range(0, conversationList.Length);

        ShowBubble(conversationList[index]);
    }

    #region Bubble
    public virtual void ShowBubble(string term, bool autoHide = true)
    {
        // Stored only on the instance that calls ShowBubble, and read later by TryHideBubble.
        isBubbleAutoHide = autoHide;

        ShowBubbleFunction(term);

        // Sent to all clients
        if (NetworkServer.active)
        {
            RpcShowBubble(term);
        }
    }

    [ClientRpc]
    void RpcShowBubble(string term)
    {
        // Display to client only (host has done above)
        if (NetworkServer.active)
        {
            return;
        }

        ShowBubbleFunction(term);
    }


    /// <summary>
    /// Closing first makes a new term replace a bubble already open for this NPC instead of
    /// stacking. The animation falls back from a talk clip to a speak clip.
    /// </summary>
    void ShowBubbleFunction(string term)
    {
        // Close current bubble if displaying now 
        GameManager.GetManager<UIManager>().CloseUIPanel(GlobalConstant.KeyPanelBubbleChat, this);

        // Show Bubble
        GameManager.GetManager<UIManager>().OpenUIPanel(GlobalConstant.KeyPanelBubbleChat, this, InfoPosition, new TextReadI2(term));

        // Animation
        if (spine != null)
        {
            Spine.Animation talkAnim = spine.skeleton.Data.FindAnimation("talk");

            if (talkAnim == null)
            {
                talkAnim = spine.skeleton.Data.FindAnimation("speak");
            }

            if (talkAnim != null)
            {
                spine.state.SetAnimation(0, talkAnim, false);
                spine.state.AddAnimation(0, "idle", true, 0);
            }
        }
    }

    public void TryHideBubble()
    {
        if (isBubbleAutoHide)
        {
            RpcTryHideBubble();
        }
    }


    [ClientRpc]
    private void RpcTryHideBubble()
    {
        GameManager.GetManager<UIManager>().CloseUIPanel(GlobalConstant.KeyPanelBubbleChat, this);
    }
    #endregion
}
