/*
 * A cactus boss whose fists fire bullet lines that grow with the hard-mode degree. Spine animation
 * events break and regrow the fists and summon minions, and after each change RefreshThornSkin
 * picks the thorn skin on clients. Weak status swaps the body areas and fades the desert out.
 * Leaving it regrows the fists and fades the desert back in. A death coroutine plays a fixed
 * animation sequence before AfterDead. Summoned minions are counted against summonMaxCount, and
 * OnMinionDead lowers the count.
 */
using UnityEngine;
using System.Collections;
using Spine;
using Mirror;
using DG.Tweening;

public class BossCactusObject : BossObject, ISummonControl
{
    public CactusFist[] fists;
    public GameObject normalBodyArea;
    public GameObject weakBodyArea;
    public EnemyType[] spawnEnemys;
    public GameObject spawnSmoke;
    public int summonMaxCount;
    public SpriteRenderer desertSpriteRenderer;
    private int summonCount;
    private int[] baseBulletLineCounts;

    protected override void Awake()
    {
        base.Awake();
        foreach(var e in spawnEnemys)
        {
            EnemySpawn.PreloadEnemy(e);
        }
        // This snapshot is taken in Awake, before Init first overwrites bulletLineCount.
        baseBulletLineCounts = new int[fists.Length];
        for (int i = 0; i < fists.Length; i++)
            baseBulletLineCounts[i] = fists[i].bulletSet.bulletLineCount;
    }

    public override void Init(int? id = null)
    {
        base.Init(id);
        // Init starts from the non-weak state: normal body area on, fists regrown, desert shown.
        ExitWeakStatus();
        //读取难度degree
        int hardModeDegree = NorbeVex.GameManager.GetManager<NorbeVex.LogicManager>().HardModeDegree;
        //增加拳头发射弹道数值
        for (int i = 0; i < fists.Length; i++)
        {
            // Integer division: degree 4 adds no lines, 5 to 9 add one, and 12 adds two. Each Init
            // adds to the original count.
            fists[i].bulletSet.bulletLineCount = baseBulletLineCounts[i] + hardModeDegree / 5;
        }
        idleAnimation = "idle";
        moveAnimation = "dive_idle";
        // The parameterless GetComponentsInChildren skips inactive children, so only emitters
        // active after ExitWeakStatus has switched the areas are initialized.
        foreach (var de in GetComponentsInChildren<DamageEmitter>())
        {
            de.Init(ID, Faction);
        }
        shadow.gameObject.SetActive(true);
        // The shadow is shown on init and hidden when OnDead fires.
        OnDead += () => shadow.gameObject.SetActive(false);
    }

    protected override void OnSpineEvent(TrackEntry trackEntry, Spine.Event e)
    {
        base.OnSpineEvent(trackEntry, e);
        // Events are matched by name. Each handled branch returns, and drop_tings is checked last.
        if(e.Data.Name == "thorn_born")
        {
            //重生尖刺
            for (int i = 0; i < fists.Length; i++)
            {
                fists[i].FistReborn();
                RpcFistRebornParticle(i);
            }
            RefreshThornSkin();
            return;
        }
        if(e.Data.Name == "sound_hit_the_ground")
        {
            return;
        }
        if(e.Data.Name == "fist_L_break_enable")
        {
            // Index 0 is the left fist and index 1 the right one. The same indices drive the
            // particle RPC and the skin check.
            fists[0].Break(true);
            RpcFistBreakParticle(0, fists[0].bulletSet.transform.position);
            RefreshThornSkin();
            return;
        }
        if (e.Data.Name == "fist_R_break_enable")
        {
            fists[1].Break(true);
            RpcFistBreakParticle(1, fists[1].bulletSet.transform.position);
            RefreshThornSkin();
            return;
        }
        if(e.Data.Name == "drop_tings")
        {
            // SummonMinion checks the cap on each of the two calls. At a count of 4 with a max of
            // 5, only one minion appears.
            for(int i = 0, iMax = 2; i < iMax; ++i)
            {
                SummonMinion();
            }
        }
    }

    [ClientRpc]
    private void RpcFistRebornParticle(int index)
    {
        fists[index].FistRebornParticle();
    }

    [ClientRpc]
    private void RpcFistBreakParticle(int index, Vector3 pos)
    {
        // The position is read on the server and passed in, so every client plays the particle at
        // the same spot.
        fists[index].BreakParticle();
        fists[index].bulletSet.EmitParticle(pos);
    }

    public override void FlipX(Vector2 direction)
    {
        //对于涨落仙人掌，无论如何都是面向前方，除非死亡
        //相关逻辑放在编辑器中使用LookAt
        return;
    }

    public override void EnterWeakStatus()
    {
        base.EnterWeakStatus();
        // While weak, body damage and the normal area are off and the weak area is on. The desert
        // fades out and a different hurt animation plays.
        bodyDamage.SetActive(false);
        normalBodyArea.SetActive(false);
        weakBodyArea.SetActive(true);
        RpcDesertActive(false);
        hurtAnimation = "hited_topball_for_mix";
        idleAnimation = "dive_idle";
    }

