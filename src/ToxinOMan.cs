/*
 * Cycles through Normal, FlowOut and Rest. A hit in Normal sends an RPC, and each client then
 * punches the body and enters FlowOut, where the pool grows over flowOutDuration. In Rest the pool
 * waits dispearDelay, then shrinks over dispearDuration. After restDuration it returns to Normal,
 * which shrinks the pool to zero. Each peer keeps its own state and times it with its own
 * Time.time.
 */
using DG.Tweening;
using Mirror;
using UnityEngine;

public class ToxinOMan : NetworkBehaviour, IDamageable
{
    public enum OManState
    {
        Normal,
        FlowOut,
        Rest,
    }

    public float flowOutDuration = 5f;
    public float maxScale = 5f;
    public float restDuration = 5f;
    public float dispearDelay = 2f;
    public float dispearDuration = 2f;
    public float flowOutEaseFactor = 1.5f;

    public GameObject poolScale;
    public SpriteRenderer poolColor;

    public GameObject body;

    public GameObject normalGO;
    public ParticleSystem flowOutParticle;
    public DOTweenAnimation flowOutDOT;

    public AudioSource flowOutAudioSource;

    private OManState state;
    private float changeStateTime;

    private void OnEnable()
    {
        ChangeState(OManState.Normal);
    }

    public void OnDamage(DamageInfo damageInfo)
    {
        // Hits in FlowOut or Rest are ignored, so a cycle cannot restart partway.
        if (state == OManState.Normal)
            RpcOnDamage();
    }

    [ClientRpc]
    private void RpcOnDamage()
    {
        body.transform.DOPunchScale(Vector2.one * 0.2f, 0.1f, 10, 1f);
        FlowOut();
    }

    private void FlowOut()
    {
        ChangeState(OManState.FlowOut);
    }

    void Update()
    {
        switch (state)
        {
            case OManState.Normal:
                break;
            case OManState.FlowOut:
                // Each frame adds deltaTime / flowOutDuration in eased space. Over the whole
                // duration this sums to about 1, which reaches maxScale.
                if (changeStateTime + flowOutDuration < Time.time)
                    ChangeState(OManState.Rest);
                else
                    ScalePool(Time.deltaTime / flowOutDuration);
                break;
            case OManState.Rest:
                if (changeStateTime + restDuration < Time.time)
                {
                    ChangeState(OManState.Normal);
                    break;
                }

                // During the first dispearDelay seconds of Rest the pool keeps its size.
                if (changeStateTime + dispearDelay > Time.time)
                    break;

                // If restDuration is shorter than dispearDelay plus dispearDuration, the move to
                // Normal shrinks the pool to zero before the fade ends.
                if (changeStateTime + dispearDelay + dispearDuration > Time.time)
                    ScalePool(-Time.deltaTime / dispearDuration);
                break;
        }
    }

    private void ChangeState(OManState state)
    {
        this.state = state;
        changeStateTime = Time.time;

        // normalGO is shown only in Normal.
        normalGO.SetActive(state == OManState.Normal);

        if (state == OManState.FlowOut)
        {
            flowOutParticle.Play();
            flowOutDOT.DORestart(false);
            if (flowOutAudioSource != null)
                flowOutAudioSource.Play();
        }
        else
        {
            flowOutParticle.Stop();
            flowOutDOT.DORewind();
            if (flowOutAudioSource != null)
                flowOutAudioSource.Stop();
        }

        if (state == OManState.Normal)
            ScalePool(-100f);
    }

    private void ScalePool(float ratio)
    {
        // Works in eased space. With maxScale 5, factor 1.5, scale 2.5 and ratio 0.1: 0.5^1.5 ≈
        // 0.354, plus 0.1 gives 0.454, and 0.454^(1/1.5) ≈ 0.591 gives a scale of about 2.95.
        float value = Mathf.Pow(poolScale.transform.localScale.x / maxScale, flowOutEaseFactor);
        value += ratio;
        if (value < 0)
            value = 0;

        poolScale.transform.localScale = Vector3.one * Mathf.Pow(value, 1f / flowOutEaseFactor) * maxScale;

        // Alpha moves linearly with ratio and is kept within 0 to 1.
        Color color = poolColor.color + ratio * new Color(0, 0, 0, 100f / 255f);
        color.a = Mathf.Clamp01(color.a);
        poolColor.color = color;
    }
}
