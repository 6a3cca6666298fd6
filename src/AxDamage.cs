using System;
using Mirror;
using UnityEngine;

/// <summary>
/// Thrown axe of ThrowingAxe. speedCurve gives its speed over the seconds since the throw: while
/// positive it flies out along the throw direction, once negative it flies back to the
/// thrower's centre (the weapon when nobody holds it). It hits what it passes on both ways and
/// ends when it is back, or after maxDuration; going away (back or not) it calls resetAction
/// once, which gives the axe back to the weapon.
/// </summary>
public class AxDamage : DamageObject
{
    [HideInInspector]
    public ThrowingAxe weapon;
    public Action resetAction;
    [HideInInspector]
    public AnimationCurve speedCurve;
    public float maxDuration = 5f;

    private float timer;
    private bool isReturning;
    private Vector3 direction;

    protected override void Awake()
    {
        base.Awake();
        category = DamageCategory.Melee;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        timer = 0;
        isReturning = false;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (resetAction != null)
        {
            // Cleared after use so a pooled reuse does not give the axe back twice.
            Action action = resetAction;
            resetAction = null;
            action();
        }
    }

    protected override void Update()
    {
        base.Update();
        if (speedCurve == null)
        {
            return;
        }
        // The heading is read on the first frame, after the weapon has aimed the axe.
        if (timer == 0)
        {
            direction = transform.right;
        }
        timer += Time.deltaTime;
        float speed = speedCurve.Evaluate(timer);

        if (!isReturning && speed >= 0)
        {
            transform.position += direction * speed * Time.deltaTime;
        }
        else
        {
            isReturning = true;
            Vector3 toHome = HomePosition() - transform.position;
            toHome.z = 0;
            float step = Mathf.Abs(speed) * Time.deltaTime;
            if (toHome.magnitude <= Mathf.Max(step, 0.3f))
            {
                Back();
                return;
            }
            direction = toHome.normalized;
            transform.position += direction * step;
        }

        if (timer > maxDuration)
        {
            Back();
        }
    }

    /// <summary>
    /// Knockback follows the way the axe is flying, out or back.
    /// </summary>
    public override void OnTriggerEnter2DInside(Collider2D other)
    {
        if (!IsHitbox(other) || !CanTrigger(other))
        {
            return;
        }
        forceVector = direction * force;
        DetectDamage(other);
    }

    private Vector3 HomePosition()
    {
        if (weapon == null)
        {
            return transform.position;
        }
        if (weapon.owner != null)
        {
            return weapon.owner.Center.position;
        }
        return weapon.transform.position;
    }

    private void Back()
    {
        if (!NetworkServer.active)
        {
            return;
        }
        NetworkServer.UnSpawn(gameObject);
        gameObject.SetActive(false);
    }
}
