/*
 * Creates and tracks server-side loot: weapons, chests, pets, weapon-buff items, monument items,
 * coins and cores. Each spawned object is networked with NetworkServer.Spawn and parented under a
 * per-room holder in lootList, which is how rooms are shown, hidden, summarized and saved.
 * Weapons, pets and monument items are drawn from pools that shrink as items are handed out and
 * refill when a draw finds nothing. Init subscribes to the dispatcher events and must run before
 * Reset, because ClearLootObject needs lootParent to exist. Serialize and the static Deserialize,
 * followed by LoadData, save and restore the multipliers and every room's loot.
 */
using System.Collections.Generic;
using Mirror;
using SimpleJSON;
using UnityEngine;

namespace NorbeVex
{
	public class LootManager : IManager
	{
		/// <summary>
		/// The numeric values are written as "Type" in saved loot JSON by SerializeLoot and read
		/// back by DeserializeLoot, so reordering members changes how saves load.
		/// </summary>
		private enum LootType
		{
			Unknown,
			ID,
			Pet,
			Weapon,
			WeaponBuff,
			Chest,
			SCBoy
		}

		private int upgradeLoot = 1;

		/// <summary>
		/// Maps a room's grid position to an empty holder object under lootParent whose children
		/// are that room's loot.
		/// </summary>
		private Dictionary<Vector3Int, Transform> lootList = new Dictionary<Vector3Int, Transform>();

		/// <summary>
		/// Remaining level-weapon pool, mapping weapon ID to its Rare value. GenerateLevelWeapon
		/// removes each weapon it hands out, and GetWeapons rebuilds the pool when a filter matches
		/// nothing.
		/// </summary>
		private Dictionary<int, int> weaponList = new Dictionary<int, int>();

		/// <summary>
		/// Weight of the AddBuffCountItem branch in GenerateComposeLoot.
		/// </summary>
		private float addBuffCountRateAdd = 2f;

		/// <summary>
		/// Pets not yet handed out. Refilled with every lootable pet once it is empty.
		/// </summary>
		private List<PetDefine> pets = new List<PetDefine>();

		/// <summary>
		/// Monument items not yet handed out. ResetMonumentItem refills it from the
		/// MonumentItemData asset.
		/// </summary>
		private List<MonumentItem> monumentItemList = new List<MonumentItem>();

		/// <summary>
		/// Root for all room holders. It is kept across scene loads, and LoadData may replace it
		/// with a loaded one.
		/// </summary>
		private Transform lootParent;

		/// <summary>
		/// The setter clamps to 1..4. GenerateLevelWeapon uses the value to centre its Rare range.
		/// </summary>
		public int LootLevel
		{
			get
			{
				return upgradeLoot;
			}
			set
			{
				upgradeLoot = Mathf.Clamp(value, 1, 4);
			}
		}

		/// <summary>
		/// Index picked by the previous GenerateComposeLoot call. It starts at 0, so the first call
		/// never picks AddBuffCountItem.
		/// </summary>
		private int lastIndex { get; set; }

		public float UpgradeMoney { get; set; }

		public float UpgradeCore { get; set; }

		public bool IsMoneyFlashOut { get; set; }

		/// <summary>
		/// Runs the one-time setup. Handlers are registered here and removed again in Release.
		/// </summary>
		public void Init()
		{
			EventDispatcher.Instance.AddListener<CreatureDeadBeforeEvent>(OnMonsterDeadBefore);
			EventDispatcher.Instance.AddListener<CoinDropEvent>(OnCoinDrop);
			EventDispatcher.Instance.AddListener<CoreDropEvent>(OnCoreDrop);
			EventDispatcher.Instance.AddListener<GamePrepairEvent>(OnGamePrepair);
			EventDispatcher.Instance.AddListener<GameEndEvent>(OnGameEnd);
			// Must exist before Reset, because Reset calls ClearLootObject, and later loot is
			// parented under this object.
			lootParent = new GameObject("LootParent").transform;
			Object.DontDestroyOnLoad(lootParent.gameObject);
			// The weapon pool is built only here, so it is not refilled by Reset between games.
			ResetWeaponLoot();
			Reset();
		}

		/// <summary>
		/// Called on game prepare and game end. It restores the multipliers, refills the monument
		/// pool and destroys all room loot.
		/// </summary>
		public void Reset()
		{
			LootLevel = 1;
			UpgradeCore = 1f;
			// With two or more players, non-player coin drops are scaled by 1.2. With fewer, they
			// are scaled by 0.7.
			if (GameManager.GetManager<LogicManager>().GetPlayers().Count >= 2)
			{
				UpgradeMoney = 1.2f;
			}
			else
			{
				UpgradeMoney = 0.7f;
			}
			ResetMonumentItem();
			ClearLootObject();
		}

		public void Release()
		{
			EventDispatcher.Instance.RemoveListener<CreatureDeadBeforeEvent>(OnMonsterDeadBefore);
			EventDispatcher.Instance.RemoveListener<CoinDropEvent>(OnCoinDrop);
			EventDispatcher.Instance.RemoveListener<CoreDropEvent>(OnCoreDrop);
			EventDispatcher.Instance.RemoveListener<GamePrepairEvent>(OnGamePrepair);
			EventDispatcher.Instance.RemoveListener<GameEndEvent>(OnGameEnd);
		}

		public void Update()	
		{
		}

		/// <summary>
		/// Instantiates the prefab DataManager returns for the ID, spawns it on the network and
		/// files it under the current room.
		/// </summary>
		public GameObject GenerateItem(int lootId)
		{
			GameObject itemObject = Object.Instantiate(GameManager.GetManager<DataManager>().GetPrefabByID(lootId));
			NetworkServer.Spawn(itemObject);
			AddLootObject(itemObject);
			return itemObject;
		}

