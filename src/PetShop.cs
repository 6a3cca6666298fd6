/*
 * Runs a pet shop whose booths each offer a randomly chosen pet prefab; the choice and the booth's
 * sold flag persist through a StorageItem. On the server, once all clients are ready, it spawns a
 * pet for each unsold booth and ties its focus and sale events to the shopkeeper NPC. Prices rise
 * as pets sell. If every booth was already sold, it only marks the NPC sold out.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Mirror;

using DG.Tweening;

using NorbeVex;

public class PetShop : MonoBehaviour
{
	public GameObject[] petPrefabs;
	public NPCJim npcJim;

	public PetSoldBooth[] petSoldBooths;

	public int addPrice = 50;

	private void Awake()
	{
		StorageItem storageItem = GetComponent<StorageItem>();
		if (storageItem == null) storageItem = gameObject.AddComponent<StorageItem>();
		// Save writes per-booth keys such as Index0 and HadSold0; load casts them back in the same
		// order.
		storageItem.Setup(() =>
		{
			for (int i = 0; i < petSoldBooths.Length; i++)
			{
				storageItem.SetData("Index" + i, petSoldBooths[i].index);
				storageItem.SetData("HadSold" + i, petSoldBooths[i].hadSold);
			}
		},
		() =>
		{
			for (int i = 0; i < petSoldBooths.Length; i++)
			{
				petSoldBooths[i].index = (int)storageItem.GetData("Index" + i);
				petSoldBooths[i].hadSold = (bool)storageItem.GetData("HadSold" + i);
			}
		});

		// Generate pet index
		List<int> indexList = new List<int>();
		for (int i = 0; i < petSoldBooths.Length; i++)
		{
			// -1 means no index was set yet; redraws avoid repeats while unused prefabs remain,
			// and duplicates are allowed once each prefab has been picked.
			if (petSoldBooths[i].index == -1)
			{
				int petIndex = -1;
				do
				{
					petIndex = Random.Range(0, petPrefabs.Length);
				}
				while (indexList.Contains(petIndex) && petPrefabs.Length > indexList.Count);
				indexList.Add(petIndex);
				petSoldBooths[i].index = petIndex;
			}
		}
	}

	IEnumerator Start()
	{
		// Spawn pet
		if (!NetworkServer.active)
			yield break;
		yield return new WaitUntil(() => JRNetworkManager.Instance.IsClientsReady);

		// All booth sold reward.
		bool allBoothSold = true;
		foreach (PetSoldBooth booth in petSoldBooths)
		{
			if (!booth.hadSold)
			{
				allBoothSold = false;
				break;
			}
		}
		if (allBoothSold)
        {
            npcJim.IsSoldOut = allBoothSold;
            yield break;
        } 

		for (int i = 0; i < petSoldBooths.Length; i++)
		{
			PetSoldBooth booth = petSoldBooths[i];
			if (!booth.hadSold)
			{

				GameObject petPrefab = petPrefabs[booth.index];
				GameObject pet = PoolManager.SharedInstance.TakeOutEntity(petPrefab);
				NetworkServer.Spawn(pet);

				petSoldBooths[i].item = pet.GetComponent<PetItem>();

				SaleItem saleItem = booth.petPosition.SetupSale(pet, false);
				saleItem.OnFocus += () =>
				{
					string keyFeature = petPrefab.GetComponent<CreatureObject>().key + "_feature";
					npcJim.ShowBubble(keyFeature);
				};
				saleItem.OnCancelFocus += () =>
				{
					npcJim.TryHideBubble();
				};
				saleItem.OnSale += () =>
				{
					// booth is declared inside the loop, so each handler marks its own booth.
					booth.hadSold = true;
					npcJim.SoldSay();
					UpdatePrice();
				};
			}
		}

		UpdatePrice();
	}

	void UpdatePrice()
	{
		int remainCount = 0;
		for (int i = 0; i < petSoldBooths.Length; i++)
		{
			if (!petSoldBooths[i].hadSold)
			{
				remainCount++;
			}
		}

		for (int i = 0; i < petSoldBooths.Length; i++)
		{
			if (petSoldBooths[i].item != null)
				petSoldBooths[i].item.price = 50 + addPrice * (petSoldBooths.Length - remainCount + 1);
		}
	}
}

[System.Serializable]
public class PetSoldBooth
{
	public CenterShow petPosition;
	internal PetItem item;
	internal bool hadSold;
	internal int index = -1;
}
