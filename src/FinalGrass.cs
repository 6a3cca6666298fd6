/*
 * Boss-like creature that counts down from maxCount on hits and ends the game when the count
 * reaches zero. The server starts counting in Start and calls Init only after clients report
 * ready. Each hit restarts the hurt animation and re-tweens the virtual camera's orthographic
 * size. The final hit triggers Boom, which runs once.
 */
using Cinemachine;
using DG.Tweening;
using Mirror;
using NorbeVex;
using UnityEngine;

public class FinalGrass : CreatureObject {
    public CinemachineVirtualCamera virtualCamera;
    public float minHurtDuration = 0.5f;
    public float duration = 0.2f;
    public Ease ease = Ease.OutBack;
    public GameObject ending;
    public int maxCount;
    public DOTweenAnimation hurtDt;

    private float lastHurtTime;
    private int currentCount;
    private Tweener tween;
    private bool hadBoom;

    protected override void Start() {
        base.Start();
        if (!NetworkServer.active) {
            return;
        }
        currentCount = maxCount;
        StartCoroutine(InitCoroutine());
    }

    System.Collections.IEnumerator InitCoroutine() {
        yield return new WaitUntil(() => JRNetworkManager.Instance.IsClientsReady);
        Init();
    }

    public override void OnDamage(DamageInfo damageInfo) {
        if (hadBoom) {
            return;
        }
        base.OnDamage(damageInfo);
        hurtDt.DORestart(false);
        // Hits closer than minHurtDuration to the last counted hit still animate but do not lower
        // the count.
        if (lastHurtTime + minHurtDuration < Time.time) {
            currentCount = Mathf.Max(0, currentCount - 1);
            lastHurtTime = Time.time;
        }
        tween?.Kill();
        // The lens jumps to the size for half a count higher, then eases to the new size: with
        // maxCount 10 and currentCount 9 it jumps to 7.75 and tweens to 7.5.
        virtualCamera.m_Lens.OrthographicSize = 3 + 5 * ((currentCount + 0.5f) / maxCount);
        tween = DOTween.To(() => virtualCamera.m_Lens.OrthographicSize, x => virtualCamera.m_Lens.OrthographicSize = x, 3 + 5 * ((float)currentCount / maxCount), duration)
            .SetEase(ease);
        if (currentCount <= 0) {
            Boom();
        }
    }

    private void Boom() {
        // Set first, so later OnDamage calls return immediately.
        hadBoom = true;
        var lm = GameManager.GetManager<LogicManager>();
        foreach (var tmp in lm.GetPlayers()) {
            tmp.creature.UIShow(false);
            // Raised once per player, inside the loop.
            EventDispatcher.Instance.Raise(new CutscenePlayEvent());
            tmp.creature.Idle();
        }
        lm.GameFinish(false);
        RpcBoom();
        EventDispatcher.Instance.Raise(new CreatureDeadBeforeEvent(this, false));
        EventDispatcher.Instance.Raise(new CreatureDeadEvent(this, false));
    }

    [ClientRpc]
    void RpcBoom() {
        ending.SetActive(true);
        virtualCamera.gameObject.SetActive(false);
    }

    protected override void OnDestroy() {
        EventDispatcher.Instance.Raise(new CutsceneEndEvent());
    }
}