		/// <summary>
		/// Puts into weaponList only weapons with LockLevel of 0 or less. Of those, any that
		/// DataManager says must be unlocked by buying are added only when the item is available.
		/// </summary>
		private void ResetWeaponLoot()
		{
			weaponList.Clear();
			DataManager dataManager = GameManager.GetManager<DataManager>();
			for (int i = 0; i < dataManager.config.Weapon.Count; i++)
			{
				WeaponDefine weaponDefine = dataManager.config.Weapon[i];
				if (weaponDefine.LockLevel > 0)
				{
					continue;
				}
				if (dataManager.IsNeedUnlockByBuy(weaponDefine.LockLevel))
				{
					if (dataManager.IsItemAvailable(weaponDefine.Key))
					{
						weaponList.Add(weaponDefine.ID, weaponDefine.Rare);
					}
				}
				else
				{
					weaponList.Add(weaponDefine.ID, weaponDefine.Rare);
				}
			}
		}

		/// <summary>
		/// Returns the pool entries that pass the filter. If none pass, the pool is rebuilt and
		/// filtered once more, and the result can still be empty.
		/// </summary>
		private List<KeyValuePair<int, int>> GetWeapons(System.Func<KeyValuePair<int, int>, bool> filter)
		{
			List<KeyValuePair<int, int>> matches = new List<KeyValuePair<int, int>>();
			foreach (KeyValuePair<int, int> item in weaponList)
			{
				if (filter(item))
				{
					matches.Add(item);
				}
			}
			if (matches.Count == 0)
			{
				Debug.Log("武器库重洗牌");
				ResetWeaponLoot();
				foreach (KeyValuePair<int, int> item in weaponList)
				{
					if (filter(item))
					{
						matches.Add(item);
					}
				}
			}
			return matches;
		}

		/// <summary>
		/// Draws from weapons with LockLevel above 0, rather than from weaponList, and never
		/// removes anything from a pool. Each level category keeps only its own Rare band, for
		/// example Desert keeps Rare 6 to 7. Categories not listed in the switch keep every
		/// candidate. Returns null when no weapon matches.
		/// </summary>
		public GameObject GenerateBossWeapon(LevelCategory level)
		{
			DataManager dataManager = GameManager.GetManager<DataManager>();
			List<WeaponDefine> weapons = dataManager.config.Weapon.FindAll((WeaponDefine x) => x.LockLevel > 0 && (!dataManager.IsNeedUnlockByBossRush(x.LockLevel) || dataManager.IsItemAvailable(x.Key)));
			switch (level)
			{
				case LevelCategory.Forest:
					weapons = weapons.FindAll((WeaponDefine x) => x.Rare >= 0 && x.Rare <= 5);
					break;
				case LevelCategory.Desert:
					weapons = weapons.FindAll((WeaponDefine x) => x.Rare >= 6 && x.Rare <= 7);
					break;
				case LevelCategory.SnowWorld:
					weapons = weapons.FindAll((WeaponDefine x) => x.Rare >= 8 && x.Rare <= 9);
					break;
				case LevelCategory.Mushroom:
					weapons = weapons.FindAll((WeaponDefine x) => x.Rare >= 10 && x.Rare <= 11);
					break;
			}
			if (weapons.Count == 0)
			{
				return null;
			}
			GameObject weaponObject = Object.Instantiate(dataManager.GetPrefabByID(weapons[Random.Range(0, weapons.Count)].ID));
			NetworkServer.Spawn(weaponObject);
			AddLootObject(weaponObject);
			return weaponObject;
		}

		/// <summary>
		/// Picks extraId when it qualifies, and otherwise picks a random pooled weapon in a Rare
		/// range centred on LootLevel. The chosen weapon is removed from the pool, then spawned
		/// with a random initial star count.
		/// </summary>
		public GameObject GenerateLevelWeapon(int minOffsetLevel, int maxOffsetLevel, int extraId = 0)
		{
			DataManager dataManager = GameManager.GetManager<DataManager>();
			int weaponId = 0;
			int starCount = 0;
			bool useExtraWeapon = false;
			if (extraId != 0)
			{
				WeaponDefine weaponDefine = dataManager.config.Weapon.Find((WeaponDefine x) => x.ID == extraId);
				if (!dataManager.IsNeedUnlockByBossRush(weaponDefine.LockLevel) || dataManager.IsItemAvailable(weaponDefine.Key))
				{
					// The extra weapon is always used when IsManualItemUnlock is false for it.
					// Otherwise it is used only when the roll is below 0.1.
					if (!(Random.Range(0f, 1f) >= 0.1f) || !dataManager.IsManualItemUnlock(weaponDefine.Key))
					{
						useExtraWeapon = true;
					}
				}
			}
			if (useExtraWeapon)
			{
				weaponId = extraId;
			}
			else
			{
				// Example: LootLevel 2 with offsets 0 and 0 gives min 2*2+0-1 = 3 and max 2*2+0+1
				// = 5, so weapons of Rare 3 to 5. At LootLevel 1 the min is 1, which is clamped up
				// to 2.
				int realMinLevel = Mathf.Clamp(LootLevel * 2 + minOffsetLevel - 1, 2, 8);
				int realMaxLevel = Mathf.Clamp(LootLevel * 2 + maxOffsetLevel + 1, 2, 9);
				List<KeyValuePair<int, int>> weapons = GetWeapons((KeyValuePair<int, int> weapon) => weapon.Value >= realMinLevel && weapon.Value <= realMaxLevel);
				if (weapons.Count == 0)
				{
					Debug.LogError("没有这个范围内的武器:LV" + realMinLevel + "-" + realMaxLevel);
					return null;
				}
				weaponId = weapons[Random.Range(0, weapons.Count)].Key;
			}
			// Removing the chosen weapon keeps it from dropping again until GetWeapons rebuilds
			// the pool. The extra weapon is also removed if it is in the pool.
			if (weaponList.ContainsKey(weaponId))
			{
				weaponList.Remove(weaponId);
			}
			GameObject weaponObject = Object.Instantiate(dataManager.GetPrefabByID(weaponId));
			NetworkServer.Spawn(weaponObject);
			// Roll below 0.4 gives 0 stars, 0.4 to below 0.7 gives 1, 0.7 to below 0.9 gives 2,
			// and 0.9 or more gives 3.
			float starRoll = Random.Range(0f, 1f);
			if (starRoll >= 0.4f)
			{
				if (starRoll < 0.7f)
				{
					starCount++;
				}
				else if (starRoll < 0.9f)
				{
					starCount += 2;
				}
				else
				{
					starCount += 3;
				}
			}
			weaponObject.GetComponent<Weapon>().InitalStarRate = starCount;
			AddLootObject(weaponObject);
			return weaponObject;
		}

