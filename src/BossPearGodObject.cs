/*
 * Boss that attacks with a pool of laser beams, each a networked damage beam paired with a warning
 * line. Once every client is ready, the server spawns 15 such pairs, and RpcInitLaser fills the
 * same slot of the lasers array on each client. EmitLaser shows a warning, then sweeps a beam
 * around by angle. EmitFollowLaser chains beams whose end points creep toward the target. GetLaser
 * hands out a slot whose IsUsing flag is clear, and the attack coroutines set and clear that flag.
 * While no slot is in use, UpdateLogic points the aim pivot at the target. StopLaser resets every
 * slot on the server and on clients.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mirror;
using Rewired;
using NorbeVex;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class BossPearGodObject : BossObject
{
    public Transform attackPoint;
    public ChargeLaserDamage laserPrefab;
    public LaserLine warningPrefab;
    public Transform aimPivot;

    public GameObject dropIronPearPrefab;

    private PearGodLaser[] lasers;
    private int followCount = 6;
    private int baseFollowCount;

    public AudioSource laserAudio;

    private float warningRatio;
    private float rotateRateRatio;

    protected override void Awake()
    {
        base.Awake();
        int number = 15;
        lasers = new PearGodLaser[number];
        // Keeps the inspector value so Init can recompute followCount without stacking the
        // hard-mode bonus on each call.
        baseFollowCount = followCount;
    }

    #region Init

    protected override void Start()
    {
        base.Start();
        if (!NetworkServer.active)
        {
            return;
        }

        // Spawns the laser set only while slot 0 is still empty.
        if (lasers[0] == null)
        {
            // The inner call is this class's parameterless iterator below, whose name hides
            // MonoBehaviour.StartCoroutine. The outer call starts it.
            StartCoroutine(StartCoroutine());
        }
    }

    private IEnumerator StartCoroutine()
    {
        //等客户端场景加载完再生成
        yield return new WaitUntil(() =>
                JRNetworkManager.Instance.IsClientsReady);
        for (int i = 0; i < lasers.Length; i++)
        {
            var damage = Instantiate(laserPrefab, attackPoint);
            var warning = Instantiate(warningPrefab, attackPoint);
            damage.Init(ID, Faction, damage.damage, 0, 0, 2);
            NetworkServer.Spawn(damage.gameObject);
            NetworkServer.Spawn(warning.gameObject);
            RpcInitLaser(i, damage.gameObject, warning.gameObject);
        }
    }

    [ClientRpc]
    private void RpcInitLaser(int index, GameObject dmg, GameObject warning)
    {
        dmg.transform.SetParent(attackPoint);
        warning.transform.SetParent(attackPoint);
        // Clients get the same index as the server, so later RPCs can refer to a laser by its slot
        // number.
        lasers[index] = new PearGodLaser(dmg.GetComponent<ChargeLaserDamage>(),
            warning.GetComponent<LaserLine>());
        warning.SetActive(false);
    }

    #endregion

    public override void Init(int? id = null)
    {
        base.Init(id);
        var logicManager = GameManager.GetManager<LogicManager>();
        var hardModeRatio = logicManager.HardModeDegree
            ;
        warningRatio = 1;
        rotateRateRatio = 1;
        // Hard mode adds one follow segment for every two points of degree. For example, degree 3
        // gives 6 + (int)1.5 = 7 segments.
        followCount = baseFollowCount + (int)(hardModeRatio / 2f);
        // Clears any beams left over from an earlier fight.
        StopLaser();
        BodyDamageActive(false);
        OnDead += StopLaser;
    }


    protected override void Update()
    {
        base.Update();
        UpdateLaserAudio();
    }

    protected override void UpdateLogic()
    {
        base.UpdateLogic();
        // While any beam is firing, the attack coroutines control the pivot, so target tracking
        // pauses.
        foreach (var laser in lasers)
        {
            if (laser != null && laser.IsUsing)
            {
                return;
            }
        }

        if (target != null)
        {
            UpdateAimPivot(Quaternion.FromToRotation(Vector3.right, target.transform.position - Center.position));
        }
    }

    public void EmitLaser(Quaternion initalRotation, float warningDuration, float waitDuration, float rotateRate, float rotateDuration, Action callback = null, bool isEffectAnimation = false, float rotateAddRate = 1000)
    {
        var laser = GetLaser();
        if (laser == null)
        {
            // With no free laser the callback still runs, so the caller's sequence does not stall.
            callback?.Invoke();
            return;
        }

        // rotateRateRatio scales the peak speed up and the sweep time down together, so peak rate
        // times duration stays the same. For example, ratio 2 turns 90°/s over 2 s into 180°/s
        // over 1 s. The coroutine is stored so that GetLaser and StopLaser can stop it.
        laser.coroutine = StartCoroutine(LaserRotateCoroutine(laser, initalRotation, warningDuration, waitDuration, new PearGodLaserUpdate_Rotate(rotateRate * rotateRateRatio, rotateDuration / rotateRateRatio, rotateAddRate), callback, isEffectAnimation));
    }

    private IEnumerator LaserRotateCoroutine(PearGodLaser laser, Quaternion initalRotation, float warningDuration, float waitDuration, PearGodLaserUpdate laserUpdate, Action callback, bool isEffectAnimation)
    {
        int index = GetLaserIndex(laser);
        laser.IsUsing = true;
        laser.damage.End();
        laser.SetRotation(initalRotation);
        if (isEffectAnimation)
        {
            UpdateAimPivot(laser.rotation);
            BodyDamageActive(true);
            PlayAnimation(0, "readyAttack", false);
        }

        RpcActiveWarning(index, true, initalRotation);
        // The warning line shows for warningDuration times warningRatio. The beam is charged only
        // after the warning is hidden.
        yield return new WaitForSeconds(warningDuration * warningRatio);
        if (isEffectAnimation)
        {
            PlayAnimation(0, "attack", true);
        }

        RpcActiveWarning(index, false, initalRotation);
        var fadeDuration = 0.5f;
        // The charge covers the wait and the whole sweep. The sweep starts only after
        // waitDuration.
        laser.damage.Charge(this, waitDuration + laserUpdate.duration, 999);
        yield return new WaitForSeconds(waitDuration);
        var timer = 0f;
        while (timer < laserUpdate.duration)
        {
            timer += Time.deltaTime;
            laserUpdate.Update(laser);
            if (isEffectAnimation)
            {
                UpdateAimPivot(laser.rotation);
            }

            yield return 0;
        }

        // A 0.5 s tail before the body returns to idle and the slot is released.
        yield return new WaitForSeconds(fadeDuration);
        if (isEffectAnimation)
        {
            PlayAnimation(0, "idle", true);
            BodyDamageActive(false);
        }

        laser.IsUsing = false;
        callback?.Invoke();
    }

    public void EmitFollowLaser(float rate, float duration, Action callback)
    {
        StartCoroutine(MultiLaserCoroutine(rate, duration, callback));
    }

    private IEnumerator MultiLaserCoroutine(float rate, float duration, Action callback)
    {
        // This local list hides the lasers field and holds only the beams used in this chain, so
        // they can be ended together.
        List<PearGodLaser> lasers = new List<PearGodLaser>();
        if (target == null)
        {
            callback?.Invoke();
            yield break;
        }
        var targetCreature = target.GetComponentInParent<CreatureObject>();
        var initalPos = attackPoint.position;
        for (var i = 0; i < followCount; i++)
        {
            if (targetCreature == null || !targetCreature.isAlive)
            {
                break;
            }

            var laser = GetLaser();
            if (laser == null)
            {
                break;
            }

            lasers.Add(laser);
            laser.IsUsing = true;
            int index = GetLaserIndex(laser);
            if (i == 0)
            {
                // The first segment turns the pivot straight up and switches on the body damage
                // and attack animation for the whole chain.
                UpdateAimPivot(Quaternion.FromToRotation(Vector3.right, Vector3.up));
                BodyDamageActive(true);
                PlayAnimation(0, "attack", true);
            }

            laser.SetTargetPos(initalPos);
            RpcSetLaserDistance(index, laser.damage.MaxDistance);
            laser.damage.Charge(this, 999, 0);
            if (target == null)
            {
                break;
            }

            // Each segment gets an equal share of the duration, and its end point becomes the next
            // segment's start. For example, duration 6 with 6 segments gives 1 s of creeping per
            // beam. The 1.5 s tail in LaserFollowCoroutine comes on top of each share.
            yield return StartCoroutine(LaserFollowCoroutine(laser, initalPos, rate, duration / followCount,
                pos =>
                {
                    initalPos = pos;
                }));
        }
        // Beams stay lit until the whole chain ends or breaks early, when the target dies or the
        // pool runs out.
        foreach (var laser in lasers)
        {
            laser.IsUsing = false;
            laser.damage.End();
        }
        yield return new WaitForSeconds(0.5f);
        PlayAnimation(0, "idle", true);
        BodyDamageActive(false);
        callback?.Invoke();
    }

    private IEnumerator LaserFollowCoroutine(PearGodLaser laser, Vector3 initalPos, float rate, float duration,
        Action<Vector3> callback)
    {
        var targetCreature = target.GetComponentInParent<CreatureObject>();
        var targetPos = initalPos;
        int index = GetLaserIndex(laser);
        laser.SetTargetPos(targetPos);
        var timer = 0f;
        while (timer < duration)
        {
            if (targetCreature == null || !targetCreature.isAlive)
            {
                break;
            }
            timer += Time.deltaTime;
            // The heading to the target's center is rotated by a random ±30°, so the end point
            // wanders as it closes in.
            var dir = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-30f, 30f)) * (targetCreature.Center.position - targetPos);

            // The end point moves rate units per second. SetTargetPos then stretches and turns the
            // beam to reach it.
            targetPos += dir.normalized * Time.deltaTime * rate;
            laser.SetTargetPos(targetPos);
            RpcSetLaserDistance(index, laser.damage.MaxDistance);
            yield return 0;
        }

        yield return new WaitForSeconds(0.5f);
        timer = 0f;
        while (timer < 1)
        {
            timer += Time.deltaTime;
            // After a 0.5 s pause the beam grows 20 units per second for 1 s, about 20 units past
            // the end point.
            laser.damage.MaxDistance += Time.deltaTime * 20;
            RpcSetLaserDistance(index, laser.damage.MaxDistance);
            yield return 0;
        }

        callback?.Invoke(targetPos);
    }

    private PearGodLaser GetLaser()
    {
        var i = 0;
        // Takes the lowest slot that is filled and not in use. Returns null while all slots are
        // busy or not yet filled by RpcInitLaser.
        for (i = 0; i < lasers.Length; i++)
        {
            if (lasers[i] != null && !lasers[i].IsUsing)
            {
                break;
            }
        }

        if (i >= lasers.Length)
        {
            return null;
        }
        // Stops the coroutine from the slot's last use so it can't clear IsUsing or fire its
        // callback mid-attack.
        if (lasers[i].coroutine != null)
        {
            StopCoroutine(lasers[i].coroutine);
        }

        return lasers[i];
    }

    private int GetLaserIndex(PearGodLaser laser)
    {
        for (var i = 0; i < lasers.Length; i++)
        {
            if (lasers[i] == laser)
            {
                return i;
            }
        }

        // Returns -1 for a laser not in the array.
        return -1;
    }

    public void StopLaser()
    {
        StopLaserFunction();
        RpcStopLaser();
    }

    [ClientRpc]
    private void RpcStopLaser()
    {
        // The server has already run StopLaserFunction in StopLaser, so a host does not run it
        // twice.
        if (NetworkServer.active)
        {
            return;
        }

        StopLaserFunction();
    }

    private void StopLaserFunction()
    {
        for (var i = 0; i < lasers.Length; i++)
        {
            if (lasers[i] != null)
            {
                lasers[i].IsUsing = false;
                lasers[i].damage.End();
                lasers[i].warning.gameObject.SetActive(false);
                if (lasers[i].coroutine != null)
                {
                    StopCoroutine(lasers[i].coroutine);
                }
            }
        }

        // Resets the pivot to straight up, the same rest pose the follow attack starts from.
        UpdateAimPivot(Quaternion.FromToRotation(Vector3.right, Vector3.up));
        BodyDamageActive(false);
        UpdateLaserAudio();
    }

    private void UpdateLaserAudio()
    {
        for (var i = 0; i < lasers.Length; i++)
        {
            // Audio keeps playing while any beam's damage has not ended, and stops once all have.
            // Update calls this every frame.
            if (lasers[i] != null && !lasers[i].damage.IsEnd)
            {
                if (laserAudio != null && !laserAudio.isPlaying)
                {
                    laserAudio.Play();
                }

                return;
            }
        }

        if (laserAudio != null)
        {
            laserAudio.Stop();
        }
    }

    public void DropIronPear(Vector3 pos)
    {
        var obj = PoolManager.SharedInstance.GetTempEntity(dropIronPearPrefab, 1);
        NetworkServer.Spawn(obj);
        obj.GetComponent<PearGodDropIronPear>().Fire(ID, pos);
    }

    private void UpdateAimPivot(Quaternion rotation)
    {
        if (aimPivot != null)
        {
            // Places the pivot 1.5 units from Center, in the direction the rotation gives to the
            // +x axis. All beam angles here use +x as zero.
            aimPivot.position = Center.position + (rotation * Vector3.right) * 1.5f;
        }
    }

    /// <summary>
    /// Left empty, so the sprite is never mirrored toward its movement.
    /// </summary>
    public override void FlipX(Vector2 direction)
    {
    }


    private void BodyDamageActive(bool value)
    {
        bodyDamage.SetActive(value);
        // Animation track 1 plays the enable or disable clip to match the body damage state.
        PlayAnimation(1, value ? "BG_zzz_enable" : "BG_zzz_disable", true);
    }

    #region RPC

    [ClientRpc]
    private void RpcActiveWarning(int index, bool active, Quaternion rot)
    {
        lasers[index].warning.gameObject.SetActive(active);
        lasers[index].warning.transform.rotation = rot;
    }

    [ClientRpc]
    private void RpcChargeLaser(int index, float duration, float range)
    {
        lasers[index].damage.Charge(this, duration, range);
    }

    [ClientRpc]
    private void RpcSetLaserDistance(int index, float maxDistance)
    {
        // The server set MaxDistance before sending, so only clients apply it.
        if (NetworkServer.active)
        {
            return;
        }

        lasers[index].damage.MaxDistance = maxDistance;
    }

    #endregion
}

internal class PearGodLaser
{
    public ChargeLaserDamage damage;
    public LaserLine warning;

    public bool IsUsing { get; set; }
    public Coroutine coroutine;

    public Quaternion rotation;

    public PearGodLaser(ChargeLaserDamage damage, LaserLine warning)
    {
        this.damage = damage;
        this.warning = warning;
        // Both parts sit at the attack point's origin, so their rotation and length alone place
        // the beam.
        warning.transform.localPosition = damage.transform.localPosition = Vector3.zero;
    }

    public void SetRotation(Quaternion quaternion)
    {
        // Caches the angle in rotation so the sweep update and the aim pivot can build on it.
        damage.transform.rotation = warning.transform.rotation = rotation = quaternion;
    }

    public void SetTargetPos(Vector3 targetPos)
    {
        var dist = targetPos - damage.transform.position;
        // Length and angle both come from the vector from the beam origin to the point, so the
        // beam ends exactly there.
        damage.MaxDistance = dist.magnitude;
        warning.SetFixedDistance(dist.magnitude);
        SetRotation(Quaternion.FromToRotation(Vector3.right, dist));
    
    }
}

abstract class PearGodLaserUpdate
{
    public float rate;
    public float duration;
    public abstract void Update(PearGodLaser laser);
}

class PearGodLaserUpdate_Rotate : PearGodLaserUpdate
{
    private float rotateAddRate;
    private float realRate;

    public PearGodLaserUpdate_Rotate(float rotateRate, float rotateDuration, float rotateAddRate)
    {
        rate = rotateRate;
        duration = rotateDuration;
        this.rotateAddRate = rotateAddRate;
    }

    public override void Update(PearGodLaser laser)
    {
        // realRate starts at 0 and rises by rotateAddRate degrees per second each second, capped
        // at |rate|. With rate -90 and the default 1000, full speed comes after about 0.09 s.
        realRate = Mathf.Min(Mathf.Abs(rate), realRate + rotateAddRate * Time.deltaTime);
        // The sign of rate sets the direction. A negative rate turns clockwise about z.
        laser.SetRotation(Quaternion.Euler(0, 0, Mathf.Sign(rate) * realRate * Time.deltaTime) * laser.rotation);
    }

}

class PearGodLaserUpdate_Follow: PearGodLaserUpdate
{
    CreatureObject targetCreature;
    Vector3 targetPos;

    public PearGodLaserUpdate_Follow(Transform target, float rate, float rotateDuration)
    {
        if (target != null)
        {
            targetCreature = target.GetComponentInParent<CreatureObject>();
        }
        this.rate = rate;
        duration = rotateDuration;
    }

    public override void Update(PearGodLaser laser)
    {
        if (targetCreature == null || !targetCreature.isAlive)
        {
            return;
        }
        // Same jittered creep toward the target as LaserFollowCoroutine, but it turns and
        // stretches the beam directly, and it stops once the target is gone or dead.
        var dir = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-30f, 30f)) * (targetCreature.Center.position - targetPos);

        targetPos += dir.normalized * Time.deltaTime * rate;
        var dist = targetPos - laser.damage.transform.position;
        laser.SetRotation(Quaternion.FromToRotation(Vector3.right, dist));
        laser.damage.MaxDistance = dist.magnitude;
    }
}
