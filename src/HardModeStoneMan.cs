/*
 * Server-side toggle that switches a game mode on and off when a player interacts with it. SetUp
 * stores the mode and three callbacks, sends the mode's description term and starting state to
 * clients, and loads the mode at once if it starts open. SetUp must run before any interaction,
 * because OnInteraction and SetValue invoke the stored delegates. Each later interaction on the
 * server flips the state through SetValue. While players are near, clients show a bubble note with
 * the description, and an interaction closes it.
 */
using Mirror;
using UnityEngine;
using NorbeVex;

public class HardModeStoneMan : InteractiveObject
{
    private GameMode mode;
    private System.Func<bool> tryLoad;
    private System.Action<GameMode> onLoadMode;
    private System.Action<GameMode> onUnloadMode;

    private bool isEnable;
    private string describeTerm;

    public void SetUp(GameMode mode,
        System.Func<bool> tryLoad,
        System.Action<GameMode> onLoadMode,
        System.Action<GameMode> onUnloadMode,
        bool isOpen)
    {
        this.mode = mode;
        this.tryLoad = tryLoad;
        this.onLoadMode = onLoadMode;
        this.onUnloadMode = onUnloadMode;
        this.isEnable = isOpen;
        RpcSetup(mode.describeTerm, isEnable);
        if (isEnable)
        {
            // Called directly instead of through SetValue, so no RpcSetValue is sent; RpcSetup has
            // already put the animator in the enabled state.
            this.onLoadMode(mode);
        }
    }


    [ClientRpc]
    void RpcSetup(string describeTerm, bool isEnable)
    {
        this.describeTerm = describeTerm;
        var animator = GetComponent<Animator>();
        // A crossfade of zero length snaps straight to the idle clip that matches the state, so an
        // object that starts open shows no transition.
        animator.CrossFade(isEnable ? "stoneman_general_enable_idle" : "stoneman_general_idle", 0);
        animator.SetBool("Enable", isEnable);
    }

    protected override void UpdateHighlight()
    {
        base.UpdateHighlight();
        // The bubble stays shown while at least one player is in range.
        RpcUpdateHighlight(interactors.Count > 0);
    }

    [ClientRpc]
    void RpcUpdateHighlight(bool isHighlight)
    {
        if (isHighlight)
        {
            GameManager.GetManager<UIManager>().OpenUIPanel(GlobalConstant.KeyPanelBubbleNote, this, InfoPosition,
                new TextReadI2(describeTerm));
        }
        else
        {
            GameManager.GetManager<UIManager>().CloseUIPanel(GlobalConstant.KeyPanelBubbleNote, this);
        }
    }

    public override void OnInteraction(PlayerObject target)
    {
        if (!NetworkServer.active) return;

        if (!isEnable)
        {
            // Turning the mode on needs tryLoad to return true. If it returns false nothing
            // changes and the bubble stays open. Turning it off skips this check.
            if (!tryLoad())
            {
                return;
            }
        }

        base.OnInteraction(target);
        RpcOnInteraction();
        SetValue(!isEnable);
    }

    [ClientRpc]
    void RpcOnInteraction()
    {
        GameManager.GetManager<UIManager>().CloseUIPanel(GlobalConstant.KeyPanelBubbleNote, this);
    }

    void SetValue(bool value)
    {
        // The state is stored before the callback is chosen, so a new value of true invokes
        // onLoadMode and false invokes onUnloadMode.
        isEnable = value;
        RpcSetValue(value);
        (isEnable ? onLoadMode : onUnloadMode).Invoke(mode);
    }

    [ClientRpc]
    void RpcSetValue(bool value)
    {
        GetComponent<Animator>().SetBool("Enable", value);
    }
}