		/// <summary>
		/// Takes a pooled chest prefab chosen by type, spawns it, fills it with generated loot, and
		/// hides it on clients until ShowChest is called. Trap chests use the Nice prefab and
		/// contents.
		/// </summary>
		public GameObject GenerateChest(ChestType chestType = ChestType.Nice, int offsetLevelMin = 0, int offsetLevelMax = 0, int coreCount = 0, int addID = 0)
		{
			LogicManager manager = GameManager.GetManager<LogicManager>();
			string path = "Prefab/LootChest_Normal";
			switch (chestType)
			{
				case ChestType.Normal:
				case ChestType.Guide:
					path = "Prefab/LootChest_Normal";
					break;
				case ChestType.Nice:
					path = "Prefab/LootChest_Nice";
					break;
				case ChestType.Pro:
				case ChestType.EndPro:
					path = "Prefab/LootChest_Pro";
					break;
				case ChestType.Trap:
					path = "Prefab/LootChest_Nice";
					break;
				case ChestType.Hurt:
					path = "Prefab/LootChest_Hurt";
					break;
			}
			// The loot objects created below are also added to the current room through their own
			// generators. The chest only receives references to them through SetLoot.
			GameObject chestObject = PoolManager.SharedInstance.TakeOutEntity(Resources.Load<GameObject>(path), 1);
			NetworkServer.Spawn(chestObject);
			TreasureChest chest = chestObject.GetComponent<TreasureChest>();
			List<GameObject> loots = new List<GameObject>();
			int coinCount = 0;
			switch (chestType)
			{
				case ChestType.Normal:
				{
					// Index 0 is coins, 1 is a weapon, 2 is candy or a shield, and 3 is compose
					// loot, weighted 2:1:1:2 as passed to GlobalFunction.Choose.
					int choice = GlobalFunction.Choose(new float[] { 2f, 1f, 1f, 2f });
					switch (choice)
					{
						case 0:
							// The integer Random.Range excludes its upper bound, so this gives 17
							// to 39 coins.
							coinCount += Random.Range(17, 40);
							break;
						case 1:
							loots.Add(GenerateWeaponLoot(offsetLevelMin, offsetLevelMax, addID));
							break;
						case 2:
							loots.Add(GenerateCandyOrShield());
							break;
						case 3:
							loots.Add(GenerateComposeLoot());
							break;
					}
					break;
				}
				case ChestType.Nice:
				case ChestType.Trap:
				{
					// Nice and Trap chests get a weapon or candy/shield, plus one compose loot
					// item every time.
					int choice = GlobalFunction.Choose(new float[] { 1f, 1f });
					switch (choice)
					{
						case 0:
							loots.Add(GenerateWeaponLoot(offsetLevelMin, offsetLevelMax, addID));
							break;
						case 1:
							loots.Add(GenerateCandyOrShield());
							break;
					}
					loots.Add(GenerateComposeLoot());
					break;
				}
				case ChestType.Pro:
					// Pro and EndPro chests always get a weapon and one compose loot item, then
					// either a second compose loot item or candy/shield.
					loots.Add(GenerateWeaponLoot(offsetLevelMin, offsetLevelMax, addID));
					loots.Add(GenerateComposeLoot());
					switch (GlobalFunction.Choose(new float[] { 1f, 1f }))
					{
						case 0:
							loots.Add(GenerateComposeLoot());
							break;
						case 1:
							loots.Add(GenerateCandyOrShield());
							break;
					}
					break;
				case ChestType.Hurt:
					loots.Add(GenerateComposeLoot());
					break;
				case ChestType.Guide:
					loots.Add(GenerateChestWeaponBuffItem());
					break;
			}
			chest.SetLoot(loots, coinCount, coreCount);
			AddLootObject(chestObject);
			// The chest stays hidden on clients until ShowChest activates it.
			ClientManager.Instance.RpcSetActive(chestObject, false);
			return chestObject;
		}

		/// <summary>
		/// Shows a hidden chest and moves it to the given position. With no position, the chest
		/// goes near a randomly chosen player.
		/// </summary>
		public void ShowChest(GameObject chestObj, Vector3? pos = null)
		{
			if (!(chestObj == null))
			{
				ClientManager.Instance.RpcSetActive(chestObj, true);
				ClientManager.Instance.RpcPlaySoundMod(chestObj);
				LogicManager manager = GameManager.GetManager<LogicManager>();
				if (!pos.HasValue)
				{
					List<SCPlayer> players = manager.GetPlayers();
					int playerIndex = Random.Range(0, players.Count);
					// Rerolls up to 10 times looking for a living player. If every reroll lands on
					// a dead player, the last pick is used anyway.
					for (int i = 0;  i < 10 && !players[playerIndex].creature.isAlive; i++)
					{
						playerIndex = Random.Range(0, players.Count);
					}
					// Looks for a spot near the player's centre, passing 4, 2 and 10 to
					// FindSafePos. When none is found it falls back to the player's own centre.
					pos = GlobalFunction.FindSafePos(players[playerIndex].creature.Center.position, 4f, 2f, 10f) ?? players[playerIndex].creature.Center.position;
				}
				ClientManager.Instance.RpcSetPosition(chestObj, pos.Value);
			}
		}

