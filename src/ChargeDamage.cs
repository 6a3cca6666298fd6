using UnityEngine;

/// <summary>
/// Damage a charge weapon holds out while attacking. Charge starts it (or keeps it going if it
/// runs already): the damage area is switched on and the view begins; each frame UpdateView runs;
/// it ends by End, or by itself once showDuration seconds pass without a new Charge.
/// </summary>
public abstract class ChargeDamage : DamageObject
{
    /// <summary>
    /// The creature charging.
    /// </summary>
    [HideInInspector]
    public CreatureObject owner;
    [HideInInspector]
    public float range;
    /// <summary>
    /// Seconds the charge lasts after the last Charge call.
    /// </summary>
    [HideInInspector]
    public float showDuration;
    protected Collider2D dmgArea;
    private float timer;

    /// <summary>
    /// True while not charging.
    /// </summary>
    public bool IsEnd { get; private set; } = true;

    protected override void Awake()
    {
        base.Awake();
        dmgArea = GetComponent<Collider2D>();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // A charge never outlives its object, so the owner is not left locked by the view.
        End();
    }

    protected override void Update()
    {
        base.Update();
        if (IsEnd)
        {
            return;
        }
        timer += Time.deltaTime;
        UpdateView();
        if (timer > showDuration)
        {
            End();
        }
    }

    /// <summary>
    /// Readies the charge on a newly equipped weapon: not charging, area off.
    /// </summary>
    public void Setup()
    {
        timer = 0;
        IsEnd = true;
        if (dmgArea != null)
        {
            dmgArea.enabled = false;
        }
    }

    /// <summary>
    /// Clears what the last charge left: its owner and time.
    /// </summary>
    public void Reset()
    {
        owner = null;
        timer = 0;
    }

    /// <summary>
    /// Starts the charge for duration seconds, or restarts that time if it runs already (then the
    /// view is not begun again). The damage area is switched off and on, so targets already
    /// inside enter again and are hit once per Charge.
    /// </summary>
    public virtual void Charge(CreatureObject owner, float duration, float range)
    {
        this.owner = owner;
        this.range = range;
        showDuration = duration;
        timer = 0;
        if (dmgArea != null)
        {
            dmgArea.enabled = false;
            dmgArea.enabled = true;
        }
        if (IsEnd)
        {
            IsEnd = false;
            BeginView();
        }
    }

    /// <summary>
    /// Stops the charge: area off, view hidden. Does nothing when not charging.
    /// </summary>
    public void End()
    {
        if (IsEnd)
        {
            return;
        }
        IsEnd = true;
        if (dmgArea != null)
        {
            dmgArea.enabled = false;
        }
        HideView();
    }

    protected abstract void BeginView();

    protected abstract void UpdateView();

    protected abstract void HideView();
}
