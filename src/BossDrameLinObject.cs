/*
 * A boss that switches between a hurtable main body and a shape made of pooled minion objects,
 * with attack counts and durations scaled by the hard-mode degree. Init writes the attack counts
 * into behavior variables and starts in the weak state. ExitWeakStatus spawns the next shape's
 * minions through TurnBody, hides the main body on clients and fills the shield. Damage to any
 * minion drains only that shield through OnChildHurt, and CanTurnBack turns true once it hits zero
 * outside the weak state. The attack methods step attackIndex through the minion array, and
 * ChildTurnBack moves the boss onto the first minion.
 */
using Mirror;
using Spine;
using System;
using UnityEngine;
using Event = Spine.Event;

/// <summary>
/// Per-shape setup: the shape value, how many minions to spawn, the pooled prefab and the offset
/// from the boss where they appear.
/// </summary>
[Serializable]
public class GrapesShapeInfo
{
    public GrapesShape shape;
    public int count;
    public GameObject prefab;
    public Vector3 spawnOffset;
}

public class BossDrameLinObject : BossObject
{
    public GrapesShapeInfo squareInfo;
    public GrapesShapeInfo snakeInfo;
    public GrapesShapeInfo ballInfo;

    public Transform aimPivot;

    /// <summary>
    /// The shield is one third of max HP, so HpMax 900 gives a shield of 300.
    /// </summary>
    public override float ShieldMax => HpMax / 3;
    public GrapesShape GrapesShape { get; protected set; }
    public bool CanTurnBack => !isWeak && CurrentShield <= 0;
    /// <summary>
    /// Minions of the current shape; TurnBody replaces the whole array on each exit from the weak
    /// state.
    /// </summary>
    private DrameLinMinonObject[] minoins;
    /// <summary>
    /// Incremented before use, so with three minions the first attack uses index 1, then 2, then 0.
    /// </summary>
    private int attackIndex = 0;
    private int stateIndex = 0;

    private float squareAttackDurationRatio;
    private float snakeAttackDurationRatio;
    private float ballAttackDurationRatio;

    public override void Init(int? id = null)
    {
        base.Init(id);

        var degree = NorbeVex.GameManager.GetManager<NorbeVex.LogicManager>().HardModeDegree;

        var squareAttackCount = 3 + degree / 3;
        behavior.SetVariableValue("SquareAttackCount", squareAttackCount);

        var ballAttackCount = 1 + degree / 5;
        behavior.SetVariableValue("BallAttackCount", ballAttackCount);

        // These ratios shrink the attack timings as degree grows; at degree 10 the square ratio is
        // 1 - 0.3 = 0.7.
        squareAttackDurationRatio = 1 - 0.03f * degree;
        snakeAttackDurationRatio = 1 - 0.02f * degree;
        ballAttackDurationRatio = 1 - 0.05f * degree;

        this.AddBuff(new BuffImmunePoison());
        // Starting weak keeps the main body visible and hurtable before the first shape change.
        this.EnterWeakStatus();
    }

