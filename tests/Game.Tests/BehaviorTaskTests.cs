/*
 * Tests two behaviour tree condition tasks on creatures built as the game holds them. IsHpRatio
 * succeeds once per further quarter of maximum HP lost. IsTargetNear sees a Player-layer target
 * ahead or close by, but not behind beyond that or past a Terrain-layer wall. Each test gives the
 * task the tree as Owner and calls OnStart before any OnUpdate.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime.Tasks.NorbeVex;
using Spine.Unity;
using UnityEngine;
using Xunit;

public class BehaviorTaskTests
{
    /// <summary>
    /// A creature as the game holds one: its skeleton, its behaviour tree and the CreatureObject,
    /// with the tree as the owner of the tasks.
    /// </summary>
    static BehaviorTree CreateCreature(string name, float hpMax)
    {
        var go = new GameObject(name);
        go.AddComponent<SkeletonAnimation>();
        var tree = go.AddComponent<BehaviorTree>();
        var creature = go.AddComponent<CreatureObject>();
        // Starts at full health, so with HpMax 1000 the quarters below are measured from 1000.
        creature.HpMax = hpMax;
        creature.CurrentHp = hpMax;
        return tree;
    }

    [Fact]
    public void IsHpRatioSucceedsOncePerFurtherQuarterOfMaxHpLost()
    {
        TestGame.Reset();
        var tree = CreateCreature("boss", 1000);
        var creature = tree.GetComponent<CreatureObject>();
        var task = new IsHpRatio { Owner = tree, ratio = 0.25f };
        task.OnStart();

        // HpMax 1000, ratio 0.25: first success after more than 250 damage, next after more than 500.
        creature.CurrentHp = 750;
        // Exactly 250 lost is not more than 250, so there is no success yet.
        Assert.Equal(TaskStatus.Failure, task.OnUpdate());
        creature.CurrentHp = 749;
        Assert.Equal(TaskStatus.Success, task.OnUpdate());
        // The same HP again fails: each quarter passed succeeds only once.
        Assert.Equal(TaskStatus.Failure, task.OnUpdate());
        creature.CurrentHp = 500;
        Assert.Equal(TaskStatus.Failure, task.OnUpdate());
        creature.CurrentHp = 499;
        Assert.Equal(TaskStatus.Success, task.OnUpdate());
    }

    [Fact]
    public void IsTargetNearSeesAheadOrCloseByButNotBehindOrThroughWalls()
    {
        TestGame.Reset();
        var tree = CreateCreature("hunter", 10);
        var prey = CreateCreature("prey", 10).gameObject;
        prey.layer = LayerMask.NameToLayer("Player");
        prey.AddComponent<CircleCollider2D>().radius = 0.5f;
        // The target starts empty; the task fills it on success and clears it on failure.
        var task = new IsTargetNear { Owner = tree, target = new SharedTransform() };
        task.OnStart();

        // viewDistance 10 inside the 150 degree cone ahead (facing +x); alertDistance 5 all round.
        prey.transform.position = new Vector3(8, 1, 0);
        Assert.Equal(TaskStatus.Success, task.OnUpdate());
        Assert.Same(prey.transform, task.target.Value);
        // Behind and beyond the alert distance of 5, so out of sight.
        prey.transform.position = new Vector3(-8, 0, 0);
        Assert.Equal(TaskStatus.Failure, task.OnUpdate());
        Assert.Null(task.target.Value);
        prey.transform.position = new Vector3(-4, 0, 0);
        Assert.Equal(TaskStatus.Success, task.OnUpdate());

        var wall = new GameObject("wall");
        wall.layer = LayerMask.NameToLayer("Terrain");
        wall.transform.position = new Vector3(-2, 0, 0);
        // A 0.5 by 4 box at x -2 stands between the hunter at the origin and the prey at x -4.
        wall.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 4);
        Assert.Equal(TaskStatus.Failure, task.OnUpdate());
    }
}