		/// <summary>
		/// Wraps GenerateLevelWeapon and enables the LootObject component on the result. Passes
		/// null through when no weapon could be made.
		/// </summary>
		public GameObject GenerateWeaponLoot(int offsetLevelMin, int offsetLevelMax, int addID)
		{
			GameObject weaponObject = null;
			if (addID != 0)
			{
				weaponObject = GenerateLevelWeapon(offsetLevelMin, offsetLevelMax, addID);
			}
			else
			{
				weaponObject = GenerateLevelWeapon(offsetLevelMin, offsetLevelMax);
			}
			if (weaponObject != null)
			{
				weaponObject.GetComponent<LootObject>().enabled = true;
				return weaponObject;
			}
			return null;
		}

		/// <summary>
		/// Chooses between an AddBuffCountItem, a weapon-buff item and a pet, weighted
		/// addBuffCountRateAdd:18:2. The AddBuffCountItem weight drops to 0 when every player
		/// already has weaponBuffCountMax of 9 or more.
		/// </summary>
		public GameObject GenerateComposeLoot()
		{
			List<SCPlayer> players = GameManager.GetManager<LogicManager>().GetPlayers();
			float averageHpRatio = 0f;
			bool allSlotsFull = true;
			foreach (SCPlayer player in players)
			{
				averageHpRatio += player.creature.HpRatio;
				if (player.creature.weaponBuffCountMax < 9)
				{
					allSlotsFull = false;
				}
			}
			averageHpRatio /= players.Count;
			float[] weights = new float[3] { allSlotsFull ? 0f : addBuffCountRateAdd, 18f, 2f };
			// Zeroing the previous pick stops an AddBuffCountItem or a pet from coming twice in a
			// row. A weapon-buff item may repeat, and because its weight is never zeroed, the
			// weights can never all be 0.
			if (lastIndex != 1)
			{
				weights[lastIndex] = 0f;
			}
			int choice = GlobalFunction.Choose(weights);
			lastIndex = choice;
			switch (choice)
			{
				case 0:
					return GenerateItem("AddBuffCountItem");
				case 1:
					return GenerateChestWeaponBuffItem();
				case 2:
					return GenerateChestPet();
				default:
					addBuffCountRateAdd = ((choice == 0) ? 2f : (addBuffCountRateAdd += 2f));
					return null;
			}
		}

		public GameObject GenerateCandyOrShield()
		{
			if (Random.Range(0f, 1f) < 0.5f)
			{
				return GenerateItem("Candy");
			}
			return GenerateItem("HealShieldItem");
		}

		/// <summary>
		/// Loads the Item prefab "Item/&lt;name&gt;", spawns it by its id through
		/// GenerateItem(int), and enables LootObject when isLoot is set.
		/// </summary>
		public GameObject GenerateItem(string prefabName, bool isLoot = true)
		{
			Item itemPrefab = Resources.Load<GameObject>("Item/" + prefabName).GetComponent<Item>();
			GameObject itemObject = GenerateItem(itemPrefab.id);
			if (isLoot)
			{
				itemObject.GetComponent<LootObject>().enabled = true;
			}
			return itemObject;
		}

		private void ResetPets()
		{
			Config config = GameManager.GetManager<DataManager>().config;
			pets = config.Pet.FindAll((PetDefine x) => x.CanLoot);
		}

		/// <summary>
		/// Draws a pet without replacement from the lootable-pet pool, refilling the pool first
		/// when it is empty.
		/// </summary>
		public GameObject GenerateChestPet(bool isLoot = true)
		{
			if (pets.Count == 0)
			{
				ResetPets();
			}
			PetDefine petDefine = pets[Random.Range(0, pets.Count)];
			pets.Remove(petDefine);
			return GenerateChestPet(petDefine.Key, isLoot);
		}

		/// <summary>
		/// Looks up the pet definition by key, takes a pooled instance of its prefab and spawns it
		/// on the network.
		/// </summary>
		public GameObject GenerateChestPet(string key, bool isLoot = true)
		{
			Config config = GameManager.GetManager<DataManager>().config;
			PetDefine pet = config.Pet.Find((PetDefine x) => x.Key == key);
			GameObject original = Resources.Load<GameObject>("Pet/" + pet.Prefab);
			GameObject petObject = PoolManager.SharedInstance.TakeOutEntity(original);
			NetworkServer.Spawn(petObject);
			if (isLoot)
			{
				LootObject lootObject = petObject.GetComponent<LootObject>();
				lootObject.enabled = true;
				// While the pet lies as loot its DynamicY is switched off. The OnLoot handler
				// switches it back on once the pet is picked up.
				DynamicY dynamic = petObject.GetComponent<DynamicY>();
				if (dynamic != null)
				{
					dynamic.enabled = false;
					lootObject.OnLoot += delegate
					{
						dynamic.enabled = true;
					};
				}
			}
			return petObject;
		}

