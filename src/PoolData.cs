/*
 * Serializable struct pairing a prefab name, a prefab GameObject and a SpawnType, so Unity can
 * store it in serialized fields.
 */
using UnityEngine;

[System.Serializable]
public struct PoolData
{
	public string prefabName;

	public GameObject prefab;

	public SpawnType spawnType;
}
