/*
 * Moves a snake minion one grid cell of size unit toward a target on each SnakeAttack call, while
 * its pooled body nodes follow and a new node grows at the tail until maxNodeCount is reached.
 * ChooseDir picks each step from the free neighbour cells, weighted toward the target, and never
 * reverses. nodeLocalPosList holds the cells the body blocks. When the snake is stuck, or at turn
 * end, Shrink pulls the head along the body and unspawns every node.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Mirror;
using NorbeVex;
using UnityEngine;

public class DrameLinSnakeObject : DrameLinMinonObject
{
    [System.Serializable]
    public class SnakeSound
    {
        public AudioClip audioClip;

        public Vector2 volumeRange;
        public float pitch;
        public float startPitch;
        /// <summary>
        /// Shrink adds one random value from this range for each node, so startPitch 1 with range
        /// (0.05, 0.1) gives the third node a pitch between 1.15 and 1.3.
        /// </summary>
        public Vector2 addPitchRange;
    }
    public static readonly float unit = 1.3f;   //蛇每次移動的距離
    public int maxNodeCount = 80;
    public GameObject nodePrefab;
    public SnakeSound snakeSound;
    private List<GameObject> nodes = new List<GameObject>();
    private List<Vector3> nodeLocalPosList = new List<Vector3>();
    /// <summary>
    /// Last step chosen; ChooseDir drops its opposite so the snake never turns straight back.
    /// </summary>
    private Vector3 lastDir;
    public static readonly List<Vector3> DIRS = new List<Vector3>() { 
        Vector3.up,
        Vector3.down,
        Vector3.left,
        Vector3.right
    };

    public Vector3 HeadPos
    {
        get
        {
            return transform.position + new Vector3(0, 0.5f, 0);
        }
    }

    public override void Init(int? id = null)
    {
        base.Init(id);

        PlayAnimation(0, idleAnimation, true);
        nodes.Clear();

        OnDead += () =>
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                nodes[i].SetActive(false);
            }
            nodes.Clear();
        };
    }

    private void TurnDown()
    {
        idleAnimation = "snakeStyleIdle";
        moveAnimation = "snakeStylerun";
    }

    private void TurnUp()
    {
        idleAnimation = "snakeStyleIdleBack";
        moveAnimation = "snakeStylerunBack";
    }

    public static Vector3 LocalToWorld(Vector2 localPos)
    {
        return localPos * unit;
    }

    /// <summary>
    /// Example: world (2.0, -1.9) divides to about (1.54, -1.46) and rounds to cell (2, -1), which
    /// LocalToWorld maps back to (2.6, -1.3); z is ignored.
    /// </summary>
    public static Vector3 WorldToLocal(Vector2 worldPos)
    {
        Vector2 p = worldPos / unit;
        return new Vector3(Mathf.RoundToInt(p.x), Mathf.RoundToInt(p.y), 0);
    }

    protected override IEnumerator TurnEndShow()
    {
        yield return StartCoroutine(Shrink());
    }

    public void SnakeAttack(Vector3 targetPos, float duration, System.Action callback)
    {
        StartCoroutine(SnakeAttackCoroutine(targetPos, duration, callback));
    }

    IEnumerator SnakeAttackCoroutine(Vector3 pos, float duration, System.Action callback)
    {
        Vector3 dir = ChooseDir(pos);

        // With no free direction the body retracts instead, and the callback still fires.
        if (dir == Vector3.zero)
        {
            yield return StartCoroutine(Shrink());
            callback();
            yield break;
        }

        if (dir.y > 0)
            TurnUp();
        else
            TurnDown();


        Vector3 newPos = LocalToWorld(WorldToLocal(HeadPos) + dir);
        PlayAnimation(0, moveAnimation, true);
        FlipX(newPos - HeadPos);
        Move((newPos - HeadPos) / duration, duration);
        // Records the head's current cell, which the body will fill, so ChooseDir treats it as
        // blocked.
        nodeLocalPosList.Add(WorldToLocal(HeadPos));

        // At full length no node is added, so the tail's cell is unblocked as the tail moves off
        // it.
        if (nodes.Count >= maxNodeCount)
        {
            Vector3 lastPos = WorldToLocal(nodes[nodes.Count - 1].transform.position);
            nodeLocalPosList.Remove(lastPos);
        }

        //移動node
        if (nodes.Count > 0)
        {
            nodes[0].transform.DOMove(HeadPos, duration).SetEase(Ease.Linear);
        }
        // Each node tweens to where the node ahead was when the tweens start, so the body trails
        // one cell behind the head.
        for (int i = 1; i < nodes.Count; i++)
        {
            nodes[i].transform.DOMove(nodes[i - 1].transform.position, duration).SetEase(Ease.Linear);
        }

        // The new node appears at the tail's current spot, or at the head when there is no body
        // yet.
        Vector3 nodePos = HeadPos;
        if (nodes.Count > 0)
            nodePos = nodes[nodes.Count - 1].transform.position;

        if (nodes.Count < maxNodeCount)
        {
            var go = PoolManager.SharedInstance.GetTempEntity(nodePrefab);
            go.transform.position = nodePos;
            go.GetComponent<DamageObject>().Init(ID, Faction, null, 0f, 0f, 2f);
            NetworkServer.Spawn(go);
            nodes.Add(go);

            RpcPlaySnakeSound(snakeSound.pitch);
        }

        yield return new WaitForSeconds(duration);

        callback();
    }

    IEnumerator Shrink()
    {
        var result = PlayAnimation(0, "snakeStyleBiteSelf", false);
        yield return new WaitForSeconds(result.Animation.Duration);

        float pitch = snakeSound.startPitch;

        // The head hops to each node from front to tail every 0.03 s, hiding and unspawning that
        // node on arrival.
        for(int i = 0; i < nodes.Count; i++)
        {
            float moveDuration = 0.03f;
            transform.DOMove(nodes[i].transform.position, moveDuration);
            pitch += UnityEngine.Random.Range(snakeSound.addPitchRange.x, snakeSound.addPitchRange.y);
            RpcPlaySnakeSound(pitch);
            yield return new WaitForSeconds(moveDuration);
            nodes[i].SetActive(false);
            NetworkServer.UnSpawn(nodes[i]);
        }
        nodes.Clear();
        nodeLocalPosList.Clear();
        PlayAnimation(0, idleAnimation, true);
    }

    [ClientRpc]
    private void RpcPlaySnakeSound(float pitch)
    {
        //攻擊音效
        float volume = UnityEngine.Random.Range(snakeSound.volumeRange.x, snakeSound.volumeRange.y);
        SFXManager.SharedInstance.PlaySound2D(snakeSound.audioClip, volume, pitch);
    }

    private Vector3 ChooseDir(Vector2 pos)
    {
        Dictionary<Vector3, float> weights = new Dictionary<Vector3, float>();        //choose weights
        Vector3 dir = WorldToLocal(pos) - WorldToLocal(HeadPos);

        // A neighbour qualifies only if it is inside the map with a 0.3 margin and not on the
        // body; each one starts at weight 1.
        foreach (Vector3 d in DIRS.ToArray())
        {
            Vector3 checkPos = WorldToLocal(HeadPos) + d;

            //判斷是否撞牆
            if (EnemySpawn.IsOutMap(LocalToWorld(checkPos), 0.3f))
            {
                continue;
            }

            //判斷是否撞自己
            if (nodeLocalPosList.Contains(checkPos))
            {
                continue;
            }

            weights.Add(d, 1);
        }

        //還有之前要跑的位置不回頭
        weights.Remove(-lastDir);

        if (weights.Count == 0)
            return Vector3.zero;

        // Each axis adds 1000 per cell toward the target, so a target 3 cells right and 2 down
        // gives right 3001, down 2001 and the others 1.
        if (dir.x > 0 && weights.ContainsKey(Vector3.right))
        {
            weights[Vector3.right] += dir.x * 1000;
        }
        else if (dir.x < 0 && weights.ContainsKey(Vector3.left))
        {
            weights[Vector3.left] -= dir.x * 1000;
        }

        if (dir.y > 0 && weights.ContainsKey(Vector3.up))
        {
            weights[Vector3.up] += dir.y * 1000;
        }
        else if (dir.y < 0 && weights.ContainsKey(Vector3.down))
        {
            weights[Vector3.down] -= dir.y * 1000;
        }

        List<Vector3> keyList = new List<Vector3>();
        List<float> valueList = new List<float>();
        foreach(KeyValuePair<Vector3,float> pair in weights)
        {
            keyList.Add(pair.Key);
            valueList.Add(pair.Value);
        }

        // Both lists were filled in one loop, so the index from GlobalFunction.Choose maps to its
        // direction, which is kept for the no-reverse rule.
        lastDir = keyList[GlobalFunction.Choose(valueList.ToArray())];
        return lastDir;
    }
}