		/// <summary>
		/// Picks a random weapon buff, leaving out buffs whose held copies are all at level 3 or
		/// higher. Held copies include those on every player and those in the shared inventory.
		/// </summary>
		public GameObject GenerateChestWeaponBuffItem()
		{
			Config config = GameManager.GetManager<DataManager>().config;
			LogicManager manager = GameManager.GetManager<LogicManager>();
			List<WeaponBuffDefine> buffPool = new List<WeaponBuffDefine>();
			buffPool.AddRange(config.WeaponBuff);
			List<BuffAddWeaponBuff> heldBuffs = new List<BuffAddWeaponBuff>();
			foreach (SCPlayer player in manager.GetPlayers())
			{
				heldBuffs.AddRange(player.creature.GetBuffWeaponBuffs());
			}
			heldBuffs.AddRange(manager.GetInventory().buffs);
			// Iterates over a copy so that null entries can be removed from heldBuffs during the
			// loop.
			foreach (BuffAddWeaponBuff buffAddWeaponBuff in heldBuffs.ToArray())
			{
				if (buffAddWeaponBuff == null)
				{
					heldBuffs.Remove(buffAddWeaponBuff);
				}
			}
			foreach (WeaponBuffDefine weaponBuffDefine in buffPool.ToArray())
			{
				bool hasMaxedCopy = false;
				bool hasLowerCopy = false;
				foreach (BuffAddWeaponBuff heldBuff in heldBuffs)
				{
					if (heldBuff.BuffKey == weaponBuffDefine.Key)
					{
						if (heldBuff.Level >= 3)
						{
							hasMaxedCopy = true;
						}
						else
						{
							hasLowerCopy = true;
						}
					}
				}
				// Example: held copies at levels 3 and 1 keep the buff in the pool, while a single
				// held copy at level 3 removes it. A buff nobody holds stays in the pool.
				if (hasMaxedCopy && !hasLowerCopy)
				{
					buffPool.Remove(weaponBuffDefine);
				}
			}
			// If every buff was excluded, the full list is used so that a buff can still be
			// chosen.
			if (buffPool.Count == 0)
			{
				buffPool.AddRange(config.WeaponBuff);
			}
			WeaponBuffDefine chosenBuff = buffPool[Random.Range(0, buffPool.Count)];
			return GenerateChestWeaponBuffItem(chosenBuff.Key);
		}

		public GameObject GenerateChestWeaponBuffItem(string key)
		{
			Config config = GameManager.GetManager<DataManager>().config;
			Item itemPrefab = Resources.Load<GameObject>("Item/ItemWeaponBuff").GetComponent<Item>();
			GameObject itemObject = GenerateItem(itemPrefab.id);
			WeaponBuffDefine weaponBuffData = config.WeaponBuff.Find((WeaponBuffDefine x) => x.Key == key);
			itemObject.GetComponent<WeaponBuffItem>().Setup(weaponBuffData);
			itemObject.GetComponent<LootObject>().enabled = true;
			return itemObject;
		}

