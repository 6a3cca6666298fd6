/*
 * Marks a point where enemies appear and creates them there. A layer starts Spawn on each marker.
 * Spawn picks a type and calls the instance CreateEnemy, which relies on the static CreateEnemy to
 * check the position, take a pooled instance, spawn it on the network and set its health, then
 * plays a grow-in tween. Waves after the first play an effect first and hold the behaviour tree
 * off before alerting it. EnemySpawnFinal swaps in fixed health and a boss-style bar.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Tilemaps;

[ExecuteInEditMode]
public class EnemySpawn : MonoBehaviour
{
    public bool enableWander = true;
    public EnemyType type;
    public EnemyType[] addedTypes;

    /// <summary>
    /// Picks uniformly among type and every entry of addedTypes. Random.Range with int bounds
    /// excludes the max, so index runs from 0 to Length, and Length stands for type. With two added
    /// types each of the three has a 1-in-3 chance; with none, index stays 0, equals Length, and
    /// type is returned.
    /// </summary>
    public EnemyType Type
    {
        get
        {
            int index = 0;
            if (addedTypes.Length != 0)
                index = Random.Range(0, addedTypes.Length + 1);
            if (index == addedTypes.Length)
                return type;
            return addedTypes[index];
        }
    }

    public void Preload()
    {
        PreloadEnemy(type);
        foreach (var addT in addedTypes)
        {
            PreloadEnemy(addT);
        }
    }

    /// <summary>
    /// Under ExecuteInEditMode, Start also runs in the editor, where the marker's sprite stays
    /// visible; only in play mode is the sprite cleared.
    /// </summary>
    void Start()
    {
        if (Application.isPlaying)
        {
            var sprd = GetComponent<SpriteRenderer>();
            if (sprd != null)
            {
                sprd.sprite = null;
            }
        }
    }

    /// <summary>
    /// Later waves show the spawn effect for 0.8 seconds before the enemy appears, while the first
    /// wave appears at once.
    /// </summary>
    public IEnumerator Spawn(bool isFirst, bool loadHpBar = true)
    {
        var position = transform.position;
        if (!isFirst)
        {
            ClientManager.Instance.RpcSpawnWithTransform(GlobalConstant.KeyFXEnemySpawn, position, Quaternion.identity);
            yield return new WaitForSeconds(0.8f);
        }

        var enemy = CreateEnemy(position, loadHpBar);
        if (enemy == null)
        {
            yield break;
        }

        if (!isFirst)
        {
            // The new enemy's tree stays off for one second. Only if the enemy is still alive is
            // it re-enabled, given a frame, sent Alert and allowed to wander, and CanWander is set
            // only when the tree defines it.
            var behavior = enemy.GetComponent<BehaviorDesigner.Runtime.BehaviorTree>();
            behavior.enabled = false;
            yield return new WaitForSeconds(1f);
            if (enemy.GetComponent<CreatureObject>().isAlive)
            {
                behavior.enabled = true;
                yield return 0;
                behavior.SendEvent("Alert");
                if (behavior.GetVariable("CanWander") != null)
                    behavior.SetVariableValue("CanWander", true);
            }
        }
        else
        {
            if (enableWander)
            {
                yield return 0;
                var behavior = enemy.GetComponent<BehaviorDesigner.Runtime.BehaviorTree>();
                if (behavior.GetVariable("CanWander") != null)
                    behavior.SetVariableValue("CanWander", true);
            }
        }
    }

    /// <summary>
    /// Creates the enemy with neither alert nor wander, since Spawn sets these on the behaviour
    /// tree later. It then grows from 0.1 of its scale back to the original over 0.2 seconds with
    /// an overshooting ease.
    /// </summary>
    protected virtual GameObject CreateEnemy(Vector3 position, bool loadHpBar, int? hp = null)
    {
        var enemy = CreateEnemy(Type, position, false, false, hp);
        if (enemy == null)
        {
            return null;
        }
        var origScale = enemy.transform.localScale;
        enemy.transform.localScale = Vector3.one * 0.1f;
        enemy.transform.DOScale(origScale, 0.2f).SetEase(Ease.OutBack);
        if (loadHpBar)
        {
            var loadBar = enemy.GetComponent<LeaderObjectAddon>();
            if (loadBar != null)
            {
                loadBar.Active();
            }
        }
        return enemy;
    }

    /// <summary>
    /// Counts as outside when any non-trigger collider on the Terrain, Obstacle or Default layers
    /// lies within radius, when no object is tagged Terrain, or when the terrain tilemap has no
    /// tile in the cell under the position. Only a clear spot over a painted tile returns false.
    /// </summary>
    public static bool IsOutMap(Vector3 position, float radius = 0.3f)
    {
        var layerMask = (1 << LayerMask.NameToLayer("Terrain")) | (1 << LayerMask.NameToLayer("Obstacle")) | (1 << LayerMask.NameToLayer("Default"));
        var colliders = Physics2D.OverlapCircleAll(position, radius, layerMask);
        foreach (var collider in colliders)
        {
            if (!collider.isTrigger)
            {
                return true;
            }
        }
        var mapTrans = GameObject.FindGameObjectWithTag("Terrain");
        if (mapTrans == null)
        {
            return true;
        }
        var tilemap = mapTrans.GetComponentInChildren<Tilemap>();
        if (mapTrans != null && tilemap.HasTile(tilemap.WorldToCell(position)))
            return false;
        return true;
    }

    public static void PreloadEnemy(EnemyType type)
    {
        // Takes five pooled instances of the prefab, all before any is switched off.
        var prefab = Resources.Load<GameObject>("Enemy/" + type.ToString());
        List<GameObject> objList = new List<GameObject>();
        for (int i = 0; i < 5; ++i)
        {
            objList.Add(PoolManager.SharedInstance.GetEntity(prefab, 1));
        }
        foreach (var obj in objList)
        {
            obj.SetActive(false);
        }
    }

    public static GameObject CreateEnemy(EnemyType enemyType, Vector2 position, bool isAlert = false, bool canWander = true, int? hp = null)
    {
        return CreateEnemy(enemyType.ToString(), position, isAlert, canWander, hp);
    }

    public static GameObject CreateEnemy(string prefabName, Vector2 position, bool isAlert = false, bool canWander = true, int? hp = null)
    {
        // The safe position, when one is found, is used for the map check and for placing the
        // enemy; otherwise the requested position is used.
        var realPos = GlobalFunction.FindSafePos(position);
        // Creates nothing and returns null with a warning when the spot fails IsOutMap or the
        // prefab cannot be loaded.
        if (IsOutMap(realPos ?? position))
        {
            Debug.LogWarning("所在位置无法生成：" + prefabName + " " + position);
            return null;
        }
        var prefab = Resources.Load<GameObject>("Enemy/" + prefabName);
        if (prefab == null)
        {
            Debug.LogWarning("未找到预制体：" + prefabName);
            return null;
        }
        var enemy = PoolManager.SharedInstance.GetEntity(prefab, 1);
        enemy.transform.position = realPos ?? position;
        enemy.transform.rotation = Quaternion.identity;
        Mirror.NetworkServer.Spawn(enemy);
        var creature = enemy.GetComponent<CreatureObject>();
        // Without an explicit hp, the maximum comes from the config entry whose Key equals the
        // creature's key; if none matches, HpMax keeps the instance's current value.
        if (hp == null)
        {
            var enemyDefine = NorbeVex.GameManager.GetManager<NorbeVex.DataManager>().config.Enemy.Find(x => x.Key == creature.key);
            if (enemyDefine != null)
                creature.HpMax = enemyDefine.HP;
        }
        else
        {
            creature.HpMax = hp.Value;
        }
        creature.Init();
        if (isAlert)
        {
            creature.SendAlert();
        }
        if (canWander)
        {
            creature.SetWander();
        }
        return enemy;
    }
}

public class EnemySpawnFinal : EnemySpawn
{
    public enum HpLevel
    {
        Normal,
        Leader,
    }

    public bool isLoadHpBar;
    public HpLevel hpLevel;

    /// <summary>
    /// Ignores the incoming hp and uses 120 for Normal or 400 for Leader. The base is told not to
    /// load its bar; the HpBarAddon is added only when isLoadHpBar is set, and the drop coin gets
    /// coinValue, which stays 0.
    /// </summary>
    protected override GameObject CreateEnemy(Vector3 position, bool loadHpBar, int? hp)
    {
        int hpValue = 0;
        int coinValue = 0;

        switch (hpLevel)
        {
            case HpLevel.Normal:
                hpValue = 120;
                break;
            case HpLevel.Leader:
                hpValue = 400;
                break;
        }
        var obj = base.CreateEnemy(position, false, hpValue);
        if (obj == null)
        {
            return null;
        }
        obj.GetComponent<CreatureObject>().DropCoin = coinValue;
        if (isLoadHpBar)
        {
            var hpBar = obj.GetComponent<HpBarAddon>();
            if (hpBar == null) hpBar = obj.AddComponent<HpBarAddon>();
            hpBar.Active();
        }
        return obj;
    }
}

public class HpBarAddon : MonoBehaviour
{
    public void Active()
    {
        // Each call instantiates a new mini-boss health window bound to this object's creature.
        var bar = Resources.Load<GameObject>("UI/UIMiniBossHp");
        Instantiate(bar).GetComponent<UIBossHp>().SetBoss(GetComponent<CreatureObject>());
    }
}
