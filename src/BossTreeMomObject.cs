/*
 * Runs a tree boss on the server, with attacks that each start as a public method taking a
 * callback, run as a coroutine and invoke the callback when done. Init turns the hard-mode degree
 * into a minion-count ratio, a thorn-interval ratio and a switch to a harder thorn pattern, which
 * the thorn and summon coroutines read later. Thorns, traps and summons come from the shared pool
 * and are spawned over the network, while visual effects reach clients through ClientRpc calls.
 * Summoned enemies get a SummonMinion pointing back at this boss, whose ISummonControl members do
 * nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Mirror;
using System;
using NorbeVex;

public class BossTreeMomObject : BossObject, ISummonControl
{

    public GameObject thornPrefab;

    public GameObject littleGrass;

    public EnemyType[] enemyTypes;

    public GameObject trapPrefab;

    public GameObject deadFxPrefab;

    public SoundMod thornSoundMod;

    private float spawnNumRatio;

    private float thronAttackIntervalRatio;

    private bool isHardThorn;

    protected override void Awake()
    {
        base.Awake();
        foreach (EnemyType enemyType in enemyTypes)
        {
            EnemySpawn.PreloadEnemy(enemyType);
        }
        EnemySpawn.PreloadEnemy(EnemyType.Seedboy);
    }

    /// <summary>
    /// Example: degree 5 gives spawnNumRatio 1.35 and interval ratio 0.8 with normal thorns; only
    /// degree 6 and above switch to the hard thorn pattern.
    /// </summary>
    public override void Init(int? id = null)
    {
        base.Init(id);
        int hardModeDegree = GameManager.GetManager<LogicManager>().HardModeDegree;
        spawnNumRatio = 1 + 0.07f * hardModeDegree;
        thronAttackIntervalRatio = 1 - 0.04f * hardModeDegree;
        isHardThorn = hardModeDegree > 5;
    }

    protected override void OnSpineEvent(Spine.TrackEntry trackEntry, Spine.Event e)
    {
        base.OnSpineEvent(trackEntry, e);
        // The "leafsFallOut" animation event is what triggers the death leaves effect on every
        // client.
        if(e.Data.Name == "leafsFallOut")
        {
            RpcSpawnDeadFX();
        }
    }
    [ClientRpc]
    private void RpcSpawnDeadFX()
    {
        // Instantiated locally on each client rather than pooled or network-spawned, so it exists
        // only as a visual.
        Instantiate(deadFxPrefab, Center.position, Quaternion.identity);
    }

    /// <summary>
    /// Empty override, so direction-based flipping from the base class has no effect on this boss.
    /// </summary>
    public override void FlipX(Vector2 direction)
    {
           
    }

    public void ThornAttack(Action callback)
    {
        StartCoroutine(ThornAttackCoroutine(callback));
    }

    /// <summary>
    /// Waits 0.7 s into the dive animation before reading target; if target is gone by then,
    /// nothing spawns and Idle is skipped, but the callback still fires.
    /// </summary>
    private IEnumerator ThornAttackCoroutine(Action callback)
    {
        PlayAnimation(0, "attackGroundDive", true);
        yield return new WaitForSeconds(0.7f);
        if (target != null)
        {
            Vector3 centerPos;
            Vector3 dir;
            if (!isHardThorn)
            {
                // Random.Range with ints excludes the max, so the row is anchored 0, 1 or 2 units
                // from the target in a random whole-degree direction.
                centerPos = target.position + Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 360)) * Vector3.right *
                            UnityEngine.Random.Range(0, 3);
                int euler = (int) Quaternion.FromToRotation(Vector3.right, centerPos - Center.position).eulerAngles.z;
                // Snaps the boss-to-anchor angle down to a multiple of 45, e.g. 100 becomes 90, so
                // rows run along axes or diagonals.
                euler -= euler % 45;
                dir = Quaternion.Euler(0, 0, euler) * Vector2.right;
                // Diagonal direction: each of 7 steps (i = -2..4) lays a three-thorn-wide slice
                // along dir, centre plus one perpendicular on each side.
                if (euler % 90 != 0)
                {
                    for (int i = -2; i < 5; i++)
                    {
                        SpawnThorn(centerPos, dir * i);
                        SpawnThorn(centerPos, dir * i + Quaternion.Euler(0, 0, 90) * dir);
                        SpawnThorn(centerPos, dir * i + Quaternion.Euler(0, 0, -90) * dir);
                        thornSoundMod.Play();
                        yield return new WaitForSeconds(0.08f * thronAttackIntervalRatio);
                    }
                }
                else
                {
                    // Axis direction: a = dir turned +45 and b = dir turned -45, so a*i + b*i lies
                    // on dir at sqrt(2) spacing. For dir = right and i = 0 the four offsets are
                    // (0,0), (0.71,0.71), (0.71,-0.71) and a plus dir turned 135, which is
                    // (0,1.41).
                    for (int i = -2; i < 4; i++)
                    {
                        SpawnThorn(centerPos, Quaternion.Euler(0, 0, 45) * dir * i +
                                              Quaternion.Euler(0, 0, -45) * dir * i);
                        SpawnThorn(centerPos, Quaternion.Euler(0, 0, 45) * dir * (i + 1) +
                                              Quaternion.Euler(0, 0, -45) * dir * i);
                        SpawnThorn(centerPos, Quaternion.Euler(0, 0, 45) * dir * i +
                                              Quaternion.Euler(0, 0, -45) * dir * (i + 1));
                        SpawnThorn(centerPos,
                            Quaternion.Euler(0, 0, 45) * dir * (i + 1) + Quaternion.Euler(0, 0, -45) * dir * i +
                            Quaternion.Euler(0, 0, 135) * dir);
                        thornSoundMod.Play();
                        yield return new WaitForSeconds(0.08f * thronAttackIntervalRatio);
                    }
                }
            }
            else
            {
                // Hard pattern: here dir holds the anchor point and centerPos holds the unit
                // direction, the reverse of the branch above.
                var creatureObject = target.GetComponentInParent<CreatureObject>();
                if (creatureObject != null)
                {
                    var vel = creatureObject.velocity;
                    // Leads the target by velocity times 0.5 to 0.83, plus the same 0 to 2 unit
                    // random jitter.
                    dir = target.position + vel / 6f * UnityEngine.Random.Range(3f, 5f) +
                          Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 360)) * Vector3.right * UnityEngine.Random
                              .Range(0, 3);
                    // Rows run along the opposite of the target's velocity.
                    int euler = (int) Quaternion.FromToRotation(Vector3.right, -vel).eulerAngles.z;
                    euler -= euler % 45;
                    centerPos = Quaternion.Euler(0, 0, euler) * Vector2.right;
                    if (euler % 90 != 0)
                    {
                        for (int i = -2; i < 5; i++)
                        {
                            SpawnThorn(dir, centerPos * i);
                            SpawnThorn(dir, centerPos * i + Quaternion.Euler(0, 0, 90) * centerPos);
                            SpawnThorn(dir, centerPos * i + Quaternion.Euler(0, 0, -90) * centerPos);
                            // Adds a fourth thorn two perpendicular steps out, making the band
                            // wider than the normal pattern's three.
                            SpawnThorn(dir, centerPos * i + Quaternion.Euler(0, 0, 90) * centerPos * 2);
                            thornSoundMod.Play();
                            // Hard rows use a 0.2 s base interval instead of 0.08 s, still scaled
                            // by thronAttackIntervalRatio.
                            yield return new WaitForSeconds(0.2f * thronAttackIntervalRatio);
                        }
                    }
                    else
                    {
                        for (int i = -2; i < 4; i++)
                        {
                            SpawnThorn(dir, Quaternion.Euler(0, 0, 45) * centerPos * i +
                                            Quaternion.Euler(0, 0, -45) * centerPos * i);
                            SpawnThorn(dir, Quaternion.Euler(0, 0, 45) * centerPos * (i + 1) +
                                            Quaternion.Euler(0, 0, -45) * centerPos * i);
                            SpawnThorn(dir, Quaternion.Euler(0, 0, 45) * centerPos * i +
                                            Quaternion.Euler(0, 0, -45) * centerPos * (i + 1));
                            SpawnThorn(dir,
                                Quaternion.Euler(0, 0, 45) * centerPos * (i + 1) +
                                Quaternion.Euler(0, 0, -45) * centerPos * i + Quaternion.Euler(0, 0, 135) * centerPos);
                            SpawnThorn(dir,
                                Quaternion.Euler(0, 0, 45) * centerPos * i +
                                Quaternion.Euler(0, 0, -45) * centerPos * (i + 1) +
                                Quaternion.Euler(0, 0, -135) * centerPos);
                            thornSoundMod.Play();
                            yield return new WaitForSeconds(0.2f * thronAttackIntervalRatio);
                        }
                    }
                }
            }
            
            // Reached whenever target was set, even if no CreatureObject was found and no thorns
            // spawned.
            Idle();
        }

        callback?.Invoke();
    }

    /// <summary>
    /// Spaces grid offsets 1.2 units apart and jitters each thorn 0.1 units in a random direction
    /// before spawning it on the network with the boss's ID and faction.
    /// </summary>
    private void SpawnThorn(Vector3 pos, Vector3 offset)
    {
        float r = 1.2f;
        var tempPos = pos + offset * r;
        var go = PoolManager.SharedInstance.GetTempEntity(thornPrefab);
        go.transform.position = tempPos + Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 360)) * Vector3.right * 0.1f;
        NetworkServer.Spawn(go);
        go.GetComponent<DamageObject>().Init(ID, Faction,damageCooldown:2f);
    }

    public void SpawnMinions(Action callback)
    {
        StartCoroutine(SpawnMinionsCoroutine(callback));
    }

    private IEnumerator SpawnMinionsCoroutine(Action callback)
    {
        PlayAnimation(0, "attackGrowPlants", true);
        yield return new WaitForSeconds(0.3f);
        // One enemy type is chosen for the whole wave.
        var enemyType = enemyTypes[UnityEngine.Random.Range(0, enemyTypes.Length)];
        // Count is 3 scaled by difficulty and truncated, e.g. 1.35 gives 4.
        for (int i = 0; i < (int)(3 * spawnNumRatio); i++)
        {
            var pos = transform.position + Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 360)) * Vector3.right *  UnityEngine.Random.Range(3,10);
            // Out-of-map spots are skipped, but the 0.2 s wait still runs, so the wave's duration
            // stays fixed.
            if (!EnemySpawn.IsOutMap(pos, 0.3f))
            {
                GameObject entity = PoolManager.SharedInstance.GetTempEntity(littleGrass);
                entity.transform.position = pos;
                RpcSpawnLittle(pos);
                // pos is declared inside the loop, so each handler captures its own spawn point;
                // the enemy is created only when that grass finishes growing.
                entity.GetComponent<TreeMomLittleGrass>().OnGrowEnd += () =>
                {
                    ClientManager.Instance.RpcSpawnWithTransform(GlobalConstant.KeyFXSmokeM, pos);
                    var go = EnemySpawn.CreateEnemy(enemyType, pos);
                    if (go != null)
                    {
                        go.AddComponent<SummonMinion>().SetMaster(this);
                        go.GetComponent<CreatureObject>().NetworkisMinoin = true;
                    }
                };
            }
            yield return new WaitForSeconds(0.2f);
        }
        Idle();
        // Fires after the loop, without waiting for any grass to finish growing.
        callback?.Invoke();
    }
    [ClientRpc]
    private void RpcSpawnLittle(Vector3 pos)
    {
        // On a host the server already took a grass from the pool for this spot, so returning here
        // avoids a second copy.
        if (NetworkServer.active)
        {
            return;
        }
        GameObject entity = PoolManager.SharedInstance.GetTempEntity(littleGrass);
        entity.transform.position = pos;
    }

    public void CreateTraps(Action callback)
    {
        if (target != null)
        {
            var creatureObject = target.GetComponentInParent<CreatureObject>();
            if (creatureObject != null)
            {
                var vel = creatureObject.velocity;
                // A standing target gets a random direction so normalized still yields a unit
                // vector.
                if (vel == Vector3.zero)
                {
                    vel = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 360)) * Vector3.right;
                }

                // The trap lands 4 units ahead of the target's motion and is dropped if within the
                // out-of-map margin of 2.
                var tempPos = target.position + vel.normalized * 4;
                if (!EnemySpawn.IsOutMap(tempPos, 2))
                {
                    var go = PoolManager.SharedInstance.GetTempEntity(trapPrefab);
                    go.transform.position = tempPos;
                    NetworkServer.Spawn(go);
                }
            }
        }

        callback?.Invoke();
    }

    public void SpawnSeedBoy(Action callback)
    {
        StartCoroutine(SpawnSeedBoyCoroutine(callback));
    }

    private IEnumerator SpawnSeedBoyCoroutine(Action callback)
    {
        var seedboys = new List<SeedboyObject>();
        PlayAnimation(0, "attackGrowPlants", true);
        yield return new WaitForSeconds(0.3f);
        // Base count is 10 scaled by difficulty, e.g. 1.35 gives 13.
        for (int i = 0; i < (int)(10 * spawnNumRatio); i++)
        {
            var pos = transform.position + Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 360)) * Vector3.right *  UnityEngine.Random.Range(3,10);
            var go = EnemySpawn.CreateEnemy(EnemyType.Seedboy, pos, false);
            if (go != null)
            {
                // Reuses an existing SummonMinion, since a pooled object may already carry one, so
                // no duplicate component is added.
                var summon = go.GetComponent<SummonMinion>();
                if (summon == null)
                {
                    summon = go.AddComponent<SummonMinion>();
                }

                summon.SetMaster(this);
                var seed = go.GetComponent<SeedboyObject>();
                seed.NetworkisMinoin = true;
                seed.FallSpawn();
                seedboys.Add(seed);
            }

            yield return new WaitForSeconds(0.2f);
        }
        float t = 0;
        // For about 6 seconds of frame time the boss keeps seeking the target's current position
        // each frame.
        while (t< 6)
        {
            t += Time.deltaTime;
            if (target != null)
            {
                SeekTo(target.position, () => { });
            }

            yield return null;
        }

        
        foreach (var seed in seedboys)
        {
            // The null check also catches destroyed objects, through Unity's overloaded equality.
            if (seed != null && seed.isAlive)
            {
                seed.RpcFastFlashing(Color.red);
            }
        }
        // Two seconds of red flashing warn players before the seedboys blow up one after another,
        // 0.1 s apart.
        yield return new WaitForSeconds(2f);
        foreach (var seed in seedboys)
        {
            if (seed != null && seed.isAlive)
            {
                seed.SelfBoom();
                yield return new WaitForSeconds(0.1f);
            }
        }
        
        callback?.Invoke();
    }

    public bool IsSummonMAX()
    {
        // Always reports not full, and the next two members are empty, so summon limits and minion
        // deaths are not tracked here.
        return false;
    }

    public void SummonMinion()
    {
        
    }

    public void OnMinionDead()
    {
       
    }
}
