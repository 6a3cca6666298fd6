using Mirror;
using UnityEngine;

/// <summary>
/// The charge damage of laser.
/// </summary>
public class ChargeLaserDamage : ChargeDamage
{
    /// <summary>
    /// The max distance of laser.
    /// </summary>
    public float MaxDistance { get; set; }

    /// <summary>
    /// The particle play at the begining of bullet.
    /// </summary>
    public GameObject startParticle;

    /// <summary>
    /// The particle play at the end of bullet.
    /// </summary>
    public ParticleSystem endParticle;

    /// <summary>
    /// The audio of end particle.
    /// </summary>
    private AudioSource endParticleAudio;

    /// <summary>
    /// The fade speed.
    /// </summary>
    [Header("Laser")]
    public float fadeSpeed = 5f;

    /// <summary>
    /// Record the origin width of laser which is set in editor.
    /// </summary>
    private float originWidth;

    /// <summary>
    /// The LineRenderer component of bullet.
    /// </summary>
    private LineRenderer laser;

    /// <summary>
    /// The moveing rate of laser texture.
    /// </summary>
    public float moveRate = -1f;

    /// <summary>
    /// The box collider component of laser.
    /// </summary>
    private BoxCollider2D box;

    /// <summary>
    /// The showed texture offset.
    /// </summary>
    private float offset;

    /// <summary>
    /// The divide times of laser. We deign a ice laser, which
    /// will divide more and more when from parent to children.
    /// </summary>
    public int divideTimes;

    /// <summary>
    /// The remain times of division. We deign a ice laser, which
    /// will divide more and more when from parent to children.
    /// </summary>
    [HideInInspector]
    public int remainTimes;

    /// <summary>
    /// The 'children' laser.
    /// </summary>
    private ChargeLaserDamage laserDamage;