    protected override void UpdateLogic()
    {
        base.UpdateLogic();

        // Each logic tick aims the boss and every live minion at the same target position; null
        // entries are skipped.
        if (target != null)
        {
            this.UpdateAimPivot(target.position);

            if (minoins != null)
            {
                foreach (var minion in minoins)
                {
                    if (minion != null)
                    {
                        minion.UpdateAimPivot(target.position);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Minion damage lowers only the shield, clamped at zero, and never the boss HP.
    /// </summary>
    protected void OnChildHurt(DamageInfo damageInfo)
    {
        if (this.CurrentShield > damageInfo.damage)
        {
            this.CurrentShield -= damageInfo.damage;
        }
        else
        {
            this.CurrentShield = 0;
        }
    }

    public override void EnterWeakStatus()
    {
        base.EnterWeakStatus();
        // Lifts the "NotWeak" hurt block; ExitWeakStatus adds it back under the same key.
        this.SetCanBeHurt("NotWeak");
        
        RpcEnableMainBody(true);
        this.CurrentShield = 0;
        // A zero shield while weak keeps CanTurnBack false until the weak state ends.
        this.GrapesShape = GrapesShape.Normal;
    }

    public override void ExitWeakStatus()
    {
        base.ExitWeakStatus();
        this.SetCanNotBeHurt("NotWeak");

        // stateIndex cycles the shapes: first exit square, second snake, third ball, fourth square
        // again.
        var index = stateIndex % 3;

        switch (index)
        {
            case 0:
                TurnBody(squareInfo);
                break;
            case 1:
                TurnBody(snakeInfo);
                break;
            case 2:
                TurnBody(ballInfo);
                break;
        }

        stateIndex++;

        RpcEnableMainBody(false);
        
        // Full shield that minion damage must drain before CanTurnBack allows a return.
        this.CurrentShield = ShieldMax;

        // Iterates a copy so RemoveBuff can change buffList; this also drops the poison immunity
        // added in Init.
        foreach (var buff in this.buffList.ToArray())
        {
            this.RemoveBuff(buff);
        }
    }

    [ClientRpc]
    public void RpcEnableMainBody(bool value)
    {
        // The sound handler is only added or removed on a real change, so repeated calls with the
        // same value never subscribe it twice.
        if (this.bodyRenderer.enabled != value)
        {
            var sound = this.GetComponent<CreatureSound>();
            if (value)
            {
                this.spine.state.Event += sound.HandleEventSound;
            }
            else
            {
                this.spine.state.Event -= sound.HandleEventSound;
            }
        }

        // Renderer, shadow, colliders and body damage are toggled together so a hidden body cannot
        // be hit or deal damage.
        this.bodyRenderer.enabled = value;
        shadow.gameObject.SetActive(value);

        foreach (var col in this.GetComponents<Collider2D>())
        {
            col.enabled = value;
        }

        bodyDamage.gameObject.SetActive(value);
    }

    private void TurnBody(GrapesShapeInfo info)
    {
        minoins = new DrameLinMinonObject[info.count];

        for (int i = 0; i < info.count; i++)
        {
            var go = PoolManager.SharedInstance.GetEntity(info.prefab, 1, false);
            minoins[i] = go.GetComponent<DrameLinMinonObject>();
            var pos = this.transform.position + info.spawnOffset;
            
            // If the offset lands outside the map with a 0.3 margin, the minion appears on the
            // boss position instead.
            if (EnemySpawn.IsOutMap(pos, 0.3f))
            {
                pos = this.transform.position;
            }
            
            minoins[i].transform.position = pos;

            // Spawned on the network before Init and before HP is set.
            NetworkServer.Spawn(go);

            minoins[i].Init(this.ID);
            // Each minion gets the boss's max HP as both current and max HP.
            minoins[i].CurrentHp = minoins[i].HpMax = this.HpMax;

            // Every minion's hurt event feeds the boss shield.
            minoins[i].OnHurt += (x) => { OnChildHurt(x); };
        }

        GrapesShape = info.shape;
    }

    public void ChildTurnBack(System.Action callback)
    {
        // Costs an eighth of max HP only if more than that remains; with HpMax 800, 150 HP drops
        // to 50 while 100 HP stays.
        if (CurrentHp > 0.125f * HpMax)
        {
            CurrentHp -= 0.125f * HpMax;
        }

        // With no minions the callback is never invoked.
        if (minoins == null || minoins.Length == 0)
        {
            return;
        }

        // Only the first minion's TurnEnd carries the callback; the boss moves to that minion's
        // position before calling it.
        minoins[0].TurnEnd(() =>
        {
            this.transform.position = minoins[0].transform.position;
            callback.Invoke();
        });

        for (int i = 1; i < minoins.Length; i++)
        {
            minoins[i].TurnEnd(null);
        }
    }

    private void UpdateAimPivot(Vector3 targetPos)
    {
        // The aim pivot sits 1.5 units from Center in the direction of the target.
        var dir = targetPos - Center.position;
        this.FlipX(dir);
        var localDir = Quaternion.FromToRotation(Vector3.right, dir);
        
        if (aimPivot != null)
            aimPivot.position = Center.position + localDir * Vector3.right * 1.5f;
    }

    public void SquareAttack()
    {
        if (target == null)
        {
            return;
        }

        // Square attacks need a target with a CreatureObject parent and aim at that root's
        // position.
        var targetRoot = target.GetComponentInParent<CreatureObject>();

        if (targetRoot == null)
        {
            return;
        }

        attackIndex = (attackIndex + 1) % minoins.Length;
        (minoins[attackIndex] as DrameLinSquareObject).SquareAttack(targetRoot.transform.position,
            0.5f * squareAttackDurationRatio, 0.8f * squareAttackDurationRatio);
    }

    public void SnakeAttack(System.Action callback)
    {
        // Without a target the callback runs at once so the caller does not wait.
        if (target == null)
        {
            callback();
            return;
        }

        attackIndex = (attackIndex + 1) % minoins.Length;
        (minoins[attackIndex] as DrameLinSnakeObject).SnakeAttack(target.position,
            0.25f * snakeAttackDurationRatio, callback);
    }

    public void BallAttack(System.Action callback)
    {
        // Unlike the other attacks, this one has no target check.
        attackIndex = (attackIndex + 1) % minoins.Length;

        (minoins[attackIndex] as DrameLinBallObject).BallAttack(0.8f * ballAttackDurationRatio, 10, 16,
            6 * ballAttackDurationRatio, 80, callback);
    }
}