    public override void ExitWeakStatus()
    {
        base.ExitWeakStatus();
        bodyDamage.SetActive(true);
        normalBodyArea.SetActive(true);
        weakBodyArea.SetActive(false);
        for (int i = 0; i < fists.Length; i++)
        {
            fists[i].FistReborn();
            RpcFistRebornParticle(i);
        }
        RefreshThornSkin();
        RpcDesertActive(true);
        hurtAnimation = "hited";
        idleAnimation = "idle";
    }

    [ClientRpc]
    private void RpcDesertActive(bool active)
    {
        // Alpha tweens to 0.82 or 0 over 0.5 seconds, and the effectors switch only when the tween
        // ends. Fading out keeps them on for that half second, and fading in keeps them off for
        // it.
        desertSpriteRenderer.DOColor(new Color(1, 1, 1, active ? 0.82f: 0), 0.5f).OnComplete(() =>
        {
            foreach (var pe in desertSpriteRenderer.GetComponentsInChildren<PointEffector2D>())
            {
                pe.enabled = active;
            }
        });
    }

    protected override IEnumerator ShowDeadFX(bool isKilled)
    {
        // Clearing tracks and resetting the pose stops earlier animations from bleeding into the
        // death sequence.
        ClientManager.Instance.ClearTracks(spine);
        spine.skeleton.SetToSetupPose();
        //击破状态，如果已经打坏了尖刺，则不执行打破
        if (isWeak)
        {
            // A weak boss first rises from the sand. Otherwise the fists are broken at once, so
            // both paths reach knock_down without thorns.
            var trackEntry = spine.state.SetAnimation(0, "float_from_sand", false);
            yield return new WaitForSeconds(trackEntry.Animation.Duration);
        }
        else
        {
            //先打破尖刺
            foreach(var f in fists)
            {
                f.Break(false);
            }
        }
        RefreshThornSkin();
        TrackEntry entry;
        entry = spine.state.SetAnimation(0, "knock_down", false);
        yield return new WaitForSeconds(entry.Animation.Duration);
        entry = spine.state.SetAnimation(0, "dead", false);
        yield return new WaitForSeconds(entry.Animation.Duration + 0.1f);
        // Only Monster-faction bosses shrink to 0.1 over 0.2 seconds and are then deactivated and
        // unspawned. AfterDead below runs as soon as the tween starts, not after it ends.
        if (Faction == Faction.Monster)
        {
            RpcDeadFX();
            this.transform.DOScale(0.1f, 0.2f).OnComplete(() => {
                gameObject.SetActive(false);
                NetworkServer.UnSpawn(gameObject);
            });
        }
        AfterDead(isKilled);
    }

    [ClientRpc]
    void RpcDeadFX()
    {
        //开始生成死亡粒子 
        var go = PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyGhostEnemy);
        // The ghost entity and the optional dead particle both appear at Center, not at the
        // transform position.
        var point = Center.position;
        go.transform.position = point;
        if(deadParticle != null)
            PoolManager.SharedInstance.GetEntity(deadParticle).transform.position = point;
    }

    public bool IsSummonMAX()
    {
        // Uses >= so the cap holds even if the count goes past the max.
        return summonCount >= summonMaxCount;
    }

    /// <summary>
    /// 每个分支生成1个小怪
    /// </summary>
    public void SummonMinion()
    {
        if (IsSummonMAX())
            return;
        // The angle is an integer from -150 to -31 degrees and the distance is 4 to 8, so minions
        // land below the boss. For example, -90 degrees at distance 6 puts one 6 units straight
        // down.
        Vector3 dir = transform.position + Quaternion.Euler(0, 0, Random.Range(-150, -30)) * Vector3.right * Random.Range(4f, 8f);
        var enemy = EnemySpawn.CreateEnemy(spawnEnemys[Random.Range(0, spawnEnemys.Length)], dir);
        // The count and the smoke apply only when CreateEnemy returns an enemy.
        if (enemy != null)
        {
            enemy.AddComponent<SummonMinion>().SetMaster(this);
            ++summonCount;
            PoolManager.SharedInstance.GetEntity(spawnSmoke).transform.position = dir;
        }
    }

    public void OnMinionDead()
    {
        --summonCount;
    }

    public void RefreshThornSkin()
    {
        // Only fists 0 and 1 are checked. The thornless skin needs both broken, so one broken fist
        // still shows "normal".
        if (fists[0].isBroken && fists[1].isBroken)
        {
            RpcSetSkin("without_thorn");
        }
        else
        {
            RpcSetSkin("normal");
        }
    }

    [ClientRpc]
    void RpcSetSkin(string skinName)
    {
        // Resetting to the setup pose after SetSkin makes the new skin's attachments appear.
        spine.skeleton.SetSkin(skinName);
        spine.skeleton.SetToSetupPose();
    }
}
