/*
 * Every interval seconds, checks whether the child creature stands on a terrain tile. Bosses and
 * leaders found off it are moved to a safe position and their behaviour tree is restarted. Other
 * creatures are passed to TryDead(false).
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using BehaviorDesigner.Runtime;

public class EnemyOutMapCheck : MonoBehaviour {
    public float interval = 0.1f;

    float timer;
    CreatureObject enemy;
    Tilemap tilemap;

    private void Start() {
        enemy = GetComponentInChildren<CreatureObject>();
    }

    private void Update() {
        timer += Time.deltaTime;
        if (timer > interval) {
            timer = 0;
            Check();
        }
    }

    void Check() {
        // The terrain is searched for on each check until it is found, so it may appear after this
        // starts; until then nothing is checked.
        if (tilemap == null) {
            var go = GameObject.FindGameObjectWithTag("Terrain");
            if (go != null) {
                tilemap = go.GetComponentInChildren<Tilemap>();
            }
        }
        if (tilemap != null && !tilemap.HasTile(tilemap.WorldToCell(enemy.transform.position))) {
            if (enemy.IsBoss || enemy.IsLeader) {
                transform.position = GlobalFunction.FindSafePos(transform.position) ?? transform.position;
                var tree = GetComponent<BehaviorTree>();
                if (tree != null) {
                    tree.enabled = false;
                    // Switching the tree off and on makes it start again from the new position.
                    tree.enabled = true;
                }
                if (enemy.IsBoss) {
                    PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyFXSmokeXL).transform.position = GetComponent<CreatureObject>().Center.position;
                }
            } else {
                enemy.TryDead(false);
            }
        }
    }
}