    /// <summary>
    /// Awake of this instance.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        //initialize reference.
        laser = GetComponent<LineRenderer>();
        // The cast yields null if dmgArea is not a BoxCollider2D, and UpdateLaserFX then fails on
        // box.size.
        box = dmgArea as BoxCollider2D;
        originWidth = laser.widthMultiplier;
        // Width starts at zero so the beam stays invisible until BeginView restores originWidth.
        laser.widthMultiplier = 0;
        // The particle object is forced active once here, so later show and hide only use Play and
        // Stop, and the isStopped check in BeginView works.
        endParticle.gameObject.SetActive(true);
        endParticle.Stop();
        endParticleAudio = endParticle.GetComponent<AudioSource>();
    }

    /// <summary>
    /// Update the real-time damage infomation through ait.
    /// </summary>
    public void UpdateLaserFX()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }
        int layerMask = (1 << LayerMask.NameToLayer("Default")) | (1 << LayerMask.NameToLayer("Terrain"));
        // The raycast is capped at 100 units even when MaxDistance is larger; with MaxDistance 8
        // and a wall at 3, laserLength becomes 3.1.
        float laserLength = Mathf.Min(100, MaxDistance);
        RaycastHit2D hit = Physics2D.Raycast(transform.position, transform.right, laserLength, layerMask);
        //detect obstacle which can stop laser.
        if (hit)
        {
            // The extra 0.1 pushes the beam end just past the hit surface so it visibly touches
            // the obstacle.
            laserLength = hit.distance + 0.1f;
            // The padding must not push the beam past its allowed range.
            laserLength = Mathf.Min(MaxDistance, laserLength);
        }
        laser.SetPosition(1, new Vector2(laserLength, 0));
        // The collider is resized and centred on the beam: for length 6, size.x is 6 and offset.x
        // is 3, so it spans local x 0 to 6.
        Vector2 boxSize = box.size;
        boxSize.x = laserLength;
        box.size = boxSize;
        box.offset = new Vector2(laserLength / 2, 0);
        // Local x is rotated into world space so the end particle sits at the beam tip whatever
        // the laser's angle.
        var fxPos = transform.position + transform.rotation * new Vector3(laserLength, 0);
        if (endParticle != null)
        {
            endParticle.transform.position = fxPos;
        }
        if (laserDamage != null)
        {
            // A child beam appears only when an obstacle really stopped this beam; if the length
            // was clipped to MaxDistance, the hit lay beyond reach and there is no bounce.
            if (hit && laserLength != MaxDistance)
            {
                if (!laserDamage.gameObject.activeSelf)
                {
                    laserDamage.gameObject.SetActive(true);
                }
                // The child points along the mirror reflection of this beam's direction about the
                // surface normal.
                laserDamage.transform.rotation = Quaternion.FromToRotation(Vector3.right, Vector3.Reflect(transform.right, hit.normal));
                // The child starts 0.01 along its own direction so its first raycast does not hit
                // the same surface at distance zero.
                laserDamage.transform.position = (Vector3)hit.point + laserDamage.transform.right * 0.01f;
            }
            else if (laserDamage.gameObject.activeSelf)
            {
                laserDamage.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Raises the enable event.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
    }

    /// <summary>
    /// Raises the disable event.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();
        // MaxDistance is reset to float.MaxValue so a pooled laser reused without Charge is
        // limited only by the 100 cap.
        MaxDistance = float.MaxValue;
        laser.widthMultiplier = 0;
        // The child is returned to the pool with its parent, so one chain never leaves orphaned
        // beams.
        if (laserDamage != null)
        {
            //Put the sub-bullet back to pool.
            PoolManager.SharedInstance.PutBackEntity(laserDamage.gameObject);
            laserDamage = null;
        }
    }

    /// <summary>
    /// Init the specified ownerID, faction, damage, force, critRate, critMultiple and effectList.
    /// </summary>
    /// <param name="ownerID">This instance belongs to owner.</param>
    /// <param name="faction">Faction.</param>
    /// <param name="damage">The default damage of this instance. If damage is null, it means using the 'Property.Attack' value of owner.</param>
    /// <param name="force">The force of this instance.</param>
    /// <param name="critRate">The critRate of this instance.</param>
    /// <param name="critMultiple">The critMultiple of this instance.</param>
    /// <param name="effectList">The effect need to be applied when collide with creature.</param>
    public override void Init(int ownerID, Faction faction, float? damage = null, float force = 0f, float critRate = 0f, float critMultiple = 2, System.Collections.Generic.List<Effect> effectList = null)
    {
        base.Init(ownerID, faction, damage, force, critRate, critMultiple, effectList);
        //Reset remain times.
        remainTimes = divideTimes;
    }

    /// <summary>
    /// It will be invoked when charge finish.
    /// </summary>
    /// <param name="owner">This instance belong to who.</param>
    /// <param name="duration">The damage duration after charge.</param>
    /// <param name="range">The range of damage when be damaged.</param>
    public override void Charge(CreatureObject owner, float duration, float range)
    {
        base.Charge(owner, duration, range);
        // The server runs ChargeFunction locally and sends remainTimes so clients build the same
        // chain depth.
        if (isServer)
        {
            RpcCharge(remainTimes);
        }
        ChargeFunction(remainTimes);
    }

    /// <summary>
    /// Notice all client the begine of laser.
    /// </summary>
    [ClientRpc]
    private void RpcCharge(int remainTimes)
    {
        // A host is both server and client and has already run ChargeFunction in Charge, so it
        // skips the RPC to avoid building the chain twice.
        if (NetworkServer.active)
        {
            return;
        }
        ChargeFunction(remainTimes);
    }

    /// <summary>
    /// The real logic of charge function.
    /// </summary>
    /// <param name="remainTimes">Remain times.</param>
    private void ChargeFunction(int remainTimes)
    {
        enabled = true;
        MaxDistance = range;
        laser.enabled = true;
        //Generate children bullet.
        if (remainTimes > 0)
        {
            if (laserDamage == null)
            {
                // The child is taken from the pool using this laser's own object as the key, so it
                // is the same kind of laser.
                laserDamage = PoolManager.SharedInstance.TakeOutEntity(gameObject).GetComponent<ChargeLaserDamage>();
                laserDamage.originWidth = originWidth;
                laserDamage.MaxDistance = MaxDistance;
            }
            // The child stays hidden until UpdateLaserFX finds a hit to reflect from.
            laserDamage.gameObject.SetActive(false);
            // The child gets no effect list, so effects applied by the parent are not repeated by
            // reflected beams.
            laserDamage.Init(ID, Faction, damage, force, critRate, critMultiple);
            laserDamage.remainTimes = remainTimes - 1;
        }
        else if (laserDamage != null)
        {
            //Put the sub-bullet back to pool.
            PoolManager.SharedInstance.PutBackEntity(laserDamage.gameObject);
            laserDamage = null;
        }
        BeginView();
        if (laserDamage != null)
        {
            // Charge is called after BeginView, so the parent's first UpdateLaserFX has already
            // placed or hidden the child.
            laserDamage.Charge(owner, showDuration, range);
        }
    }

    /// <summary>
    /// They same with 'Charge', but it only work on client for show laser fx.
    /// </summary>
    protected override void BeginView()
    {
        UpdateLaserFX();
        laser.widthMultiplier = originWidth;
        if (endParticle != null && endParticle.isStopped)
        {
            endParticle.Play();
            if (endParticleAudio != null)
            {
                endParticleAudio.Play();
            }
        }
        if (startParticle != null && !startParticle.activeSelf)
        {
            startParticle.SetActive(true);
        }
    }

    /// <summary>
    /// Update the view.
    /// </summary>
    protected override void UpdateView()
    {

    }

    /// <summary>
    /// They same with 'EndCharge', but it only work on client for hide laser fx.
    /// </summary>
    protected override void HideView()
    {
        if (endParticle != null)
        {
            endParticle.Stop();
            if (endParticleAudio != null)
            {
                endParticleAudio.Stop();
            }
        }
        if (startParticle != null)
        {
            startParticle.SetActive(false);
        }
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        UpdateLaserFX();
        //We use texture to simulate laser flow outside, so update the texture offset.
        offset += moveRate * Time.deltaTime;
        laser.material.SetTextureOffset("_MainTex", new Vector2(offset, 0));
        //Update the laser fade out effect when bullet is on dropping.
        if (IsEnd == true)
        {
            // At fadeSpeed 5 the width drops by five times originWidth each second, so the beam
            // vanishes in about 0.2 s.
            laser.widthMultiplier -= originWidth * Time.deltaTime * fadeSpeed;
            if (laser.widthMultiplier < 0)
            {
                MaxDistance = float.MaxValue;
                laser.widthMultiplier = 0;
                laser.enabled = false;
            }
        }
    }

    private void OnDestroy()
    {
        //Reset the texture offset.
        laser.material.SetTextureOffset("_MainTex", new Vector2(0, 0));
    }
}