		/// <summary>
		/// Splits the scaled total into gold coins worth 10 and single silver coins. Each coin is
		/// taken from the pool, dropped, spawned, and given AutoFlashOut according to
		/// IsMoneyFlashOut.
		/// </summary>
		public void DropCoin(int value, Vector2 pos, Vector2? direction = null, bool isDropFromPlayer = false, bool isDropAlone = false, bool isDropFixed = false)
		{
			if (value <= 0)
			{
				return;
			}
			// Player and fixed drops ignore the money multiplier; e.g. 25 coins with UpgradeMoney
			// 1.2 give 30.000002 in single precision, so ceil gives 31: 3 gold and 1 silver.
			int total = Mathf.CeilToInt(value * ((isDropFromPlayer || isDropFixed) ? 1f : UpgradeMoney));
			int goldCount = total / 10;
			int silverCount = total % 10;
			// Alone drops are all silver. For example, a total of 25 gives 25 silver instead of 2
			// gold and 5 silver.
			if (isDropAlone)
			{
				goldCount = 0;
				silverCount = total;
			}
			for (int i = 0; i < goldCount; i++)
			{
				GameObject goldCoin = PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyCoinGold);
				if (isDropFromPlayer)
				{
					goldCoin.GetComponent<Coin>().DropByPlayer(pos);
				}
				else
				{
					goldCoin.GetComponent<Coin>().Drop(pos, direction);
				}
				NetworkServer.Spawn(goldCoin);
				goldCoin.GetComponent<AutoFlashOut>().enabled = IsMoneyFlashOut;
			}
			for (int j = 0; j < silverCount; j++)
			{
				GameObject silverCoin = PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyCoinSilver);
				if (isDropFromPlayer)
				{
					silverCoin.GetComponent<Coin>().DropByPlayer(pos);
				}
				else
				{
					silverCoin.GetComponent<Coin>().Drop(pos, direction);
				}
				NetworkServer.Spawn(silverCoin);
				silverCoin.GetComponent<AutoFlashOut>().enabled = IsMoneyFlashOut;
			}
			// Totals above 40 play the large-money sound instead of the normal drop sound.
			if (total > 40)
			{
				ClientManager.Instance.RpcPlay3DSound(GlobalConstant.KeySoundSoMuchMoney, pos);
			}
			else
			{
				ClientManager.Instance.RpcPlay3DSound(GlobalConstant.KeySoundDropMoney, pos);
			}
		}

		/// <summary>
		/// Scales the value by UpgradeCore and rounds up. Each resulting core is dropped and
		/// spawned with its own drop sound, and a result of 0 or less drops nothing.
		/// </summary>
		public void DropCore(int value, Vector2 pos, Vector2? direction = null)
		{
			int coreCount = Mathf.CeilToInt(value * UpgradeCore);
			if (coreCount <= 0)
			{
				return;
			}
			for (int i = 0; i < coreCount; i++)
			{
				GameObject entity = PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyCore);
				entity.GetComponent<BossCore>().Drop(pos, direction);
				NetworkServer.Spawn(entity);
				ClientManager.Instance.RpcPlay3DSound(GlobalConstant.KeySoundDropMoney, pos);
			}
		}

		private void ResetMonumentItem()
		{
			MonumentItem[] monumentItems = Resources.Load<MonumentItemData>("Item/MonumentItemData").monumentItems;
			monumentItemList.Clear();
			foreach (MonumentItem item in monumentItems)
			{
				monumentItemList.Add(item);
			}
		}

		/// <summary>
		/// Draws a monument item, optionally filtered, without replacement. When no candidate is
		/// left, the pool is refilled and the filter is applied again. The result can still be
		/// empty after the refill.
		/// </summary>
		public GameObject GenerateMonumentItem(System.Func<MonumentItem, bool> filter = null, bool canLoot = true)
		{
			// With no filter, candidates is the pool list itself rather than a copy.
			List<MonumentItem> candidates = ((filter != null) ? monumentItemList.FindAll((MonumentItem x) => filter(x)) : monumentItemList);
			if (candidates.Count == 0)
			{
				Debug.LogWarning("道具不足");
				ResetMonumentItem();
				candidates = ((filter != null) ? monumentItemList.FindAll((MonumentItem x) => filter(x)) : monumentItemList);
			}
			MonumentItem monumentItem = candidates[Random.Range(0, candidates.Count)];
			// Removing the item from the pool means it is not offered again until
			// ResetMonumentItem runs.
			monumentItemList.Remove(monumentItem);
			GameObject itemObject = GenerateItem(monumentItem.id);
			if (canLoot)
			{
				itemObject.GetComponent<LootObject>().enabled = true;
			}
			return itemObject;
		}

		/// <summary>
		/// Returns a fresh full copy of the asset's monument items. It does not touch the pool.
		/// </summary>
		public List<MonumentItem> GetNewMonumentItems()
		{
			List<MonumentItem> list = new List<MonumentItem>();
			MonumentItem[] monumentItems = Resources.Load<MonumentItemData>("Item/MonumentItemData").monumentItems;
			foreach (MonumentItem item in monumentItems)
			{
				list.Add(item);
			}
			return list;
		}

		/// <summary>
		/// Shows the loot of the room at pos, if that room has any.
		/// </summary>
		public void OpenLootObject(Vector3Int pos)
		{
			Transform roomHolder;
			if (lootList.TryGetValue(pos, out roomHolder))
			{
				roomHolder.gameObject.SetActive(true);
			}
		}

		[ClientRpc]
		public void CloseAllLootObject()
		{
			foreach (KeyValuePair<Vector3Int, Transform> loot in lootList)
			{
				loot.Value.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Files the object under the current room on the server and tells clients to do the same.
		/// Nothing happens when there is no current room or when the server is not active.
		/// </summary>
		public void AddLootObject(GameObject newLootObject)
		{
			RoomNode currentRoom = GameManager.GetManager<LevelManager>().CurrentRoom;
			if (currentRoom != null && NetworkServer.active)
			{
				AddLootObject(newLootObject, currentRoom.pos);
				ClientManager.Instance.RpcAddLootObject(newLootObject, currentRoom.pos);
			}
		}

		/// <summary>
		/// Creates the room holder the first time the room gets loot. The scale is reset to one
		/// after reparenting. Null objects are ignored.
		/// </summary>
		public void AddLootObject(GameObject newLootObject, Vector3Int pos)
		{
			if (!(newLootObject == null))
			{
				Transform roomHolder;
				if (!lootList.TryGetValue(pos, out roomHolder))
				{
					roomHolder = new GameObject(pos.ToString()).transform;
					roomHolder.parent = lootParent;
					lootList.Add(pos, roomHolder);
				}
				newLootObject.transform.parent = roomHolder;
				newLootObject.transform.localScale = Vector3.one;
			}
		}

		/// <summary>
		/// Reports which kinds of loot the room still offers, used for room tips. Only the first
		/// component of each kind found in the holder is checked. It counts only when that object
		/// is active and is a direct child of the holder, so loot nested inside a chest is not
		/// reported.
		/// </summary>
		public List<LootTipType> GetLootTipTypes(RoomNode node)
		{
			List<LootTipType> list = new List<LootTipType>();
			if (node == null)
			{
				return list;
			}
			Transform roomHolder;
			if (!lootList.TryGetValue(node.pos, out roomHolder))
			{
				return list;
			}
			MonoBehaviour monoBehaviour = roomHolder.GetComponentInChildren<TreasureChest>(true);
			if (monoBehaviour != null && monoBehaviour.gameObject.activeSelf && monoBehaviour.transform.parent == roomHolder)
			{
				list.Add(LootTipType.Chest);
			}
			// A heal tip comes from HealItem, or from HealShieldItem when no active HealItem is
			// found. The weapon-buff tip uses the same fallback to AddBuffCountItem.
			monoBehaviour = roomHolder.GetComponentInChildren<HealItem>(true);
			if (monoBehaviour == null || !monoBehaviour.gameObject.activeSelf)
			{
				monoBehaviour = roomHolder.GetComponentInChildren<HealShieldItem>(true);
			}
			if (monoBehaviour != null && monoBehaviour.gameObject.activeSelf && monoBehaviour.transform.parent == roomHolder)
			{
				list.Add(LootTipType.Heal);
			}
			monoBehaviour = roomHolder.GetComponentInChildren<Weapon>(true);
			if (monoBehaviour != null && monoBehaviour.gameObject.activeSelf && monoBehaviour.transform.parent == roomHolder)
			{
				list.Add(LootTipType.Weapon);
			}
			monoBehaviour = roomHolder.GetComponentInChildren<WeaponBuffItem>(true);
			if (monoBehaviour == null || !monoBehaviour.gameObject.activeSelf)
			{
				monoBehaviour = roomHolder.GetComponentInChildren<AddBuffCountItem>(true);
			}
			if (monoBehaviour != null && monoBehaviour.gameObject.activeSelf && monoBehaviour.transform.parent == roomHolder)
			{
				list.Add(LootTipType.WeaponBuff);
			}
			monoBehaviour = roomHolder.GetComponentInChildren<PetItem>(true);
			if (monoBehaviour != null && monoBehaviour.gameObject.activeSelf && monoBehaviour.transform.parent == roomHolder)
			{
				list.Add(LootTipType.Pet);
			}
			monoBehaviour = roomHolder.GetComponentInChildren<MonumentItem>(true);
			if (monoBehaviour != null && monoBehaviour.gameObject.activeSelf && monoBehaviour.transform.parent == roomHolder)
			{
				list.Add(LootTipType.Monument);
			}
			return list;
		}

		/// <summary>
		/// With isDontDestroy set, the object is only detached to the scene root. Otherwise it is
		/// passed to GlobalFunction.CanDestroyOnLoad.
		/// </summary>
		public void RemoveLootObject(GameObject lootObject, bool isDontDestroy = false)
		{
			if (isDontDestroy)
			{
				lootObject.transform.SetParent(null);
			}
			else
			{
				GlobalFunction.CanDestroyOnLoad(lootObject);
			}
		}

		/// <summary>
		/// When running as server, tells clients to clear too. Then destroys every room holder with
		/// its loot and empties the map.
		/// </summary>
		public void ClearLootObject()
		{
			if (NetworkServer.active)
			{
				ClientManager.Instance.RpcClearLootObject();
			}
			foreach (KeyValuePair<Vector3Int, Transform> loot in lootList)
			{
				Object.Destroy(loot.Value.gameObject);
			}
			lootList.Clear();
		}

		/// <summary>
		/// Writes one entry per room with its key, holder name and the serialized active children.
		/// Inactive children are skipped.
		/// </summary>
		public JSONNode SerializeLootList()
		{
			JSONArray rooms = new JSONArray();
			foreach (KeyValuePair<Vector3Int, Transform> loot in lootList)
			{
				JSONObject room = new JSONObject();
				room["Key"] = (Vector3)loot.Key;
				room["Name"] = loot.Value.gameObject.name;
				JSONArray lootArray = new JSONArray();
				// The holder is activated for the duration of the loop, and its previous active
				// state is restored afterwards.
				bool wasActive = loot.Value.gameObject.activeSelf;
				loot.Value.gameObject.SetActive(value: true);
				for (int i = 0; i < loot.Value.childCount; i++)
				{
					GameObject child = loot.Value.GetChild(i).gameObject;
					if (child.activeSelf)
					{
						lootArray.Add(SerializeLoot(child));
					}
				}
				loot.Value.gameObject.SetActive(wasActive);
				room["LootArray"] = lootArray;
				rooms.Add(room);
			}
			return rooms;
		}

		/// <summary>
		/// Rebuilds rooms under a new lootParent, recreating each loot object through
		/// DeserializeLoot. Entries that yield null are skipped.
		/// </summary>
		public Transform DeserializeLootList(JSONNode json)
		{
			// Replaces the current lootParent reference with a new root. Deserialize hides this
			// root, and LoadData later adopts it.
			lootParent = new GameObject("LootParent").transform;
			Object.DontDestroyOnLoad(lootParent.gameObject);
			foreach (JSONNode room in json.Values)
			{
				Transform roomHolder = new GameObject((string)room["Name"]).transform;
				roomHolder.SetParent(lootParent);
				lootList.Add(room["Key"].ReadVector3Int(), roomHolder);
				foreach (KeyValuePair<string, JSONNode> item in room["LootArray"])
				{
					GameObject lootObject = DeserializeLoot(item.Value);
					if (lootObject != null)
					{
						lootObject.transform.SetParent(roomHolder);
					}
				}
				// Loaded rooms start hidden, and OpenLootObject shows them.
				roomHolder.gameObject.SetActive(value: false);
			}
			return lootParent;
		}

		/// <summary>
		/// Records position plus a type code matching LootType, and type-specific data. Chests are
		/// checked first. Heal, shield, buff-count and monument items are checked before weapons
		/// and are stored by item id only.
		/// </summary>
		public JSONNode SerializeLoot(GameObject loot)
		{
			JSONObject entry = new JSONObject();
			entry["Position"] = loot.transform.position;
			MonoBehaviour monoBehaviour = loot.GetComponent<TreasureChest>();
			if (monoBehaviour != null)
			{
				entry["Type"] = 5;
				entry["Data"] = (monoBehaviour as TreasureChest).Serialize();
				return entry;
			}
			monoBehaviour = loot.GetComponent<HealItem>();
			if (monoBehaviour == null)
			{
				monoBehaviour = loot.GetComponent<HealShieldItem>();
			}
			if (monoBehaviour == null)
			{
				monoBehaviour = loot.GetComponent<AddBuffCountItem>();
			}
			if (monoBehaviour == null)
			{
				monoBehaviour = loot.GetComponent<MonumentItem>();
			}
			// The component found here is read as an Item to get its id, which DeserializeLoot
			// passes to GenerateItem.
			if (monoBehaviour != null)
			{
				entry["Type"] = 1;
				entry["Data"] = (monoBehaviour as Item).id;
				return entry;
			}
			monoBehaviour = loot.GetComponent<Weapon>();
			if (monoBehaviour != null)
			{
				entry["Type"] = 3;
				entry["Data"] = (monoBehaviour as Weapon).Serialize();
				return entry;
			}
			monoBehaviour = loot.GetComponent<PetItem>();
			if (monoBehaviour != null)
			{
				entry["Type"] = 2;
				entry["Data"] = monoBehaviour.GetComponent<CreatureObject>().key;
				return entry;
			}
			monoBehaviour = loot.GetComponent<WeaponBuffItem>();
			if (monoBehaviour != null)
			{
				entry["Type"] = 4;
				entry["Data"] = (monoBehaviour as WeaponBuffItem).weaponBuff.BuffKey;
				return entry;
			}
			monoBehaviour = loot.GetComponent<SCboyObjectBossAward>();
			if (monoBehaviour != null)
			{
				entry["Type"] = 6;
				return entry;
			}
			// The entry has no Type, so on load it reads as Unknown and produces no object.
			Debug.Log("UnknownThing:" + loot);
			return entry;
		}

		/// <summary>
		/// Recreates one saved loot object by type code and places it at the saved position.
		/// Returns null for Unknown or unlisted codes.
		/// </summary>
		public GameObject DeserializeLoot(JSONNode json)
		{
			GameObject loot = null;
			switch ((LootType)json["Type"].AsInt)
			{
				case LootType.ID:
					// GenerateItem also files the object under the current room.
					// DeserializeLootList then moves it to the saved room's holder.
					loot = GenerateItem((int)json["Data"]);
					loot.GetComponent<LootObject>().enabled = true;
					break;
				case LootType.Pet:
					loot = GenerateChestPet((string)json["Data"]);
					break;
				case LootType.Weapon:
					loot = Weapon.Deserialize(json["Data"]).gameObject;
					break;
				case LootType.WeaponBuff:
					loot = GenerateChestWeaponBuffItem((string)json["Data"]);
					break;
				case LootType.Chest:
					loot = TreasureChest.Deserialize(json["Data"]);
					break;
				case LootType.SCBoy:
					loot = PoolManager.SharedInstance.TakeOutEntity(GlobalConstant.KeySCboy);
					break;
			}
			if (loot != null)
			{
				loot.transform.position = json["Position"];
			}
			return loot;
		}

		/// <summary>
		/// Drops coins for a creature killed on the server outside boss rush. The event's dropCoin
		/// value takes priority. Without it, player-faction creatures and enemies with DropCoin
		/// below 1 drop nothing.
		/// </summary>
		private void OnMonsterDeadBefore(CreatureDeadBeforeEvent e)
		{
			if (NetworkServer.active)
			{
				LogicManager manager = GameManager.GetManager<LogicManager>();
				if (!manager.IsBossRush())
				{
					int coins = 0;
					if (e.dropCoin.HasValue)
					{
						coins = e.dropCoin.Value;
					}
					else
					{
						Config config = GameManager.GetManager<DataManager>().config;
						if (e.creature.Faction == Faction.Player)
						{
							return;
						}
						EnemyDefine enemyDefine = config.GetEnemyByKey(e.creature.key);
						if (enemyDefine == null || enemyDefine.DropCoin < 1)
						{
							return;
						}
						coins = enemyDefine.DropCoin;
					}
					// The upper bounds carry +1 because the integer Random.Range excludes them.
					// Example with 20: a boss gives 10 to 30, a leader gives 15 to 25, and others
					// give 0 to 20. A result of 0 or less is ignored by DropCoin.
					coins = ((e.creature is BossObject) ? Random.Range(coins - 10, coins + 10 + 1) : ((!e.creature.IsLeader) ? Random.Range(0, coins + 1) : Random.Range(coins - 5, coins + 5 + 1)));
					// The amount is rolled first, but coins drop only for actual kills of
					// creatures that are not minions.
					if (e.isKilled && !e.creature.isMinoin)
					{
						DropCoin(coins, e.creature.transform.position);
					}
				}
			}
		}

		private void OnCoinDrop(CoinDropEvent e)
		{
			DropCoin(e.amount, e.position, e.direction, e.isDropFromPlayer, e.isDropAlone, e.isDropFixed);
		}

		private void OnCoreDrop(CoreDropEvent e)
		{
			DropCore(e.amount, e.position, e.direction);
		}

		private void OnGamePrepair(GamePrepairEvent e)
		{
			Reset();
		}

		private void OnGameEnd(GameEndEvent e)
		{
			Reset();
		}

		/// <summary>
		/// Saves the raw loot level, both multipliers and all room loot.
		/// </summary>
		public JSONNode Serialize()
		{
			return new JSONObject
			{
				["UpgradeLoot"] = upgradeLoot,
				["UpgradeMoney"] = UpgradeMoney,
				["UpgradeCore"] = UpgradeCore,
				["LootList"] = SerializeLootList()
			};
		}

		/// <summary>
		/// Builds a detached LootManager without calling Init. It is meant to be handed to LoadData
		/// on the live manager.
		/// </summary>
		public static LootManager Deserialize(JSONNode json)
		{
			// upgradeLoot is assigned directly, so a saved value outside 1..4 is not clamped.
			LootManager lootManager = new LootManager
			{
				upgradeLoot = json["UpgradeLoot"],
				UpgradeMoney = json["UpgradeMoney"],
				UpgradeCore = json["UpgradeCore"]
			};
			lootManager.DeserializeLootList(json["LootList"]);
			// Hides the loaded loot until LoadData takes it over and reactivates it.
			lootManager.lootParent.gameObject.SetActive(value: false);
			return lootManager;
		}

		/// <summary>
		/// Adopts another manager's state, as produced by Deserialize. The current loot root is
		/// destroyed and the other manager's root and room map are used in its place.
		/// </summary>
		public void LoadData(LootManager manager)
		{
			upgradeLoot = manager.upgradeLoot;
			UpgradeMoney = manager.UpgradeMoney;
			UpgradeCore = manager.UpgradeCore;
			if (lootParent != null)
			{
				Object.Destroy(lootParent.gameObject);
			}
			lootParent = manager.lootParent;
			lootParent.gameObject.SetActive(value: true);
			lootList = manager.lootList;
		}
	}
}
