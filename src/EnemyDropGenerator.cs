/*
 * Drop generator that holds a pre-made enemy hidden as its child and releases it in a short hop
 * when told to generate on the server.
 */
using BehaviorDesigner.Runtime;
using DG.Tweening;
using Mirror;
using UnityEngine;

/// <summary>
/// 敌人掉落生成器
/// </summary>
public class EnemyDropGenerator : DropGenerator
{
    public EnemyType type;
    GameObject enemy;

    private void Awake()
    {
        enemy = EnemySpawn.CreateEnemy(type, transform.position, false, true);
        if (enemy == null) return;

        enemy.transform.SetParent(transform);
        enemy.transform.localPosition = Vector3.zero;
        enemy.SetActive(false);
    }

    public override void Generate(Vector2 force)
    {
        if (!NetworkServer.active) return;
        if (enemy == null) return;
        enemy.transform.SetParent(null);
        enemy.SetActive(true);

        var tree = enemy.GetComponentInChildren<BehaviorTree>();
        // The behavior tree stays paused during the 0.5 second, two-bounce jump two units along
        // the force, and resumes on landing; a zero force lands the enemy in place.
        tree.DisableBehavior();

        var dir = force.normalized;
        var endPos = new Vector2(transform.position.x, transform.position.y) + dir * 2;
        enemy.GetComponent<Rigidbody2D>().DOJump(endPos, 0.2f, 2, 0.5f, false).OnComplete(() => { tree.EnableBehavior(); });
    }
}
