using System.Collections.Generic;
using Mirror;
using SimpleJSON;
using UnityEngine;

namespace NorbeVex
{
	public class LootManager : IManager
	{
		/// <summary>
		/// Values are persisted as integers in saved runs, so the member order must stay fixed.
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

		private Dictionary<Vector3Int, Transform> lootList = new Dictionary<Vector3Int, Transform>();

		private Dictionary<int, int> weaponList = new Dictionary<int, int>();

		private float addBuffCountRateAdd = 2f;

		private List<PetDefine> pets = new List<PetDefine>();

		private List<MonumentItem> monumentItemList = new List<MonumentItem>();

		private Transform lootParent;

		public int LootLevel
		{
			get
			{
				return upgradeLoot;
			}
			set
			{
				// Loot level is kept between 1 and 4, which bounds the weapon rarity window.
				upgradeLoot = Mathf.Clamp(value, 1, 4);
			}
		}

		private int lastIndex { get; set; }

		public float UpgradeMoney { get; set; }

		public float UpgradeCore { get; set; }

		public bool IsMoneyFlashOut { get; set; }

		public void Init()
		{
			EventDispatcher.Instance.AddListener<CreatureDeadBeforeEvent>(OnMonsterDeadBefore);
			EventDispatcher.Instance.AddListener<CoinDropEvent>(OnCoinDrop);
			EventDispatcher.Instance.AddListener<CoreDropEvent>(OnCoreDrop);
			EventDispatcher.Instance.AddListener<GamePrepairEvent>(OnGamePrepair);
			EventDispatcher.Instance.AddListener<GameEndEvent>(OnGameEnd);
			lootParent = new GameObject("LootParent").transform;
			Object.DontDestroyOnLoad(lootParent.gameObject);
			ResetWeaponLoot();
			Reset();
		}

