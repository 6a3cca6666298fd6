/*
 * On the server only, counts time after Start and, once it passes delay, creates count enemies of
 * type at this object's position. It then shows a smoke effect both through a client RPC and from
 * the local pool, and unspawns and destroys itself so the spawn fires once.
 */
using Mirror;
using UnityEngine;

public class DelaySpawn : NetworkBehaviour {
    public float delay = 2;
    public int count = 1;
    public EnemyType type;

    private float timer;

    void Start() {
        timer = 0;
    }

    void Update() {
        if (!NetworkServer.active) {
            return;
        }
        timer += Time.deltaTime;
        // The comparison is strict: with delay 2, spawning happens on the first frame where the
        // summed frame times exceed 2 seconds.
        if (timer > delay) {
            for (int i = 0; i < count; i ++) {
                var enemy = EnemySpawn.CreateEnemy(type, transform.position);
                if (enemy != null) {
                    enemy.transform.position = transform.position;
                }
            }
            ClientManager.Instance.RpcSpawnWithTransform(GlobalConstant.KeyFXSmokeS, transform.position, Quaternion.identity);
            PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyFXSmokeS).transform.position = transform.position;
            NetworkServer.UnSpawn(gameObject);
            Destroy(gameObject);
        }
    }
}
