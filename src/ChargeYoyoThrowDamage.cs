using UnityEngine;

/// <summary>
/// Charge yoyo throw damage.
/// </summary>
public class ChargeYoyoThrowDamage : ChargeDamage
{
    /// <summary>
    /// The damage object.
    /// </summary>
    public DamageObject dmgObj;
    /// <summary>
    /// The line.
    /// </summary>
    public LineRenderer line;
    /// <summary>
    /// The length add rate.
    /// </summary>
    public float lengthAddRate = 5f;
    /// <summary>
    /// Start value of rotateRate.
    /// </summary>
    public float rotateStartRate;
    /// <summary>
    /// The additional value of rotateRate.
    /// </summary>
    public float rotateRateAdd = 5f;
    /// <summary>
    /// The maximum value of rotateRate.
    /// </summary>
    public float rotateRateMax = 360f;
    //current length.
    private float length;
    //Current angle.
    private float angle;
    //Current rotateRate.
    private float rotateRate;

    /// <summary>
    /// Begins the view.
    /// </summary>
    protected override void BeginView()
    {
        if (owner != null)
        {
            // While spinning, the damage object is parented to the owner with scale reset so the
            // owner's scale does not change its size.
            dmgObj.transform.SetParent(owner.transform);
            dmgObj.transform.localScale = Vector3.one;
        }
        dmgObj.Init(ID, Faction, damage, force, critRate, critMultiple, effectList);
        angle = transform.rotation.eulerAngles.z;
        dmgObj.CanDamage = true;
        rotateRate = rotateStartRate;
    }

    /// <summary>
    /// Update the view.
    /// </summary>
    protected override void UpdateView()
    {
        // Spin speed rises by rotateRateAdd per second up to rotateRateMax degrees per second.
        rotateRate = Mathf.Min(rotateRateMax, rotateRate + rotateRateAdd * Time.deltaTime);
        angle += rotateRate * Time.deltaTime;
    }
    protected override void HideView()
    {
        dmgObj.transform.SetParent(transform);
        dmgObj.transform.localScale = Vector3.one;
        dmgObj.CanDamage = false;
    }

    protected override void Update()
    {
        base.Update();
        if (IsEnd)
        {
            // After the charge ends, the string pulls back at the same rate it grew until it
            // reaches zero.
            if (length > 0)
            {
                length = Mathf.Max(0, length - lengthAddRate * Time.deltaTime);
            }
        }
        else if (length < range)
        {
            length = Mathf.Min(range, length + lengthAddRate * Time.deltaTime);
        }
        // The yoyo sits length units from the centre at the current angle.
        dmgObj.transform.position = transform.position + Quaternion.Euler(0, 0, angle) * Vector3.right * length;
        line.SetPosition(0, transform.position);
        line.SetPosition(1, dmgObj.transform.position);
    }
}