		public void Reset()
		{
			LootLevel = 1;
			UpgradeCore = 1f;
			// Co-op runs with two or more players earn more money per drop than solo runs.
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

		public GameObject GenerateItem(int lootId)
		{
			GameObject gameObject = Object.Instantiate(GameManager.GetManager<DataManager>().GetPrefabByID(lootId));
			NetworkServer.Spawn(gameObject);
			AddLootObject(gameObject);
			return gameObject;
		}

		private void ResetWeaponLoot()
		{
			weaponList.Clear();
			DataManager dataManager = GameManager.GetManager<DataManager>();
			for (int i = 0; i < dataManager.config.Weapon.Count; i++)
			{
				WeaponDefine weaponDefine = dataManager.config.Weapon[i];
				// Weapons with a lock level belong to the boss pool in GenerateBossWeapon, not to
				// this level pool.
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

		private List<KeyValuePair<int, int>> GetWeapons(System.Func<KeyValuePair<int, int>, bool> filter)
		{
			List<KeyValuePair<int, int>> list = new List<KeyValuePair<int, int>>();
			foreach (KeyValuePair<int, int> item in weaponList)
			{
				if (filter(item))
				{
					list.Add(item);
				}
			}
			// When nothing in the remaining pool matches, the pool is rebuilt once and filtered
			// again; the result can still be empty.
			if (list.Count == 0)
			{
				Debug.Log("武器库重洗牌");
				ResetWeaponLoot();
				foreach (KeyValuePair<int, int> item2 in weaponList)
				{
					if (filter(item2))
					{
						list.Add(item2);
					}
				}
			}
			return list;
		}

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
			GameObject gameObject = Object.Instantiate(dataManager.GetPrefabByID(weapons[Random.Range(0, weapons.Count)].ID));
			NetworkServer.Spawn(gameObject);
			AddLootObject(gameObject);
			return gameObject;
		}

		public GameObject GenerateLevelWeapon(int minOffsetLevel, int maxOffsetLevel, int extraId = 0)
		{
			DataManager dataManager = GameManager.GetManager<DataManager>();
			int num = 0;
			int num2 = 0;
			bool flag = false;
			if (extraId != 0)
			{
				WeaponDefine weaponDefine = dataManager.config.Weapon.Find((WeaponDefine x) => x.ID == extraId);
				if (!dataManager.IsNeedUnlockByBossRush(weaponDefine.LockLevel) || dataManager.IsItemAvailable(weaponDefine.Key))
				{
					// A forced extra weapon is used when the roll is under 10%, or always if it is
					// not manually unlocked yet.
					if (!(Random.Range(0f, 1f) >= 0.1f) || !dataManager.IsManualItemUnlock(weaponDefine.Key))
					{
						flag = true;
					}
				}
			}
			if (flag)
			{
				num = extraId;
			}
			else
			{
				// Level window around LootLevel: e.g. LootLevel 2 with offsets 0 and 0 gives
				// rarities 3 to 5; min is clamped to 2..8 and max to 2..9.
				int realMinLevel = Mathf.Clamp(LootLevel * 2 + minOffsetLevel - 1, 2, 8);
				int realMaxLevel = Mathf.Clamp(LootLevel * 2 + maxOffsetLevel + 1, 2, 9);
				List<KeyValuePair<int, int>> weapons = GetWeapons((KeyValuePair<int, int> weapon) => weapon.Value >= realMinLevel && weapon.Value <= realMaxLevel);
				if (weapons.Count == 0)
				{
					Debug.LogError("没有这个范围内的武器:LV" + realMinLevel + "-" + realMaxLevel);
					return null;
				}
				num = weapons[Random.Range(0, weapons.Count)].Key;
			}
			// Chosen weapons leave the pool so they do not repeat until GetWeapons reshuffles on
			// an empty match.
			if (weaponList.ContainsKey(num))
			{
				weaponList.Remove(num);
			}
			GameObject gameObject = Object.Instantiate(dataManager.GetPrefabByID(num));
			NetworkServer.Spawn(gameObject);
			// Star roll: under 0.4 gives 0 stars, 0.4 to 0.7 gives 1, 0.7 to 0.9 gives 2, 0.9 and
			// above gives 3.
			float num3 = Random.Range(0f, 1f);
			if (num3 >= 0.4f)
			{
				if (num3 < 0.7f)
				{
					num2++;
				}
				else if (num3 < 0.9f)
				{
					num2 += 2;
				}
				else
				{
					num2 += 3;
				}
			}
			gameObject.GetComponent<Weapon>().InitalStarRate = num2;
			AddLootObject(gameObject);
			return gameObject;
		}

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
			// Chests come from the pool, and are spawned hidden on clients until ShowChest reveals
			// them.
			GameObject gameObject = PoolManager.SharedInstance.TakeOutEntity(Resources.Load<GameObject>(path), 1);
			NetworkServer.Spawn(gameObject);
			TreasureChest component = gameObject.GetComponent<TreasureChest>();
			List<GameObject> list = new List<GameObject>();
			int num = 0;
			switch (chestType)
			{
				case ChestType.Normal:
				{
					// Normal chest weights 2:1:1:2 over coins, weapon, candy or shield, and
					// compose loot.
					int num4 = GlobalFunction.Choose(new float[] { 2f, 1f, 1f, 2f });
					switch (num4)
					{
						case 0:
							num += Random.Range(17, 40);
							break;
						case 1:
							list.Add(GenerateWeaponLoot(offsetLevelMin, offsetLevelMax, addID));
							break;
						case 2:
							list.Add(GenerateCandyOrShield());
							break;
						case 3:
							list.Add(GenerateComposeLoot());
							break;
					}
					break;
				}
				case ChestType.Nice:
				case ChestType.Trap:
				{
					int num3 = GlobalFunction.Choose(new float[] { 1f, 1f });
					switch (num3)
					{
						case 0:
							list.Add(GenerateWeaponLoot(offsetLevelMin, offsetLevelMax, addID));
							break;
						case 1:
							list.Add(GenerateCandyOrShield());
							break;
					}
					list.Add(GenerateComposeLoot());
					break;
				}
				case ChestType.Pro:
					list.Add(GenerateWeaponLoot(offsetLevelMin, offsetLevelMax, addID));
					list.Add(GenerateComposeLoot());
					switch (GlobalFunction.Choose(new float[] { 1f, 1f }))
					{
						case 0:
							list.Add(GenerateComposeLoot());
							break;
						case 1:
							list.Add(GenerateCandyOrShield());
							break;
					}
					break;
				case ChestType.Hurt:
					list.Add(GenerateComposeLoot());
					break;
				case ChestType.Guide:
					list.Add(GenerateChestWeaponBuffItem());
					break;
			}
			component.SetLoot(list, num, coreCount);
			AddLootObject(gameObject);
			ClientManager.Instance.RpcSetActive(gameObject, false);
			return gameObject;
		}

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
					int num = Random.Range(0, players.Count);
					// Up to 10 rerolls to pick a living player; if none is found, the last pick is
					// used anyway.
					for (int i = 0;  i < 10 && !players[num].creature.isAlive; i++)
					{
						num = Random.Range(0, players.Count);
					}
					pos = GlobalFunction.FindSafePos(players[num].creature.Center.position, 4f, 2f, 10f) ?? players[num].creature.Center.position;
				}
				ClientManager.Instance.RpcSetPosition(chestObj, pos.Value);
			}
		}

		public GameObject GenerateWeaponLoot(int offsetLevelMin, int offsetLevelMax, int addID)
		{
			GameObject gameObject = null;
			if (addID != 0)
			{
				gameObject = GenerateLevelWeapon(offsetLevelMin, offsetLevelMax, addID);
			}
			else
			{
				gameObject = GenerateLevelWeapon(offsetLevelMin, offsetLevelMax);
			}
			if (gameObject != null)
			{
				gameObject.GetComponent<LootObject>().enabled = true;
				return gameObject;
			}
			return null;
		}

		public GameObject GenerateComposeLoot()
		{
			List<SCPlayer> players = GameManager.GetManager<LogicManager>().GetPlayers();
			float num = 0f;
			bool flag = true;
			foreach (SCPlayer player in players)
			{
				num += player.creature.HpRatio;
				if (player.creature.weaponBuffCountMax < 9)
				{
					flag = false;
				}
			}
			// Divides by player count, so an empty player list yields NaN here.
			num /= (float)players.Count;
			// The buff-count item is excluded once every player already has at least 9 weapon-buff
			// slots.
			float a = (flag ? 0f : addBuffCountRateAdd);
			float b = 18f;
			float c = 2f;
			float[] weights = new float[3] { a, b, c };
			// Weight index 1, the weapon-buff item, may repeat; the other two outcomes are blocked
			// right after being chosen.
			if (lastIndex != 1)
			{
				weights[lastIndex] = 0f;
			}
			int num2 = GlobalFunction.Choose(weights);
			lastIndex = num2;
			switch (num2)
			{
				case 0:
					return GenerateItem("AddBuffCountItem");
				case 1:
					return GenerateChestWeaponBuffItem();
				case 2:
					return GenerateChestPet();
				default:
					// Only reached when Choose returns an index outside 0..2, in which case no
					// loot is made.
					addBuffCountRateAdd = ((num2 == 0) ? 2f : (addBuffCountRateAdd += 2f));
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

		public GameObject GenerateItem(string prefabName, bool isLoot = true)
		{
			Item component = Resources.Load<GameObject>("Item/" + prefabName).GetComponent<Item>();
			GameObject gameObject = GenerateItem(component.id);
			if (isLoot)
			{
				gameObject.GetComponent<LootObject>().enabled = true;
			}
			return gameObject;
		}

		private void ResetPets()
		{
			Config config = GameManager.GetManager<DataManager>().config;
			pets = config.Pet.FindAll((PetDefine x) => x.CanLoot);
		}

		public GameObject GenerateChestPet(bool isLoot = true)
		{
			if (pets.Count == 0)
			{
				ResetPets();
			}
			// Pets are drawn without replacement; the pool refills from all lootable pets once it
			// runs dry.
			PetDefine petDefine = pets[Random.Range(0, pets.Count)];
			pets.Remove(petDefine);
			return GenerateChestPet(petDefine.Key, isLoot);
		}

		public GameObject GenerateChestPet(string key, bool isLoot = true)
		{
			Config config = GameManager.GetManager<DataManager>().config;
			PetDefine pet = config.Pet.Find((PetDefine x) => x.Key == key);
			GameObject original = Resources.Load<GameObject>("Pet/" + pet.Prefab);
			GameObject gameObject = PoolManager.SharedInstance.TakeOutEntity(original);
			NetworkServer.Spawn(gameObject);
			if (isLoot)
			{
				LootObject component = gameObject.GetComponent<LootObject>();
				component.enabled = true;
				DynamicY dynamic = gameObject.GetComponent<DynamicY>();
				if (dynamic != null)
				{
					dynamic.enabled = false;
					// Floating animation is held off while the pet lies as loot and resumes when
					// it is picked up.
					component.OnLoot += delegate
					{
						dynamic.enabled = true;
					};
				}
			}
			return gameObject;
		}

		public GameObject GenerateChestWeaponBuffItem()
		{
			Config config = GameManager.GetManager<DataManager>().config;
			LogicManager manager = GameManager.GetManager<LogicManager>();
			List<WeaponBuffDefine> list = new List<WeaponBuffDefine>();
			list.AddRange(config.WeaponBuff);
			List<BuffAddWeaponBuff> list2 = new List<BuffAddWeaponBuff>();
			foreach (SCPlayer player in manager.GetPlayers())
			{
				list2.AddRange(player.creature.GetBuffWeaponBuffs());
			}
			list2.AddRange(manager.GetInventory().buffs);
			BuffAddWeaponBuff[] array = list2.ToArray();
			foreach (BuffAddWeaponBuff buffAddWeaponBuff in array)
			{
				if (buffAddWeaponBuff == null)
				{
					list2.Remove(buffAddWeaponBuff);
				}
			}
			WeaponBuffDefine[] array2 = list.ToArray();
			foreach (WeaponBuffDefine weaponBuffDefine in array2)
			{
				bool flag = false;
				bool flag2 = false;
				foreach (BuffAddWeaponBuff item in list2)
				{
					if (item.BuffKey == weaponBuffDefine.Key)
					{
						if (item.Level >= 3)
						{
							flag = true;
						}
						else
						{
							flag2 = true;
						}
					}
				}
				// A buff is dropped from the pool only when every held copy is at level 3 or more;
				// any lower copy keeps it eligible.
				if (flag && !flag2)
				{
					list.Remove(weaponBuffDefine);
				}
			}
			// If every buff is maxed, the full list is used again so a buff item is still
			// produced.
			if (list.Count == 0)
			{
				list.AddRange(config.WeaponBuff);
			}
			WeaponBuffDefine weaponBuffDefine2 = list[Random.Range(0, list.Count)];
			return GenerateChestWeaponBuffItem(weaponBuffDefine2.Key);
		}

		public GameObject GenerateChestWeaponBuffItem(string key)
		{
			Config config = GameManager.GetManager<DataManager>().config;
			Item component = Resources.Load<GameObject>("Item/ItemWeaponBuff").GetComponent<Item>();
			GameObject gameObject = GenerateItem(component.id);
			WeaponBuffDefine weaponBuffData = config.WeaponBuff.Find((WeaponBuffDefine x) => x.Key == key);
			gameObject.GetComponent<WeaponBuffItem>().Setup(weaponBuffData);
			gameObject.GetComponent<LootObject>().enabled = true;
			return gameObject;
		}

		public void DropCoin(int value, Vector2 pos, Vector2? direction = null, bool isDropFromPlayer = false, bool isDropAlone = false, bool isDropFixed = false)
		{
			if (value <= 0)
			{
				return;
			}
			// Player and fixed drops ignore the money multiplier; e.g. 25 coins with UpgradeMoney
			// 1.2 give 30.000002 in single precision, so ceil gives 31: 3 gold and 1 silver.
			int num = Mathf.CeilToInt((float)value * ((isDropFromPlayer || isDropFixed) ? 1f : UpgradeMoney));
			// Each gold coin counts for 10, the remainder is paid in silver.
			int num2 = num / 10;
			int num3 = num % 10;
			// A lone drop pays everything in silver pieces.
			if (isDropAlone)
			{
				num2 = 0;
				num3 = num;
			}
			for (int i = 0; i < num2; i++)
			{
				GameObject entity = PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyCoinGold);
				if (isDropFromPlayer)
				{
					entity.GetComponent<Coin>().DropByPlayer(pos);
				}
				else
				{
					entity.GetComponent<Coin>().Drop(pos, direction);
				}
				NetworkServer.Spawn(entity);
				entity.GetComponent<AutoFlashOut>().enabled = IsMoneyFlashOut;
			}
			for (int j = 0; j < num3; j++)
			{
				GameObject entity2 = PoolManager.SharedInstance.GetEntity(GlobalConstant.KeyCoinSilver);
				if (isDropFromPlayer)
				{
					entity2.GetComponent<Coin>().DropByPlayer(pos);
				}
				else
				{
					entity2.GetComponent<Coin>().Drop(pos, direction);
				}
				NetworkServer.Spawn(entity2);
				entity2.GetComponent<AutoFlashOut>().enabled = IsMoneyFlashOut;
			}
			if (num > 40)
			{
				ClientManager.Instance.RpcPlay3DSound(GlobalConstant.KeySoundSoMuchMoney, pos);
			}
			else
			{
				ClientManager.Instance.RpcPlay3DSound(GlobalConstant.KeySoundDropMoney, pos);
			}
		}

		public void DropCore(int value, Vector2 pos, Vector2? direction = null)
		{
			// The multiplier is applied before the zero check, so a small positive value still
			// yields at least one core while UpgradeCore is positive.
			int num = Mathf.CeilToInt((float)value * UpgradeCore);
			if (num <= 0)
			{
				return;
			}
			for (int i = 0; i < num; i++)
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
			MonumentItem[] array = monumentItems;
			foreach (MonumentItem item in array)
			{
				monumentItemList.Add(item);
			}
		}

		public GameObject GenerateMonumentItem(System.Func<MonumentItem, bool> filter = null, bool canLoot = true)
		{
			List<MonumentItem> list = null;
			// Without a filter the live list is used directly, so the removal below shrinks it.
			list = ((filter != null) ? monumentItemList.FindAll((MonumentItem x) => filter(x)) : monumentItemList);
			if (list.Count == 0)
			{
				Debug.LogWarning("道具不足");
				ResetMonumentItem();
				list = ((filter != null) ? monumentItemList.FindAll((MonumentItem x) => filter(x)) : monumentItemList);
			}
			MonumentItem monumentItem = list[Random.Range(0, list.Count)];
			// Monument items are drawn without replacement until the pool refills when nothing
			// matches.
			monumentItemList.Remove(monumentItem);
			GameObject gameObject = GenerateItem(monumentItem.id);
			if (canLoot)
			{
				gameObject.GetComponent<LootObject>().enabled = true;
			}
			return gameObject;
		}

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

		public void OpenLootObject(Vector3Int pos)
		{
			Transform value;
			if (lootList.TryGetValue(pos, out value))
			{
				value.gameObject.SetActive(true);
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

		public void AddLootObject(GameObject newLootObject)
		{
			RoomNode currentRoom = GameManager.GetManager<LevelManager>().CurrentRoom;
			// Loot is only tracked on the server inside a room; clients get the same parenting
			// through the RPC.
			if (currentRoom != null && NetworkServer.active)
			{
				AddLootObject(newLootObject, currentRoom.pos);
				ClientManager.Instance.RpcAddLootObject(newLootObject, currentRoom.pos);
			}
		}

		public void AddLootObject(GameObject newLootObject, Vector3Int pos)
		{
			if (!(newLootObject == null))
			{
				Transform value;
				if (!lootList.TryGetValue(pos, out value))
				{
					value = new GameObject(pos.ToString()).transform;
					value.parent = lootParent;
					lootList.Add(pos, value);
				}
				// Reparenting can inherit the holder's scale, so scale is reset to one.
				newLootObject.transform.parent = value;
				newLootObject.transform.localScale = Vector3.one;
			}
		}

		public List<LootTipType> GetLootTipTypes(RoomNode node)
		{
			List<LootTipType> list = new List<LootTipType>();
			if (node == null)
			{
				return list;
			}
			Transform value;
			if (!lootList.TryGetValue(node.pos, out value))
			{
				return list;
			}
			MonoBehaviour monoBehaviour = value.GetComponentInChildren<TreasureChest>(true);
			// Only direct children of the room holder count, so loot nested inside a chest is not
			// reported separately.
			if (monoBehaviour != null && monoBehaviour.gameObject.activeSelf && monoBehaviour.transform.parent == value)
			{
				list.Add(LootTipType.Chest);
			}
			monoBehaviour = value.GetComponentInChildren<HealItem>(true);
			if (monoBehaviour == null || !monoBehaviour.gameObject.activeSelf)
			{
				monoBehaviour = value.GetComponentInChildren<HealShieldItem>(true);
			}
			if (monoBehaviour != null && monoBehaviour.gameObject.activeSelf && monoBehaviour.transform.parent == value)
			{
				list.Add(LootTipType.Heal);
			}
			monoBehaviour = value.GetComponentInChildren<Weapon>(true);
			if (monoBehaviour != null && monoBehaviour.gameObject.activeSelf && monoBehaviour.transform.parent == value)
			{
				list.Add(LootTipType.Weapon);
			}
			monoBehaviour = value.GetComponentInChildren<WeaponBuffItem>(true);
			if (monoBehaviour == null || !monoBehaviour.gameObject.activeSelf)
			{
				monoBehaviour = value.GetComponentInChildren<AddBuffCountItem>(true);
			}
			if (monoBehaviour != null && monoBehaviour.gameObject.activeSelf && monoBehaviour.transform.parent == value)
			{
				list.Add(LootTipType.WeaponBuff);
			}
			monoBehaviour = value.GetComponentInChildren<PetItem>(true);
			if (monoBehaviour != null && monoBehaviour.gameObject.activeSelf && monoBehaviour.transform.parent == value)
			{
				list.Add(LootTipType.Pet);
			}
			monoBehaviour = value.GetComponentInChildren<MonumentItem>(true);
			if (monoBehaviour != null && monoBehaviour.gameObject.activeSelf && monoBehaviour.transform.parent == value)
			{
				list.Add(LootTipType.Monument);
			}
			return list;
		}

		public void RemoveLootObject(GameObject lootObject, bool isDontDestroy = false)
		{
			if (isDontDestroy)
			{
				lootObject.transform.SetParent(null);
			}
			else
			{
				// Non-persisted loot is handed back so it no longer survives scene loads with the
				// loot parent.
				GlobalFunction.CanDestroyOnLoad(lootObject);
			}
		}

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

		public JSONNode SerializeLootList()
		{
			JSONArray jSONArray = new JSONArray();
			foreach (KeyValuePair<Vector3Int, Transform> loot in lootList)
			{
				JSONObject jSONObject = new JSONObject();
				jSONObject["Key"] = (Vector3)loot.Key;
				jSONObject["Name"] = loot.Value.gameObject.name;
				JSONArray jSONArray2 = new JSONArray();
				bool activeSelf = loot.Value.gameObject.activeSelf;
				// Children of an inactive room holder report activeSelf normally, but the holder
				// is activated for the scan and then put back to its earlier state so
				// serialization leaves the scene unchanged.
				loot.Value.gameObject.SetActive(value: true);
				for (int i = 0; i < loot.Value.childCount; i++)
				{
					GameObject gameObject = loot.Value.GetChild(i).gameObject;
					// Only active children are saved, so loot already taken or hidden is not
					// restored.
					if (gameObject.activeSelf)
					{
						jSONArray2.Add(SerializeLoot(gameObject));
					}
				}
				loot.Value.gameObject.SetActive(activeSelf);
				jSONObject["LootArray"] = jSONArray2;
				jSONArray.Add(jSONObject);
			}
			return jSONArray;
		}

		public Transform DeserializeLootList(JSONNode json)
		{
			// A fresh parent is created here, so the one built in Init on this instance is never
			// reused; LoadData later destroys the live manager's parent and adopts this one.
			lootParent = new GameObject("LootParent").transform;
			Object.DontDestroyOnLoad(lootParent.gameObject);
			foreach (JSONNode value in json.Values)
			{
				Transform transform = new GameObject((string)value["Name"]).transform;
				transform.SetParent(lootParent);
				lootList.Add(value["Key"].ReadVector3Int(), transform);
				foreach (KeyValuePair<string, JSONNode> item in value["LootArray"])
				{
					GameObject gameObject = DeserializeLoot(item.Value);
					if (gameObject != null)
					{
						gameObject.transform.SetParent(transform);
					}
				}
				// Restored rooms start hidden; OpenLootObject reveals a room's loot when its
				// position is entered.
				transform.gameObject.SetActive(value: false);
			}
			return lootParent;
		}

		public JSONNode SerializeLoot(GameObject loot)
		{
			JSONObject jSONObject = new JSONObject();
			jSONObject["Position"] = loot.transform.position;
			MonoBehaviour monoBehaviour = loot.GetComponent<TreasureChest>();
			if (monoBehaviour != null)
			{
				// Type codes here must match the LootType enum order used by DeserializeLoot.
				jSONObject["Type"] = 5;
				jSONObject["Data"] = (monoBehaviour as TreasureChest).Serialize();
				return jSONObject;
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
			if (monoBehaviour != null)
			{
				// Heal, shield, buff-count and monument items are all stored only by item id and
				// rebuilt generically through GenerateItem(int).
				jSONObject["Type"] = 1;
				jSONObject["Data"] = (monoBehaviour as Item).id;
				return jSONObject;
			}
			monoBehaviour = loot.GetComponent<Weapon>();
			if (monoBehaviour != null)
			{
				jSONObject["Type"] = 3;
				jSONObject["Data"] = (monoBehaviour as Weapon).Serialize();
				return jSONObject;
			}
			monoBehaviour = loot.GetComponent<PetItem>();
			if (monoBehaviour != null)
			{
				jSONObject["Type"] = 2;
				jSONObject["Data"] = monoBehaviour.GetComponent<CreatureObject>().key;
				return jSONObject;
			}
			monoBehaviour = loot.GetComponent<WeaponBuffItem>();
			if (monoBehaviour != null)
			{
				jSONObject["Type"] = 4;
				jSONObject["Data"] = (monoBehaviour as WeaponBuffItem).weaponBuff.BuffKey;
				return jSONObject;
			}
			monoBehaviour = loot.GetComponent<SCboyObjectBossAward>();
			if (monoBehaviour != null)
			{
				jSONObject["Type"] = 6;
				return jSONObject;
			}
			// Unrecognised objects still produce an entry with a position but no Type, which
			// DeserializeLoot reads as 0 and skips.
			Debug.Log("UnknownThing:" + loot);
			return jSONObject;
		}

		public GameObject DeserializeLoot(JSONNode json)
		{
			GameObject gameObject = null;
			// The numeric Type values written by SerializeLoot map onto this enum by position: 1
			// ID, 2 Pet, 3 Weapon, 4 WeaponBuff, 5 Chest, 6 SCBoy. Reordering the enum breaks
			// saved runs; Unknown (0) and any unmatched value restore nothing and return null.
			switch ((LootType)json["Type"].AsInt)
			{
				case LootType.ID:
					gameObject = GenerateItem((int)json["Data"]);
					gameObject.GetComponent<LootObject>().enabled = true;
					break;
				case LootType.Pet:
					gameObject = GenerateChestPet((string)json["Data"]);
					break;
				case LootType.Weapon:
					gameObject = Weapon.Deserialize(json["Data"]).gameObject;
					break;
				case LootType.WeaponBuff:
					gameObject = GenerateChestWeaponBuffItem((string)json["Data"]);
					break;
				case LootType.Chest:
					gameObject = TreasureChest.Deserialize(json["Data"]);
					break;
				case LootType.SCBoy:
					gameObject = PoolManager.SharedInstance.TakeOutEntity(GlobalConstant.KeySCboy);
					break;
			}
			if (gameObject != null)
			{
				gameObject.transform.position = json["Position"];
			}
			return gameObject;
		}

		private void OnMonsterDeadBefore(CreatureDeadBeforeEvent e)
		{
			if (NetworkServer.active)
			{
				LogicManager manager = GameManager.GetManager<LogicManager>();
				if (!manager.IsBossRush())
				{
					int num = 0;
					if (e.dropCoin.HasValue)
					{
						num = e.dropCoin.Value;
					}
					else
					{
						Config config = GameManager.GetManager<DataManager>().config;
						if (e.creature.Faction == Faction.Player)
						{
							return;
						}
						EnemyDefine enemyByKey = config.GetEnemyByKey(e.creature.key);
						if (enemyByKey == null || enemyByKey.DropCoin < 1)
						{
							return;
						}
						num = enemyByKey.DropCoin;
					}
					// Bosses vary by ±10, leaders by ±5, and ordinary enemies roll anywhere from 0
					// up to the base; boss and leader rolls can go negative, which DropCoin
					// ignores.
					num = ((e.creature is BossObject) ? Random.Range(num - 10, num + 10 + 1) : ((!e.creature.IsLeader) ? Random.Range(0, num + 1) : Random.Range(num - 5, num + 5 + 1)));
					// Minions and deaths that were not kills give no coins.
					if (e.isKilled && !e.creature.isMinoin)
					{
						DropCoin(num, e.creature.transform.position);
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

		public static LootManager Deserialize(JSONNode json)
		{
			// Assigning the backing field skips the LootLevel clamp, so a saved level outside 1 to
			// 4 is kept as-is.
			LootManager lootManager = new LootManager
			{
				upgradeLoot = json["UpgradeLoot"],
				UpgradeMoney = json["UpgradeMoney"],
				UpgradeCore = json["UpgradeCore"]
			};
			lootManager.DeserializeLootList(json["LootList"]);
			// The whole restored tree stays hidden until LoadData activates it on the live
			// manager.
			lootManager.lootParent.gameObject.SetActive(value: false);
			return lootManager;
		}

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
			// Takes over the dictionary itself rather than copying it, so both managers share the
			// same room holders afterwards.
			lootList = manager.lootList;
		}
	}
}
