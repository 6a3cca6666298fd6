using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses entities made from the same prefab. An entity got from the pool goes back to it by
/// itself when it is deactivated; one taken out belongs to the caller until PutBackEntity.
/// Entities are kept across scene loads unless asked for as temporary (or with keep false), in
/// which case they go with the scene. String keys are Resources paths.
/// </summary>
public class PoolManager : MonoBehaviour
{
    public static PoolManager SharedInstance;

    private readonly Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();
    private readonly Dictionary<GameObject, GameObject> origins = new Dictionary<GameObject, GameObject>();
    private readonly Dictionary<string, GameObject> keyPrefabs = new Dictionary<string, GameObject>();

    private void Awake()
    {
        SharedInstance = this;
    }

    public GameObject GetEntity(string key)
    {
        return GetEntity(FindPrefab(key));
    }

    public GameObject GetEntity(GameObject prefab, int count = 1, bool keep = true)
    {
        List<GameObject> pool = GetPool(prefab);
        GameObject entity = pool.Find(x => !x.activeSelf);
        if (entity == null)
        {
            // The pool grows by count, and the first new entity is handed out.
            for (int i = 0; i < Mathf.Max(1, count); i++)
            {
                GameObject created = Create(prefab, keep);
                created.SetActive(false);
                pool.Add(created);
                if (entity == null)
                    entity = created;
            }
        }
        entity.SetActive(true);
        return entity;
    }

    public GameObject GetTempEntity(GameObject prefab, int count = 1)
    {
        return GetEntity(prefab, count, false);
    }

    public GameObject TakeOutEntity(string key)
    {
        return TakeOutEntity(FindPrefab(key));
    }

    public GameObject TakeOutEntity(GameObject prefab, int count = 1, bool keep = true)
    {
        GameObject entity = GetEntity(prefab, count, keep);
        GetPool(prefab).Remove(entity);
        return entity;
    }

    public void PutBackEntity(GameObject entity)
    {
        if (entity == null)
            return;
        entity.SetActive(false);
        if (origins.TryGetValue(entity, out GameObject prefab))
        {
            List<GameObject> pool = GetPool(prefab);
            if (!pool.Contains(entity))
                pool.Add(entity);
        }
    }

    /// <summary>
    /// Destroys every entity the pool made.
    /// </summary>
    public void Reset()
    {
        foreach (GameObject entity in origins.Keys)
        {
            if (entity != null)
                Destroy(entity);
        }
        pools.Clear();
        origins.Clear();
    }

    private List<GameObject> GetPool(GameObject prefab)
    {
        if (!pools.TryGetValue(prefab, out List<GameObject> pool))
        {
            pool = new List<GameObject>();
            pools.Add(prefab, pool);
        }
        // Entities that went with a scene are dropped.
        pool.RemoveAll(x => x == null);
        return pool;
    }

    private GameObject Create(GameObject prefab, bool keep)
    {
        GameObject entity = Instantiate(prefab);
        // Named as its prefab, so an effect taken by key is found again by that key
        // (CreatureObject.RemoveFX).
        entity.name = prefab.name;
        if (keep)
            DontDestroyOnLoad(entity);
        origins[entity] = prefab;
        return entity;
    }

    private GameObject FindPrefab(string key)
    {
        if (keyPrefabs.TryGetValue(key, out GameObject prefab) && prefab != null)
            return prefab;
        prefab = Resources.Load<GameObject>(key);
        if (prefab == null)
        {
            // An effect whose prefab is missing is an empty object, so callers can still place it.
            Debug.LogWarning("Pool prefab missing: " + key);
            prefab = new GameObject(key);
            prefab.SetActive(false);
            prefab.transform.SetParent(transform);
        }
        keyPrefabs[key] = prefab;
        return prefab;
    }
}
