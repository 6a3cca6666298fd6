/*
 * Keeps a hunter's hound pets in step with its talents. Init spawns them once and then re-runs the
 * spawn on every talent update. Each run removes all HoundPets and spawns spawnPetCount pooled
 * replacements at the last removed hound's position, or at the hunter's position if there was
 * none. Every added pet gets the extra damage multiplier.
 */
using UnityEngine;

using Mirror;

public class HunterPlayerObject : PlayerObject
{
    public GameObject spawnPetPrefab;
    public int spawnPetCount = 1;
    public float petAddDamageMultiple;

    public override void Init(int? id = null)
    {
        base.Init(id);

        UpdateSpawnPet();
        OnUpdateTalent += x => UpdateSpawnPet();
    }

    public void UpdateSpawnPet()
    {
        Vector3 startPosition = transform.position;
        // Loops over a copy, so removing pets inside the loop does not disturb enumeration of
        // petList.
        foreach (var item in petList.ToArray())
        {
            if (item is HoundPet)
            {
                startPosition = item.transform.position;
                RemovePet(item.gameObject);
            }
        }

        for (int i = 0; i < spawnPetCount; i++)
        {
            var petGO = PoolManager.SharedInstance.TakeOutEntity(spawnPetPrefab);
            petGO.transform.position = startPosition;
            NetworkServer.Spawn(petGO, null);
            AddPet(petGO);
        }
    }

    public override void AddPet(GameObject petGO)
    {
        base.AddPet(petGO);

        petGO.GetComponent<CreatureObject>().DamageMultiple += petAddDamageMultiple;
    }
}
