/*
 * Every interval seconds, checks whether the child creature stands on a terrain tile; if not, it
 * moves this object to a safe position, restarts its behaviour tree and spawns a large smoke
 * effect at the creature's centre.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using BehaviorDesigner.Runtime;

public class BossOutMapCheck : MonoBehaviour {
    public float interval = 0.1f;

    float timer;
    CreatureObject enemy;
    Tilemap tilemap;

    private void Start() {
        enemy = GetComponentInChildren<CreatureObject>();
        // The tilemap is looked up only once, so an object tagged Terrain must exist when this
        // starts.
        tilemap = GameObject.FindGameObjectWithTag("Terrain").GetComponentInChildren<Tilemap>();
    }

    private void Update() {
        timer += Time.deltaTime;
        if (timer > interval) {
            timer = 0;
            Check();
        }
    }

    void Check() {
        if (!tilemap.HasTile(tilemap.WorldToCell(enemy.transform.position))) {
            // If no safe position is returned, the current position is kept.
            transform.position = GlobalFunction.FindSafePos(transform.position) ?? transform.position;
            var tree = GetComponent<BehaviorTree>();
            tree.enabled = false;
            tree.enabled = true;
            PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyFXSmokeXL).transform.position = GetComponent<CreatureObject>().Center.position;
        }
    }
}
