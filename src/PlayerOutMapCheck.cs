/*
 * Every interval seconds, finds the terrain tilemap if it is not yet known, and when the child
 * creature stands on a cell with no tile, moves it to a safe position searched from this object's
 * position.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

public class PlayerOutMapCheck : MonoBehaviour {
    public float interval = 0.1f;

    float timer;
    CreatureObject player;
    Tilemap tilemap;

    private void Start() {
        player = GetComponentInChildren<CreatureObject>();
    }

    private void Update() {
        timer += Time.deltaTime;
        if (timer > interval) {
            timer = 0;
            Check();
        }
    }

    void Check() {
        if (tilemap == null) {
            var go = GameObject.FindGameObjectWithTag("Terrain");
            if (go != null) {
                tilemap = go.GetComponentInChildren<Tilemap>();
            }
        }
        // Nothing is checked until a Terrain-tagged object with a tilemap exists.
        if (tilemap == null) return;
        var pos = player.transform.position;
        if (!tilemap.HasTile(tilemap.WorldToCell(pos))) {
            player.transform.position = GlobalFunction.FindSafePos(transform.position, 1.1f) ?? transform.position;
        }
    }
}
