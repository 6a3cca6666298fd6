using Mirror;
using System;
using UnityEngine;

/// <summary>
/// Charge shield damage.
/// </summary>
public class ChargeShieldDamage : ChargeDamage
{
    /// <summary>
    /// The scale start.
    /// </summary>
    public float scaleStart = 0.3f;

    /// <summary>
    /// The maximum scale.
    /// </summary>
    public float scaleMax = 1f;

    /// <summary>
    /// The minimum duration of charge time.
    /// </summary>
    public float minDuration = 0.2f;

    /// <summary>
    /// The max duration.
    /// </summary>
    public float maxDuration = 3;

    /// <summary>
    /// The shield.
    /// </summary>
    public GameObject shield;

    /// <summary>
    /// The shield when max scale.
    /// </summary>
    public GameObject shieldMax;

    /// <summary>
    /// The boom prefab.
    /// </summary>
    public GameObject boomPrefab;

    /// <summary>
    /// The broken prefab.
    /// </summary>
    public GameObject brokenPrefab;

    /// <summary>
    /// The damage multiplication range.
    /// </summary>
    public Vector2 damageMultiRange;

    /// <summary>
    /// Fixed to the scale of boom.
    /// </summary>
    public float fxScaleMulti;

    //Action of 'OnBeDamage' in owner.
    private Action<DamageInfo> onBeDamageAction;

    //Recorde the begin time.
    private float lastBeginTime;

    //Offset of ceter.
    private float offsetY;

    /// <summary>
    /// Begins the view.
    /// </summary>
    protected override void BeginView()
    {
        if (owner != null)
        {
            shield.SetActive(true);
            shield.transform.SetParent(owner.transform);
            shieldMax.transform.SetParent(owner.transform);
            owner.SetCanNotBeHurt("ChargeShieldDamage");
            // Each hit taken while shielded moves the start time halfway to now, cutting the
            // charge by half; 2 s charged becomes 1 s.
            owner.OnBeDamage += onBeDamageAction = (info) => {
                lastBeginTime = (Time.time + lastBeginTime) / 2;
            };
            // The shield centre is raised 0.2 above the owner's Center.
            offsetY = owner.Center.position.y - owner.transform.position.y + 0.2f;
        }
        lastBeginTime = Time.time;
    }

    /// <summary>
    /// Update the view.
    /// </summary>
    protected override void UpdateView()
    {
        if (owner != null)
        {
            float currentDuration = Time.time - lastBeginTime;
            shieldMax.transform.position = shield.transform.position = owner.transform.position + Vector3.up * offsetY;
            // Scale grows linearly from scaleStart to scaleMax over maxDuration; with 0.3, 1 and 3
            // s it is 0.65 after 1.5 s.
            float scale = Mathf.Min(scaleMax, scaleStart + (scaleMax - scaleStart) / maxDuration * currentDuration);
            // Only one of the two shield objects shows, and shieldMax takes over at full scale.
            shield.SetActive(scale < scaleMax);
            shieldMax.SetActive(scale >= scaleMax);
            shieldMax.transform.localScale = shield.transform.localScale = Vector3.one * scale;
        }
    }

    /// <summary>
    /// Ends the charge.
    /// </summary>
    protected override void HideView()
    {
        if (shield != null)
        {
            //Make sure children object detroy together.
            shield.transform.SetParent(transform);
            shieldMax.transform.SetParent(transform);
            shield.SetActive(false);
        }
        if (shieldMax != null)
        {
            shieldMax.SetActive(false);
        }
        if (!NetworkServer.active)
        {
            return;
        }
        if (owner != null)
        {
            owner.SetCanBeHurt("ChargeShieldDamage");
            owner.OnBeDamage -= onBeDamageAction;
            // A 0.1 s protection buff covers the moment when the shield's own protection ends.
            owner.AddBuff(new BuffCanNotBeHurt(0.1f));
            float currentDuration = Time.time - lastBeginTime;
            // Releasing before minDuration breaks the shield with no explosion.
            if (currentDuration > minDuration)
            {
                float rate = Mathf.Min(1, currentDuration / maxDuration);
                var emitterObj = PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyAOEExplosion);
                emitterObj.transform.position = transform.position;
                var emitter = emitterObj.GetComponent<AOEExplosion>();
                // Damage is scaled by a value that runs from damageMultiRange.x to .y; with 1 to 3
                // and rate 0.5, damage is doubled.
                float tmpDamage = damage * (damageMultiRange.x + (damageMultiRange.y - damageMultiRange.x) * rate);
                emitter.Init(ID, Faction, tmpDamage, force, critRate, critMultiple, effectList);
                emitter.Setup(range);
                emitter.transform.position = owner.transform.position + Vector3.up * offsetY;
                var fx = PoolManager.SharedInstance.GetEntity(boomPrefab);
                fx.transform.position = owner.transform.position + Vector3.up * offsetY;
                fx.transform.localScale = Vector3.one * range / fxScaleMulti;
                RpcSpawnFX1();
            }
            else
            {
                var fx = PoolManager.SharedInstance.GetEntity(brokenPrefab);
                fx.transform.position = owner.transform.position + Vector3.up * offsetY;
                RpcSpawnFX2();
            }
        }
    }

    /// <summary>
    /// Make sure fire entirely.
    /// </summary>
    [ClientRpc]
    private void RpcSpawnFX1()
    {
        // A host already spawned the effect in HideView.
        if (NetworkServer.active)
        {
            return;
        }
        var fx = PoolManager.SharedInstance.GetEntity(boomPrefab);
        fx.transform.position = owner.transform.position + Vector3.up * offsetY;
        fx.transform.localScale = Vector3.one * range / fxScaleMulti;
    }

    /// <summary>
    /// Rpcs the spawn F x2.
    /// </summary>
    [ClientRpc]
    private void RpcSpawnFX2()
    {
        if (NetworkServer.active)
        {
            return;
        }
        var fx = PoolManager.SharedInstance.GetEntity(brokenPrefab);
        fx.transform.position = owner.transform.position + Vector3.up * offsetY;
    }

    /// <summary>
    /// Make sure objects inside don't destroy itself.
    /// </summary>
    /// <param name="other">Other.</param>
    public override void OnTriggerEnter2DInside(Collider2D other)
    {

    }
}
