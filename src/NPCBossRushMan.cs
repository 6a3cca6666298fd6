/*
 * NPC variant that keeps the base chat and bubble behaviour but also drives an Animator: highlight
 * toggles the IsOut bool, and every bubble fires a Talk trigger on all clients.
 */
using UnityEngine;
using Mirror;

public class NPCBossRushMan : NPC
{
    private Animator animator;

    protected override void Awake()
    {
        base.Awake();

        animator = GetComponent<Animator>();
    }


    protected override void UpdateHighlight()
    {
        // The base method already sends the chat-icon RPC; the animator RPC below is skipped while
        // outline is null.
        base.UpdateHighlight();

        if (outline == null)
        {
            return;
        }

        RpcUpdateHighlight(interactors.Count > 0);
    }

    [ClientRpc]
    private void RpcUpdateHighlight(bool isHighlight)
    {
        // Set Animation
        if (isHighlight)
        {
            animator.SetBool("IsOut", true);
        }
        else
        {
            animator.SetBool("IsOut", false);
        }
    }

    #region Say
    public override void ShowBubble(string term, bool autoHide = true)
    {
        base.ShowBubble(term, autoHide);

        RpcTalk();
    }

    [ClientRpc]
    private void RpcTalk()
    {
        animator.SetTrigger("Talk");
    }

    public void SayFirst()
    {
        // Needs at least one entry; SaySecond needs two.
        ShowBubble(conversationList[0]);
    }

    public void SaySecond()
    {
        ShowBubble(conversationList[1]);
    }

    public void Out()
    {
        RpcOut();
    }

    [ClientRpc]
    private void RpcOut()
    {
        animator.SetBool("IsOut", true);
    }
    #endregion

    public void Reset()
    {
        // Resyncs IsOut with whether anyone is still interacting.
        UpdateHighlight();
    }
}
