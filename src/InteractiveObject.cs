/*
 * Base class for networked objects that players can interact with. On enable, the server waits
 * until clients are ready and then sends Init to clients, which finds or adds a glow outline and
 * sets up a trigger collider. Highlight callbacks keep a server-side list of nearby players, which
 * Update sorts nearest first. Changes to that list raise focus events and switch the outline on
 * clients. EndInteraction clears every interactor, removes the collider and marks the object
 * finished; on the server it also runs when the object is destroyed.
 */
using Mirror;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InteractiveObject : NetworkBehaviour, IInteraction
{
    /// <summary>
    /// Added to the bubble position computed by InfoPosition.
    /// </summary>
    public Vector3 infoPosOffset;

    protected SpriteGlow.SpriteGlow outline;

    /// <summary>
    /// Once true, Init skips ResetInteraction, so the object gets no trigger collider or layer.
    /// </summary>
    protected bool isEndInteraction;

    //--------------------------------------
    //---------SERVER ONLY DATA-------------
    //--------------------------------------
    protected CircleCollider2D interactionArea;
    /// <summary>
    /// Update keeps this list ordered nearest first, so index 0 is the current interactor.
    /// </summary>
    protected List<PlayerObject> interactors = new List<PlayerObject>();
    /// <summary>
    /// Keyed flags set through SetNotInteractive. While the combined value is true, CanInteractive
    /// returns false.
    /// </summary>
    protected MultiBool canNotInteractive = new MultiBool();
    //--------------------------------------

    private bool isInit;

    #region Interactive Properties
    /// <summary>
    /// Gives the point 0.2 units above the top of the first child renderer's bounds, plus the
    /// offset. For example, a bounds center y of 1 and a size y of 2 gives y = 1 + 1 + 0.2 = 2.2.
    /// Without a renderer it falls back to one unit above the transform.
    /// </summary>
    protected virtual Vector3 InfoPosition
    {
        get
        {
            var renderer = GetComponentInChildren<Renderer>();
            if (renderer == null)
                return transform.position + Vector3.up + infoPosOffset;
            else
            {
                var bound = renderer.bounds;
                return bound.center + new Vector3(0, bound.size.y / 2 + 0.2f, 0) + infoPosOffset;
            }
        }
    }

    /// <summary>
    /// 表面当前交互体是否已经交互结束
    /// </summary>
    public bool IsEndInteraction
    {
        get { return isEndInteraction; }
    }

    protected PlayerObject CurrentInteractor
    {
        get
        {
            if (interactors.Count == 0) return null;
            return interactors[0];
        }
    }

    #endregion

    protected virtual void OnEnable()
    {
        // Only the server starts initialization, and only until isInit is set.
        if (!isInit && NetworkServer.active)
        {
            StartCoroutine(StartCoroutine());
        }
    }

    IEnumerator StartCoroutine()
    {
        // Waits so the RPC reaches clients that are ready to receive it.
        yield return new WaitUntil(() => JRNetworkManager.Instance.IsClientsReady);
        // Checked again because enabling more than once can leave two coroutines waiting, and only
        // the first should send RpcInit.
        if (!isInit)
        {
            isInit = true;

            // 在此方法内 生成可交互物体（避免和Start同时执行）
            RpcInit();
        }
    }

    protected virtual void OnDisable()
    {
    }

    // rpc initialize
    [ClientRpc]
    void RpcInit()
    {
        // 初始化Active
        Init();
    }

    protected virtual void Init()
    {
        outline = GetComponentInChildren<SpriteGlow.SpriteGlow>();
        if(outline == null)
        {
            // When there is no glow, one is added to the first child SpriteRenderer. Objects
            // without sprites keep a null outline, and every outline use checks for null.
            SpriteRenderer renderer = GetComponentInChildren<SpriteRenderer>();
            if (renderer != null)
            {
                outline = renderer.gameObject.AddComponent<SpriteGlow.SpriteGlow>();
            }
        }
        if (outline != null)
        {
            outline.GlowBrightness = 1.5f;
            outline.enabled = false;
        }
        if (isEndInteraction) return;

        ResetInteraction();
    }

    protected void ResetInteraction()
    {
        // Init
        gameObject.layer = LayerMask.NameToLayer("Trigger");
        isEndInteraction = false;
        interactionArea = GetComponent<CircleCollider2D>();
        if (interactionArea == null)
        {
            // An existing CircleCollider2D is used as it is. Only a missing one gets a trigger of
            // radius 0.5 at the object's center.
            interactionArea = gameObject.AddComponent<CircleCollider2D>();
            interactionArea.offset = Vector2.zero;
            interactionArea.isTrigger = true; // Not to trigger OnCollisionEnter2D
            interactionArea.radius = 0.5f;
        }
    }

    protected virtual void Update()
    {
        if (interactors.Count != 0)
        {
            var priorCurrent = CurrentInteractor;
            // Squared distances keep the same order as real distances without a square root.
            interactors.Sort((x, y) =>
                Vector3.SqrMagnitude(transform.position - x.transform.position)
                .CompareTo(Vector3.SqrMagnitude(transform.position - y.transform.position)));
            // Highlighting refreshes only when the nearest player changes, so subclasses that pass
            // the current interactor get the new one.
            if (priorCurrent != CurrentInteractor)
            {
                // 更新高亮状态
                UpdateHighlight();
            }
        }
    }

    #region IInteractive

    public event Action OnFocus;
    public event Action OnCancelFocus;

    public event Action<PlayerObject> OnPlayerHighlight;
    public event Action<PlayerObject> OnPlayerCancelHighlight;


    public virtual bool CanInteractive(PlayerObject target)
    {
        var controller = target.GetComponent<PlayerController>();
        // Needs this component enabled, no blocking key set, and an active PlayerController on the
        // player.
        return enabled && !canNotInteractive && controller != null &&
            controller.IsActive;
    }

    /// <summary>
    /// 修改是否可交互的变量
    /// </summary>
    public void SetNotInteractive(string key, bool value)
    {
        if (value)
            canNotInteractive.SetTrue(key);
        else
            canNotInteractive.SetFalse(key);
    }

    public virtual void OnHighlighted(PlayerObject target)
    {
        // List.Add does not check for duplicates, and Remove takes out only one occurrence.
        interactors.Add(target);
        UpdateHighlight();
        OnPlayerHighlight?.Invoke(target);
    }

    public virtual void OnCancelHighlight(PlayerObject target)
    {
        interactors.Remove(target);
        UpdateHighlight();
        OnPlayerCancelHighlight?.Invoke(target);
    }

    protected virtual void UpdateHighlight()
    {
        if (interactors.Count > 0)
        {
            OnFocus?.Invoke();
        }
        else
        {
            OnCancelFocus?.Invoke();
        }
        UpdateOutline();
    }

    protected void UpdateOutline()
    {
        if (interactors.Count > 0)
        {
            RpcUpdateOutline(true);
        }
        else
        {
            RpcUpdateOutline(false);
        }
    }

    /// <summary>
    /// Not an RPC itself. On the server it forwards to the ClientRpc, and on a client it only
    /// changes the local outline.
    /// </summary>
    private void RpcUpdateOutline(bool active)
    {
        if (isServer)
        {
            RpcUpdateOutlineFunction(active);
        }
        else
        {
            if (outline == null) return;
            outline.enabled = active;
        }
    }

    [ClientRpc]
    void RpcUpdateOutlineFunction(bool active)
    {
        if (outline == null)
            return;

        outline.enabled = active;
    }

    public virtual void OnInteractionStart(PlayerObject target)
    {
    }

    public virtual void OnInteraction(PlayerObject target)
    {
    }
    #endregion

    protected virtual void EndInteraction()
    {
        if (!NetworkServer.active) return;

        if (!isServer) return;
        // Iterates over a copy because OnCancelHighlight removes entries from the list.
        foreach (var interactor in interactors.ToArray())
        {
            OnCancelHighlight(interactor);
        }
        RpcUpdateOutline(false);
        Destroy(interactionArea);
        // Only the focus events are cleared; the player highlight events keep their subscribers.
        OnFocus = null;
        OnCancelFocus = null;
        isEndInteraction = true;
    }

    protected virtual void OnDestroy()
    {
        // Clients skip this, so only the server ends the interaction when the object is destroyed.
        if (!NetworkServer.active) return;

        EndInteraction();
    }

    protected virtual void OnDrawGizmos()
    {
        Gizmos.DrawSphere(InfoPosition, 0.2f);
    }
}

