using System.Collections.Generic;
using UnityEngine;
using NorbeVex;

/// <summary>
/// Emitter init event.
/// </summary>
public class EmitterInitEvent : NorbeVex.Event
{
    /// <summary>
    /// The emitter.
    /// </summary>
    public DamageEmitter emitter;
    /// <summary>
    /// Initializes a new instance of the <see cref="EmitterInitEvent"/> class.
    /// </summary>
    /// <param name="emitter">Emitter.</param>
    public EmitterInitEvent(DamageEmitter emitter) : base()
    {
        this.emitter = emitter;
    }
}
/// <summary>
/// Damage emitter.
/// </summary>
public class DamageEmitter : MonoBehaviour, IEntityCreater, IFaction
{
    /// <summary>
    /// The buff.
    /// </summary>
    public string buff;
    /// <summary>
    /// The damage entity.
    /// </summary>
    public GameObject damageEntity;
    /// <summary>
    /// The damage.
    /// </summary>
    public float damage;
    /// <summary>
    /// The crit rate.
    /// </summary>
    public float critRate;
    /// <summary>
    /// The crit multiple.
    /// </summary>
    public float critMultiple = 2;
    /// <summary>
    /// The emit particle.
    /// </summary>
    public GameObject emitParticle;
    /// <summary>
    /// The buff list.
    /// </summary>
    public List<WeaponBuff> buffList = new List<WeaponBuff>();
    /// <summary>
    /// The effect list.
    /// </summary>
    public List<Effect> effectList = new List<Effect>();
    /// <summary>
    /// The sound mod.
    /// </summary>
    public SoundMod soundMod;

    /// <summary>
    /// Gets the identifier.
    /// </summary>
    /// <value>The identifier.</value>
    public int ID { get; protected set; }

    /// <summary>
    /// Gets or sets the faction.
    /// </summary>
    /// <value>The faction.</value>
    public Faction Faction { get; set; }

    /// <summary>
    /// Init the specified ownerID and faction.
    /// </summary>
    /// <param name="ownerID">Owner I.</param>
    /// <param name="faction">Faction.</param>
    public virtual void Init(int ownerID, Faction faction)
    {
        ID = ownerID;
        Faction = faction;
        // The buff and effect lists are rebuilt on each Init, so anything added before is dropped.
        buffList = new List<WeaponBuff>();
        if (!string.IsNullOrEmpty(buff))
        {
            buffList.Add(BuffCreater.GetBuff<WeaponBuff>(buff));
        }
        effectList = new List<Effect>();
        // Listeners get the emitter after the lists are reset, so what they add stays in place for
        // this emission.
        EventDispatcher.Instance.Raise(new EmitterInitEvent(this));
    }

    /// <summary>
    /// Emit the specified direction.
    /// </summary>
    /// <param name="direction">Direction.</param>
    public virtual void Emit(Vector2? direction = null)
    {

    }

    /// <summary>
    /// Emits the particle.
    /// </summary>
    /// <param name="pos">Position.</param>
    public virtual void EmitParticle(Vector3 pos)
    {
        ParticleAndSoundPlay(pos);
    }

    /// <summary>
    /// Play Partivcle and sound.
    /// </summary>
    /// <param name="pos">Position.</param>
    protected void ParticleAndSoundPlay(Vector3 pos)
    {
        if (soundMod != null)
        {
            soundMod.Play();
        }
        if (emitParticle != null)
        {
            var fx = PoolManager.SharedInstance.GetEntity(emitParticle);
            fx.transform.position = pos;
        }
    }

    /// <summary>
    /// Create this instance.
    /// </summary>
    public void Create()
    {
        // The base Emit does nothing; only subclasses that override it produce damage here.
        Emit();
    }
}
