/*
 * A ScriptableObject asset holding a list of monument item prefabs, created from the asset menu.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "NorbeVex/Create MonumentItemData ")]
public class MonumentItemData : ScriptableObject {
    public MonumentItem[] monumentItems;
}
