using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Mirror;
using NorbeVex;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Loot, chests, shops, vending and gambling machines, the chip seller, the pack tab
/// and the info tab, each played through the player's Interaction button or the UI actions, in a
/// prepared run with a solo (or two-player) host. Objects a room scene would hold (shops, sellers)
/// are made here with the fields the scene sets.
/// </summary>
public class LootJobTests
{
    const float Frame = 1f / 30f;

    // ---------------------------------------------------------------------------------------------
    // Pick up loot, coins and cores; swap weapons.

    [Fact]
    public void CoinsAndCoresFlyToThePlayerAndATapPicksUpOrSwapsAWeapon()
    {
        PlayerObject player = StartRun();
        LootManager loot = GameManager.GetManager<LootManager>();

        // A solo run pays 0.7 of a drop: 10 coins give ceil(7) = 7 silver coins. Cores come one by
        // one. Both are pulled in by the magnet once they have scattered for a second.
        EventDispatcher.Instance.Raise(new CoinDropEvent(10, player.transform.position + Vector3.right));
        EventDispatcher.Instance.Raise(new CoreDropEvent(2, player.transform.position + Vector3.left));
        Assert.Equal(7, ActiveCoins("CoinSilver"));
        Assert.True(EngineHost.RunUntil(() => player.Coin == 7 && ActiveCores() == 0, 4f, Frame));
        Assert.Equal(2, OnceData().core);

        // A tap on a weapon lying beside the player takes it in hand; the pistol goes to slot 2.
        Weapon pistol = player.CurrentWeapon;
        Weapon first = Place(loot.GenerateWeaponLoot(0, 0, 0), player, 0.8f).GetComponent<Weapon>();
        Press();
        Assert.Equal(new[] { first, pistol }, player.weaponList);
        Assert.Same(player, first.owner);

        // With two weapons held, the next one replaces the one in hand, which is dropped at the
        // player's feet and can be picked up again.
        Weapon second = Place(loot.GenerateWeaponLoot(0, 0, 0), player, 0.8f).GetComponent<Weapon>();
        Press();
        Assert.Equal(new[] { second, pistol }, player.weaponList);
        Assert.Null(first.owner);
        Assert.True(first.GetComponent<LootObject>().enabled);
        Assert.Null(first.GetComponentInParent<PlayerObject>());
    }

    [Fact]
    public void HoldingInteractionTwoSecondsSellsAWeaponForFortyPercentOfPriceAndStars()
    {
        PlayerObject player = StartRun();
        LootManager loot = GameManager.GetManager<LootManager>();

        // With only the pistol held, holding on a weapon does not sell it; releasing picks it up.
        Weapon onGround = Place(loot.GenerateWeaponLoot(0, 0, 0), player, 0.8f).GetComponent<Weapon>();
        Press(2.5f);
        Assert.Equal(0, player.Coin);
        Assert.Same(onGround, player.CurrentWeapon);

        // Weapon.cs:709: (price + 30 per initial star) × 0.4, truncated: 100 at 2 stars sells for
        // 64. The coins are a fixed drop (no run multiplier) and the weapon is gone.
        Weapon sold = Place(loot.GenerateWeaponLoot(0, 0, 0), player, 0.8f).GetComponent<Weapon>();
        sold.price = 100;
        sold.InitalStarRate = 2;
        Press(2.5f);
        Assert.False(sold.gameObject.activeSelf);
        Assert.Equal(2, player.weaponList.Count);
        Assert.DoesNotContain(sold, player.weaponList);
        Assert.True(EngineHost.RunUntil(() => player.Coin == 64, 4f, Frame));
    }

    [Fact]
    public void LootedItemsHealShieldAddAChipSlotAndSlotAChip()
    {
        PlayerObject player = StartRun();
        LootManager loot = GameManager.GetManager<LootManager>();
        player.CurrentHp = 3;

        // Items are taken on the press itself. Candy heals its healValue (4).
        GameObject candy = Place(loot.GenerateItem("Candy"), player, 0.8f);
        Press();
        Assert.Equal(7, player.CurrentHp);
        Assert.False(candy.activeSelf);

        // The shield item gives exactly one shield point.
        float shield = player.CurrentShield;
        Place(loot.GenerateItem("HealShieldItem"), player, 0.8f);
        Press();
        Assert.Equal(shield + 1, player.CurrentShield);

        // The buff-count item adds a chip slot to the 4 a player starts with.
        Place(loot.GenerateItem("AddBuffCountItem"), player, 0.8f);
        Press();
        Assert.Equal(5, player.weaponBuffCountMax);

        // A chip item goes to the first free chip slot at level 1; a second of the same kind
        // merges into it (level 2) instead of taking a slot.
        Place(loot.GenerateChestWeaponBuffItem("weaponBuff_addDamage"), player, 0.8f);
        Press();
        Place(loot.GenerateChestWeaponBuffItem("weaponBuff_addDamage"), player, 0.8f);
        Press();
        BuffAddWeaponBuff[] slots = player.GetBuffWeaponBuffs();
        Assert.Equal(5, slots.Length);
        Assert.Equal("weaponBuff_addDamage", slots[0].BuffKey);
        Assert.Equal(2, slots[0].Level);
        Assert.All(slots.Skip(1), s => Assert.Null(s));
    }

    [Fact]
    public void CoopDropsPayOnePointTwoInGoldCoinsOfTenAndLoneDropsInSilver()
    {
        PlayerObject[] players = StartRun(2);
        LootManager loot = GameManager.GetManager<LootManager>();
        Vector3 far = new Vector3(20, 0, 0);

        // LootManager.cs:583: a drop is paid ceil(amount × UpgradeMoney) in gold coins of 10 and
        // silver for the rest. 25 × 1.2 is 30.000002 in single precision (as in the engine), so
        // 31: 3 gold and 1 silver, not the 30 the comment once said.
        loot.DropCoin(25, far);
        Assert.Equal(3, ActiveCoins("CoinGold"));
        Assert.Equal(1, ActiveCoins("CoinSilver"));

        // A lone fixed drop pays everything in silver, with no multiplier.
        loot.DropCoin(12, far, null, false, true, true);
        Assert.Equal(3, ActiveCoins("CoinGold"));
        Assert.Equal(13, ActiveCoins("CoinSilver"));

        // The player who picks them up gets their value: 3 × 10 + 13 × 1.
        players[0].transform.position = far;
        Assert.True(EngineHost.RunUntil(() => players[0].Coin == 43, 5f, Frame));
        Assert.Equal(0, players[1].Coin);
    }

    // ---------------------------------------------------------------------------------------------
    // Open chests.

    [Fact]
    public void AChestOpensOnInteractionAndDropsItsLootAroundIt()
    {
        PlayerObject player = StartRun();
        LootManager loot = GameManager.GetManager<LootManager>();

        // A Nice chest holds a weapon or a candy/shield, plus a chip, a chip slot or a pet; it is
        // made hidden and shown when the room is cleared.
        GameObject chestGO = loot.GenerateChest(ChestType.Nice, 0, 0, 2);
        Assert.False(chestGO.activeSelf);
        loot.ShowChest(chestGO, player.transform.position + Vector3.right);
        EngineHost.Run(0.2f, Frame);
        TreasureChest chest = chestGO.GetComponent<TreasureChest>();
        Assert.True(chestGO.activeSelf);
        Assert.True(chest.CanInteractive(player));

        // Releasing Interaction starts the open animation; the chest cannot be opened twice.
        Press();
        Assert.Contains(chestGO.GetComponent<Animator>().parameters, p => p.name == "open");
        Assert.False(chest.CanInteractive(player));

        // The open clip's animation event drops the loot: the items leave the chest and can be
        // looted, and its 2 cores scatter and fly to the player once the player comes near.
        List<LootObject> inside = chestGO.GetComponentsInChildren<LootObject>(true).ToList();
        Assert.Equal(2, inside.Count);
        chest.DropLoot();
        EngineHost.Run(1.5f, Frame);
        Assert.All(inside, l =>
        {
            Assert.True(l.gameObject.activeSelf);
            Assert.True(l.enabled);
            Assert.NotSame(chest.container.transform, l.transform.parent);
        });
        Assert.True(chest.IsEndInteraction);
        player.transform.position = chestGO.transform.position;
        Assert.True(EngineHost.RunUntil(() => OnceData().core == 2, 4f, Frame));
    }

    [Fact]
    public void AHurtChestCostsFourHpAndStaysShutWhenThePlayerCannotPay()
    {
        PlayerObject player = StartRun();
        LootManager loot = GameManager.GetManager<LootManager>();
        GameObject chestGO = loot.GenerateChest(ChestType.Hurt);
        loot.ShowChest(chestGO, player.transform.position + Vector3.right);
        EngineHost.Run(0.2f, Frame);
        TreasureChest chest = chestGO.GetComponent<TreasureChest>();

        // Paying may not bring HP to 0: with 4 HP the chest stays shut.
        player.CurrentHp = 4;
        Press();
        Assert.Equal(4, player.CurrentHp);
        Assert.True(chest.CanInteractive(player));

        player.CurrentHp = 8;
        Press();
        Assert.Equal(4, player.CurrentHp);
        Assert.False(chest.CanInteractive(player));
    }

    [Fact]
    public void APetRolledIntoAChestLiesStillUntilLootedAndThenFollowsItsPlayer()
    {
        PlayerObject player = StartRun();
        MakeFloor();
        LootManager loot = GameManager.GetManager<LootManager>();

        // A Nice chest's second item is compose loot: a chip slot, a chip or, at weight 2 in 20,
        // a pet.
        GameObject chestGO = null;
        PetItem pet = null;
        for (int i = 0; i < 40 && pet == null; i++)
        {
            chestGO = loot.GenerateChest(ChestType.Nice);
            pet = chestGO.GetComponentInChildren<PetItem>(true);
        }
        Assert.NotNull(pet);
        loot.ShowChest(chestGO, player.transform.position + Vector3.right);
        EngineHost.Run(0.2f, Frame);
        Press();
        chestGO.GetComponent<TreasureChest>().DropLoot();
        EngineHost.Run(1.5f, Frame);

        // Out of the chest the pet is loot with no master: its behaviour tree is off and it does
        // not bob.
        CreatureObject creature = pet.GetComponent<CreatureObject>();
        Assert.True(pet.gameObject.activeSelf);
        Assert.True(pet.GetComponent<LootObject>().enabled);
        Assert.Null(pet.GetComponent<PetObjectFollowAddon>().master);
        Assert.False(pet.GetComponent<BehaviorDesigner.Runtime.BehaviorTree>().enabled);
        Assert.False(pet.GetComponent<DynamicY>().enabled);

        // A press on it makes it the player's pet, on the player's side: its tree runs and it
        // bobs again.
        Stand(player, pet);
        Press();
        Assert.Equal(new[] { creature }, player.petList);
        Assert.Same(player, pet.GetComponent<PetObjectFollowAddon>().master);
        Assert.True(pet.GetComponent<BehaviorDesigner.Runtime.BehaviorTree>().enabled);
        Assert.True(pet.GetComponent<DynamicY>().enabled);
        Assert.False(pet.GetComponent<LootObject>().enabled);
        Assert.Equal(LayerMask.NameToLayer("Player"), pet.gameObject.layer);

        // A pet that strays off the floor is brought back 1 unit from its player
        // (PetObjectFollowAddon.cs:146).
        pet.transform.position = new Vector3(100, 0, 0);
        EngineHost.Run(0.3f, Frame);
        Assert.Equal(1f, (pet.transform.position - player.transform.position).magnitude, 3);
    }

    [Fact]
    public void ChestPetsAreDrawnWithoutRepeatsFromTheLootablePetsOnly()
    {
        StartRun();
        LootManager loot = GameManager.GetManager<LootManager>();

        // LootManager.cs:477: the pool refills from the CanLoot pets once it runs dry; the
        // hunter's hound is never looted.
        string[] Draw(int n) => Enumerable.Range(0, n).Select(i => loot.GenerateChestPet().GetComponent<CreatureObject>().key).ToArray();
        string[] lootable = { "pet_cleaner", "pet_hedgehog", "pet_lizard", "pet_seagull" };
        Assert.Equal(lootable, Draw(4).OrderBy(k => k));
        Assert.Equal(lootable, Draw(4).OrderBy(k => k));
    }

    [Fact]
    public void ARandomChestShowsThreeCardsAndItsDrawIsOneOfThem()
    {
        PlayerObject player = StartRun();
        TreasureChestRandom chest = MakeRandomChest(player.transform.position + Vector3.right);
        BoxCard[] cards = chest.boxCards;

        // The first card is any outcome, the second a bad one, the third a good one, all
        // different; the hidden result card is one of them.
        string[] terms = cards.Select(c => c.localizeText.Term).ToArray();
        Assert.Equal(3, terms.Distinct().Count());
        Assert.Same(chest.badFrame, cards[1].boxFrame.sprite);
        Assert.Same(chest.goodFrame, cards[2].boxFrame.sprite);
        int first = Array.IndexOf(RandomChestTerms, terms[0]);
        Assert.Same(BadRandomChestOutcomes.Contains(first) ? chest.badFrame : chest.goodFrame, cards[0].boxFrame.sprite);
        Assert.Contains(chest.resultCard.localizeText.Term, terms);
        int result = Array.IndexOf(RandomChestTerms, chest.resultCard.localizeText.Term);
        Assert.Same(chest.states[result].icon, chest.resultCard.resultIcon.sprite);

        // Opening plays the open clip, whose event gives the result; it counts toward the
        // random-chest achievement and the chest cannot be opened again.
        Press();
        Assert.Contains(chest.GetComponent<Animator>().parameters, p => p.name == "open");
        chest.DropLoot();
        EngineHost.Run(0.5f, Frame);
        Assert.Equal(1, GameManager.GetManager<AchievementManager>().GetAchievementProgress(AchievementType.loot_random_chest));
        Assert.True(chest.IsEndInteraction);
        Assert.False(chest.CanInteractive(player));
    }

    [Fact]
    public void RandomChestOutcomesHealPayChangeTheWeaponAndTheRunsPrices()
    {
        PlayerObject player = StartRun();
        TreasureChestRandom chest = MakeRandomChest(player.transform.position + Vector3.right);
        LevelManager level = GameManager.GetManager<LevelManager>();
        player.CurrentHp = 1;

        // TreasureChestRandom.cs:251: each outcome by its place in the states list. 10 HP heal
        // to the full 8; 5 shield points fill the player's 3.
        chest.DropLootFunction(player, 0);
        Assert.Equal(8, player.CurrentHp);
        chest.DropLootFunction(player, 1);
        Assert.Equal(3, player.CurrentShield);
        // 10 cores and 100 to 149 coins (70 to 105 in a solo run) drop from the chest and fly to
        // the player who comes near.
        chest.DropLootFunction(player, 2);
        chest.DropLootFunction(player, 7);
        player.transform.position = chest.container.ShowPositionInWorld;
        Assert.True(EngineHost.RunUntil(() => OnceData().core == 10 && ActiveCoins("Coin") == 0, 5f, Frame));
        Assert.InRange(player.Coin, 70, 105);
        // Shops are free and chips cheaper for the rest of the level.
        chest.DropLootFunction(player, 8);
        Assert.True(level.IsShopFree);
        chest.DropLootFunction(player, 13);
        Assert.True(level.IsWeaponIncreaseDiscount);

        // A hard mode is added and named under the result.
        chest.DropLootFunction(player, 6);
        Assert.Equal(1, level.Serialize()["GameModes"].Count);
        Assert.Contains("\n", chest.resultCard.localizeText.GetComponent<Text>().text);

        // The weapon in hand is set to 3 stars or to none, or swapped for a new level weapon.
        chest.DropLootFunction(player, 14);
        Assert.Equal(3, player.CurrentWeapon.InitalStarRate);
        chest.DropLootFunction(player, 15);
        Assert.Equal(0, player.CurrentWeapon.InitalStarRate);
        Weapon pistol = player.CurrentWeapon;
        chest.DropLootFunction(player, 10);
        Assert.NotSame(pistol, player.CurrentWeapon);
        Assert.Single(player.weaponList);

        // Two max HP are lost.
        chest.DropLootFunction(player, 11);
        Assert.Equal(6, player.HpMax);
        Assert.Equal(6, player.CurrentHp);
    }

    [Fact]
    public void RandomChestMapOutcomesRevealLoseOrResetTheFloorsMapOrLeadToItsBoss()
    {
        PlayerObject player = StartRun();
        LevelManager level = GameManager.GetManager<LevelManager>();
        // On a Forest floor, in its start room.
        level.GenerateMap(LevelCategory.Forest);
        TreasureChestRandom chest = MakeRandomChest(player.transform.position + Vector3.right);

        // The whole floor's map is revealed, or the map is lost.
        chest.DropLootFunction(player, 3);
        Assert.True(LevelMap.HadExplored);
        chest.DropLootFunction(player, 4);
        Assert.True(level.Map.IsLock);

        // A reset forgets every room explored but the current one and its neighbours.
        RoomNode boss = level.Map.BossNode;
        level.Map.ExplorePos(boss);
        chest.DropLootFunction(player, 5);
        Assert.False(boss.HadExplored);
        Assert.True(level.CurrentRoom.HadExplored);

        // A second later the floor's boss room is loaded.
        chest.DropLootFunction(player, 12);
        EngineHost.Run(0.9f, Frame);
        Assert.NotSame(boss, level.CurrentRoom);
        Assert.True(EngineHost.RunUntil(() => level.CurrentRoom == boss, 0.5f, Frame));
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == boss.sceneName, 2f, Frame));
    }

    [Fact]
    public void TheRandomChestsBoxOutcomeRingsItWithTwentyFiveBreakableBoxes()
    {
        PlayerObject player = StartRun();
        TreasureChestRandom chest = null;
        // The box outcome is built before the chest opens, on the draw that gives it.
        for (int i = 0; i < 60; i++)
        {
            chest = MakeRandomChest(player.transform.position + new Vector3(0, 3 + i, 0));
            if (chest.resultCard.localizeText.Term == RandomChestTerms[9])
                break;
        }
        Assert.Equal(RandomChestTerms[9], chest.resultCard.localizeText.Term);
        Assert.DoesNotContain(Object.FindObjectsOfType<BreakableObject>(), b => b.gameObject.activeSelf);

        // They come one every 0.05 s (two frames here), 2 to 4.4 units around the chest, plus a
        // unit either way.
        chest.DropLootFunction(player, 9);
        EngineHost.Run(2f, Frame);
        BreakableObject[] boxes = Object.FindObjectsOfType<BreakableObject>().Where(b => b.gameObject.activeSelf).ToArray();
        Assert.Equal(25, boxes.Length);
        Assert.All(boxes, b => Assert.InRange((b.transform.position - chest.transform.position).magnitude, 0.9f, 5.5f));

        // A hit breaks a box.
        boxes[0].OnDamage(new DamageInfo { damage = 5 });
        Assert.False(boxes[0].gameObject.activeSelf);
    }

    [Fact]
    public void ATrapChestSendsTwoWavesAndThenShowsItsChest()
    {
        PlayerObject player = StartRun();
        MakeFloor();
        LogicManager logic = GameManager.GetManager<LogicManager>();
        Vector3 pos = player.transform.position + Vector3.right;
        TreasureTrapTask trap = SceneObject<TreasureTrapTask>("TreasureTrapTask", pos, t =>
        {
            t.chestPrefab = Resources.Load<GameObject>("Prefab/TrapChest");
            t.chestParticle = Resources.Load<GameObject>("FX_SmokeM");
            t.enemySpawnLayerList = new[] { 0, 1 }.Select(i =>
            {
                GameObject layer = Child(t, "Layer" + i, new Vector3(4, 3 * i, 0));
                layer.AddComponent<EnemySpawnLayer>();
                EnemySpawn spawn = Child(layer.GetComponent<EnemySpawnLayer>(), "EnemySpawn", Vector3.zero).AddComponent<EnemySpawn>();
                spawn.type = EnemyType.Whatmelon;
                spawn.addedTypes = new EnemyType[0];
                layer.SetActive(false);
                return layer.GetComponent<EnemySpawnLayer>();
            }).ToArray();
        });

        // Until then the trap looks like a closed chest.
        SpriteRenderer look = Object.FindObjectsOfType<SpriteRenderer>().Single(r => r.name.StartsWith("TrapChest"));
        Assert.True(look.gameObject.activeSelf);
        Assert.Equal(pos, look.transform.position);

        // A press hides it, locks the room and sends the first wave; the trap takes no second
        // press meanwhile.
        bool locked = false;
        EventDispatcher.Instance.AddListener<LockRoomEvent>(e => locked = true);
        EventDispatcher.Instance.AddListener<UnlockRoomEvent>(e => locked = false);
        Press();
        Assert.False(look.gameObject.activeSelf);
        Assert.True(locked);
        Assert.False(trap.CanInteractive(player));
        for (int wave = 0; wave < 2; wave++)
        {
            Assert.True(EngineHost.RunUntil(() => logic.monsterList.Count == 1 && logic.monsterList[0].isAlive, 3f, Frame));
            Assert.Null(Object.FindObjectsOfType<TreasureChest>().FirstOrDefault(c => c.gameObject.activeInHierarchy));
            CreatureObject foe = logic.monsterList[0];
            foe.OnDamage(new DamageInfo { damage = 1000, faction = Faction.Player, ownerID = player.ID });
            EngineHost.Run(0.5f, Frame);
        }

        // After the second wave the room unlocks and a Trap chest (the Nice look: a weapon or
        // a candy or shield, and compose loot) appears where the trap stood.
        Assert.False(locked);
        TreasureChest chest = Object.FindObjectsOfType<TreasureChest>().Single(c => c.gameObject.activeInHierarchy);
        Assert.Equal(ChestType.Nice, chest.chestType);
        Assert.Equal(pos, chest.transform.position);
        Assert.Equal(2, chest.GetComponentsInChildren<LootObject>(true).Length);
        Assert.True(trap.IsEndInteraction);

        // A foe killed later elsewhere does not show the chest again.
        EngineHost.Run(1.5f, Frame);
        CreatureObject other = EnemySpawn.CreateEnemy(EnemyType.Whatmelon, new Vector2(-5, 0), false, false).GetComponent<CreatureObject>();
        other.OnDamage(new DamageInfo { damage = 1000, faction = Faction.Player, ownerID = player.ID });
        EngineHost.Run(0.2f, Frame);
        Assert.DoesNotContain(Object.FindObjectsOfType<DelayHideObject>(), smoke => smoke.name.StartsWith("FX_SmokeM") && smoke.transform.position == pos);
    }

    // ---------------------------------------------------------------------------------------------
    // Buy at shops.

    [Fact]
    public void AWeaponShopSellsAWeaponForItsCoinPriceAndShowsSoldOut()
    {
        PlayerObject player = StartRun();
        SaleItem[] onSale = MakeWeaponShop<WeaponShop>(player.transform.position + new Vector3(0, 2, 0));

        // Slots 0 to 2 hold weapons, slot 3 the chip-slot item and slot 4 a candy or a shield.
        Assert.All(onSale.Take(3), s => Assert.NotNull(s.GetComponent<Weapon>()));
        Assert.IsType<AddBuffCountItem>(onSale[3].GetComponent<Item>());
        Assert.True(onSale[4].GetComponent<Item>() is HealItem || onSale[4].GetComponent<Item>() is HealShieldItem);

        // Standing at a weapon shows its coin price; a press buys it into the player's hand.
        player.LootCoin(100, false);
        Weapon weapon = onSale[0].GetComponent<Weapon>();
        CenterShow stand = onSale[0].GetComponentInParent<CenterShow>();
        Stand(player, onSale[0]);
        Assert.Equal(weapon.price.ToString(), PanelText("PanelPrice"));
        Press();
        Assert.Equal(100 - weapon.price, player.Coin);
        Assert.Same(weapon, player.CurrentWeapon);
        Assert.False(onSale[0].enabled);
        Assert.Contains(Object.FindObjectsOfType<SpriteRenderer>(), r => r.name.StartsWith("ShopSoldOutSign") && r.gameObject.activeInHierarchy
            && (r.transform.position - stand.ShowPositionInWorld).magnitude < 0.01f);
    }

    [Fact]
    public void TheBossRushWeaponShopFillsEveryStandWithWeaponsOfRisingLevelAndABossWeaponForCores()
    {
        PlayerObject player = StartRun();
        // An earlier Boss Rush clear made the melon hammer, a boss weapon, available.
        GameManager.GetManager<DataManager>().SetItemAvailable("weapon_melonHammer");
        var log = new System.IO.StringWriter();
        System.IO.TextWriter stdout = Console.Out;
        Console.SetOut(log);
        SaleItem[] onSale;
        try
        {
            onSale = MakeWeaponShop<BrWeaponShop>(player.transform.position + new Vector3(0, 2, 0), 6);
        }
        finally
        {
            Console.SetOut(stdout);
        }
        Assert.DoesNotContain("[Error]", log.ToString());
        Assert.DoesNotContain("[Exception]", log.ToString());

        // Stands 0-3 hold weapons 0, 2, 4 and 6 levels up: at loot level 1, rarities 2-3, 3-5,
        // 5-7 and 7-9, priced in coins by rarity (8 costs 2000).
        List<WeaponDefine> defines = GameManager.GetManager<DataManager>().config.Weapon;
        WeaponDefine[] rows = onSale.Take(4).Select(s => defines.Find(d => d.Key == s.GetComponent<Weapon>().keyName)).ToArray();
        Assert.InRange(rows[0].Rare, 2, 3);
        Assert.InRange(rows[1].Rare, 3, 5);
        Assert.InRange(rows[2].Rare, 5, 7);
        Assert.Equal(8, rows[3].Rare);
        Assert.Equal(2000, onSale[3].GetComponent<Weapon>().price);
        Assert.Equal(PriceType.Coin, onSale[3].GetComponent<Weapon>().priceType);

        // Stand 4 holds the boss weapon for 20 + 10 × its rarity in cores, stand 5 a chip slot.
        Weapon boss = onSale[4].GetComponent<Weapon>();
        Assert.Equal("weapon_melonHammer", boss.keyName);
        Assert.Equal(60, boss.price);
        Assert.Equal(PriceType.Core, boss.priceType);
        Assert.IsType<AddBuffCountItem>(onSale[5].GetComponent<Item>());
    }

    [Fact]
    public void WithoutEnoughCoinsNothingIsBoughtAndAFreeShopSellsForNothing()
    {
        PlayerObject player = StartRun();
        SaleItem[] onSale = MakeWeaponShop<WeaponShop>(player.transform.position + new Vector3(0, 2, 0));
        Item slotItem = onSale[3].GetComponent<Item>();

        player.LootCoin(slotItem.price - 1, false);
        Stand(player, onSale[3]);
        Press();
        Assert.Equal(slotItem.price - 1, player.Coin);
        Assert.Equal(4, player.weaponBuffCountMax);
        Assert.True(onSale[3].enabled);

        // The random chest's free-shop outcome makes every price 0 for the level.
        GameManager.GetManager<LevelManager>().IsShopFree = true;
        Stand(player, onSale[4]);
        Stand(player, onSale[3]);
        Assert.Equal("0", PanelText("PanelPrice"));
        Press();
        Assert.Equal(slotItem.price - 1, player.Coin);
        Assert.Equal(5, player.weaponBuffCountMax);
        Assert.False(onSale[3].enabled);
    }

    [Fact]
    public void JimsPetShopSellsPetsForCoinsAndEachSaleRaisesThePriceOfTheRest()
    {
        PlayerObject player = StartRun();
        Vector3 pos = player.transform.position + new Vector3(0, 2, 0);
        NPCJim jim = SceneObject<NPCJim>("NPCJim", pos + new Vector3(-3, 0, 0), j =>
        {
            j.conversationList = new[] { "npc_jim_talk" };
            j.soldOutConversationList = new[] { "npc_jim_thanks" };
        });
        PetShop shop = SceneObject<PetShop>("PetShop", pos, s =>
        {
            s.npcJim = jim;
            s.petPrefabs = new[] { "Hedgehog", "Lizard", "Seagull", "Cleaner" }.Select(n => Resources.Load<GameObject>("Pet/" + n)).ToArray();
            s.petSoldBooths = Enumerable.Range(0, 3).Select(i =>
            {
                CenterShow booth = Child(s, "Booth" + i, new Vector3(2.5f * i, 0, 0)).AddComponent<CenterShow>();
                booth.showPosition = new Vector3(0, 0.5f, 0);
                return new PetSoldBooth { petPosition = booth };
            }).ToArray();
        });
        EngineHost.Run(0.3f, Frame);

        // Three different pets stand on the booths, at 50 + 50 × (sold + 1) coins.
        PetItem[] pets = shop.petSoldBooths.Select(b => b.petPosition.GetComponentInChildren<PetItem>()).ToArray();
        Assert.Equal(3, pets.Select(p => p.GetComponent<CreatureObject>().key).Distinct().Count());
        Assert.All(pets, p => Assert.Equal(100, p.price));

        // Standing at a pet shows its price, and Jim tells what it does.
        player.LootCoin(300, false);
        Stand(player, pets[0]);
        Assert.Equal("100", PanelText("PanelPrice"));
        Assert.Equal(pets[0].GetComponent<CreatureObject>().key + "_feature", PanelText("PanelBubbleChat"));

        // A press buys it: the pet becomes the player's, and the other two now cost 150.
        Press();
        Assert.Equal(200, player.Coin);
        Assert.Equal(new[] { pets[0].GetComponent<CreatureObject>() }, player.petList);
        Assert.Same(player, pets[0].GetComponent<PetObjectFollowAddon>().master);
        Assert.Equal(new[] { 150, 150 }, pets.Skip(1).Select(p => p.price));
        Stand(player, pets[1]);
        Assert.Equal("150", PanelText("PanelPrice"));
    }

    [Fact]
    public void TheStarShopSellsAStarThatAddsOneToTheWeaponInHand()
    {
        PlayerObject player = StartRun();
        StarShop shop = SceneObject<StarShop>("StarShop", player.transform.position + new Vector3(0, 2, 0), s =>
        {
            CenterShow stand = Child(s, "Slot0", Vector3.zero).AddComponent<CenterShow>();
            stand.showPosition = new Vector3(0, 0.5f, 0);
            s.saleSlot = new[] { stand.gameObject };
        });
        EngineHost.Run(0.3f, Frame);
        SaleItem star = shop.saleSlot[0].GetComponentInChildren<SaleItem>();
        Assert.IsType<StarItem>(star.GetComponent<Item>());

        // Standing at the star shows its price (100).
        player.LootCoin(100, false);
        int stars = player.CurrentWeapon.InitalStarRate;
        Stand(player, star);
        Assert.Equal("100", PanelText("PanelPrice"));

        // The press buys it: one more star on the weapon in hand, shown on the HUD.
        UIPlayerHUD hud = Object.FindObjectOfType<UIPlayerHUD>();
        Press();
        Assert.Equal(0, player.Coin);
        Assert.Equal(stars + 1, player.CurrentWeapon.InitalStarRate);
        Assert.Equal(stars + 1, hud.weaponStars.Count(s => s.activeSelf));
        Assert.False(star.gameObject.activeSelf);
    }

    [Fact]
    public void TheMonumentShopSellsRelicsForThreeHundredCoinsAndARelicGivesItsBuff()
    {
        PlayerObject player = StartRun();
        MonumentShop shop = SceneObject<MonumentShop>("MonumentShop", player.transform.position + new Vector3(0, 2, 0), s =>
        {
            s.saleSlot = Stands(s, 3);
        });
        EngineHost.Run(0.3f, Frame);

        // MonumentShop.cs:22: the money, magnet and stun relics are never on sale here, so the
        // three stands hold the other three relics, at 300 coins each.
        MonumentItem[] relics = shop.saleSlot.Select(s => s.GetComponentInChildren<MonumentItem>()).ToArray();
        Assert.Equal(new[] { "item_energyUp", "item_hpUp", "item_speedUp" }, relics.Select(r => r.keyName).OrderBy(k => k));
        Assert.All(relics, r => Assert.Equal(300, r.price));

        // The heart relic raises max HP by 2 (and heals as much); the pack's info card lists it.
        MonumentItem hpUp = relics.Single(r => r.keyName == "item_hpUp");
        player.LootCoin(300, false);
        player.CurrentHp = 5;
        Stand(player, hpUp);
        Assert.Equal("300", PanelText("PanelPrice"));
        Press();
        Assert.Equal(0, player.Coin);
        Assert.Equal(10, player.HpMax);
        Assert.Equal(7, player.CurrentHp);
        Assert.Equal(new[] { 4101 }, player.monumentList);
        Tap("Map");
        Push("UINext", 1);
        UIInfoPlayer card = Object.FindObjectOfType<UIInfo>().GetComponentInChildren<UIInfoPlayer>();
        Assert.Equal("item_hpUp_info", card.text.text);
    }

    [Fact]
    public void TheMonumentRoomShopSellsRelicsOtherThanTheHeartForTwoMaxHp()
    {
        PlayerObject player = StartRun();
        MonumentShopRoom shop = SceneObject<MonumentShopRoom>("MonumentShopRoom", player.transform.position + new Vector3(0, 2, 0), s =>
        {
            s.saleSlot = Stands(s, 5);
        });
        EngineHost.Run(0.3f, Frame);

        // MonumentShopRoom.cs:11: the heart relic is left out; the price is 2 max HP.
        MonumentItem[] relics = shop.saleSlot.Select(s => s.GetComponentInChildren<MonumentItem>()).ToArray();
        Assert.Equal(5, relics.Select(r => r.keyName).Distinct().Count());
        Assert.DoesNotContain(relics, r => r.keyName == "item_hpUp");
        Assert.All(relics, r => Assert.Equal(PriceType.MaxHp, r.priceType));
        Stand(player, relics[0]);
        Assert.Equal("2", PanelText("PanelPriceHpMax"));
        Press();
        Assert.Equal(6, player.HpMax);
        Assert.Equal(new[] { relics[0].id }, player.monumentList);
    }

    // ---------------------------------------------------------------------------------------------
    // Vending machines and gambling.

    [Fact]
    public void AVendingMachineDropsItsItemForCoinsAndTheBloodMachinePaysThirtyCoinsForTwoHp()
    {
        PlayerObject player = StartRun();

        // The vending machine (no Animator: its squash tween drops the item) sells a candy for its
        // price (15); the candy drops 1.5 below the outlet and can be picked up once it lands.
        Autoseller seller = SceneObject<Autoseller>("Autoseller", player.transform.position + Vector3.right, s =>
        {
            s.sellItem = Resources.Load<GameObject>("Item/Candy").GetComponent<ItemObject>();
            s.outPosition = Child(s, "Out", new Vector3(0, -0.5f, 0));
        });
        player.LootCoin(20, false);
        Press();
        Assert.Equal(5, player.Coin);
        HealItem candy = null;
        Assert.True(EngineHost.RunUntil(() => (candy = Object.FindObjectsOfType<HealItem>().FirstOrDefault(c => c.GetComponent<LootObject>().enabled)) != null, 2f, Frame));
        Assert.True((candy.transform.position - (seller.outPosition.transform.position + new Vector3(0, -1.5f, 0))).magnitude < 0.05f);

        // With 5 coins left a second press buys nothing.
        Press();
        EngineHost.Run(1f, Frame);
        Assert.Equal(5, player.Coin);
        Assert.Single(Object.FindObjectsOfType<HealItem>(), c => c.gameObject.activeInHierarchy);

        // The blood machine takes 2 HP and pays 30 coins as silver pieces; it refuses a payment
        // that would leave no HP.
        Object.Destroy(seller.gameObject);
        AutoSeller_HpToCoin blood = SceneObject<AutoSeller_HpToCoin>("AutoSeller_HpToCoin", player.transform.position + Vector3.left, s =>
        {
            s.outPosition = Child(s, "Out", new Vector3(0, -0.5f, 0));
        });
        Press();
        Assert.Equal(6, player.CurrentHp);
        Assert.True(EngineHost.RunUntil(() => player.Coin == 35, 4f, Frame));
        player.CurrentHp = 2;
        Press();
        EngineHost.Run(2f, Frame);
        Assert.Equal(2, player.CurrentHp);
        Assert.Equal(35, player.Coin);
    }

    [Fact]
    public void TheGamblingMachineCostsTwentyMoreEachSpinAndBurstsWithGrowingChance()
    {
        PlayerObject player = StartRun();
        // The scene sets its rewards; here every spin pays one coin.
        GamblingSeller seller = SceneObject<GamblingSeller>("GamblingSeller", player.transform.position + Vector3.right, s =>
        {
            s.gameObject.AddComponent<Animator>();
            s.rewards = new[] { new Reward { mode = RewardMode.OneCoin, rate = 1 } };
            s.outPosition = Child(s, "Out", new Vector3(0, -0.5f, 0)).transform;
            s.boomMark = new GameObject("BoomMark");
            s.boomMark.SetActive(false);
            s.welcomeText = Child(s, "Welcome", Vector3.zero).AddComponent<Text>();
            s.getMoneyText = Child(s, "GetMoney", Vector3.zero).AddComponent<Text>();
        });
        EngineHost.Run(0.2f, Frame);
        player.LootCoin(1000, false);

        // GamblingSeller.cs:414: the price is 20 + 20 × spins and the burst chance
        // 0.2 × spins − 0.3 (none for the first two spins). After a spin the machine waits 4 s and
        // its end clip's event drops the reward and takes the next coins.
        int coins = 1000, spins = 0;
        while (true)
        {
            int price = 20 + 20 * spins;
            Assert.Equal(price, seller.price);
            Press();
            coins -= price;
            Assert.Equal(coins, player.Coin);
            EngineHost.Run(4.2f, 0.1f);
            if (!seller.GetComponent<Animator>().parameters.Any(p => p.name == "burst"))
            {
                Assert.Contains(seller.GetComponent<Animator>().parameters, p => p.name == "endSpin");
                seller.DropOutItem();
                spins++;
                coins += 1;
                Assert.True(EngineHost.RunUntil(() => player.Coin == coins, 3f, Frame));
                continue;
            }

            // A burst never comes before the third spin; it spills max(2, min(spins, 6)) rewards
            // and the machine takes no more coins.
            Assert.True(spins >= 2);
            Assert.True(seller.IsEndInteraction);
            seller.DropOutItem();
            coins += Mathf.Clamp(spins, 2, 6);
            Assert.True(EngineHost.RunUntil(() => player.Coin == coins, 3f, Frame));
            Press();
            Assert.Equal(coins, player.Coin);
            break;
        }
    }

    // ---------------------------------------------------------------------------------------------
    // Upgrade chips at the WeaponIncreaseSeller.

    [Fact]
    public void TheChipSellerOpensThePackTabInSellModeAndAChipBoughtThereUpgradesTheSameChip()
    {
        PlayerObject player = StartRun();
        WeaponIncreaseSeller seller = SceneObject<WeaponIncreaseSeller>("WeaponIncreaseSeller", player.transform.position + Vector3.right, s =>
        {
            Child(s, "Body", Vector3.zero).AddComponent<Animator>();
        });
        Assert.Equal(WeaponIncreaseSeller.Count, seller.weaponBuffs.Length);
        WeaponBuffDefine offer = seller.weaponBuffs[0];
        player.LootBuffWeaponBuff(new BuffAddWeaponBuff(offer.Key, 1, -1), -1);
        player.LootCoin(100, false);

        // The press opens the tab window on the pack tab in sell mode: the tab headers are hidden,
        // the seller's five chips are on offer with their prices, and the cursor is on the first.
        Press();
        UITab tab = Object.FindObjectOfType<UITab>();
        UIPack pack = Object.FindObjectOfType<UIPack>();
        Assert.Same(tab, GameManager.GetManager<UIManager>().TopUI);
        Assert.True(pack.isActiveAndEnabled);
        Assert.False(tab.itemGOs[0].activeSelf);
        UIPackSellArea area = pack.uiPackSellArea;
        Assert.True(area.isActiveAndEnabled);
        Assert.Equal(seller.weaponBuffs.Select(b => b.Price.ToString()), area.ItemList.Select(i => i.priceText.text));
        Assert.True(area.ItemList[0].highlightGO.activeSelf);

        // Confirming buys it: the price is paid, the chip merges into the same chip in the
        // player's slots (level 2) and its cell is left empty.
        Tap("UISubmit");
        Assert.Equal(100 - offer.Price, player.Coin);
        BuffAddWeaponBuff[] slots = player.GetBuffWeaponBuffs();
        Assert.Equal(offer.Key, slots[0].BuffKey);
        Assert.Equal(2, slots[0].Level);
        Assert.Null(slots[1]);
        Assert.Null(seller.weaponBuffs[0]);
        Assert.False(area.ItemList[0].icon.gameObject.activeSelf);
        Assert.False(area.ItemList[0].priceText.gameObject.activeSelf);

        // Cancel with nothing held closes the window and the game goes on.
        Tap("UICancel");
        Assert.Null(GameManager.GetManager<UIManager>().TopUI);
        Assert.False(tab.gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);
    }

    // ---------------------------------------------------------------------------------------------
    // Manage weapon-buff chips in the pack tab.

    [Fact]
    public void InThePackTabAChipIsMovedFromTheInventoryToAWeaponSlotWithTheUIActions()
    {
        PlayerObject player = StartRun();
        ClientManager.Instance.PutInInventory(new BuffAddWeaponBuff("weaponBuff_addForce", 1, -1));

        // Map opens the tab window on the pack tab, with the cursor on the player's first chip
        // slot; 4 of the 9 slots are owned, the others are locked.
        Tap("Map");
        UIPack pack = Object.FindObjectOfType<UIPack>();
        Assert.True(pack.isActiveAndEnabled);
        UIPackBuffSlot slots = pack.GetComponentInChildren<UIPackBuffSlot>();
        UIPackInventory inventory = pack.uiPackInventory;
        Assert.True(slots.ItemList[0].highlightGO.activeSelf);
        Assert.Equal(new[] { false, false, false, false, true, true, true, true, true }, slots.ItemList.Select(i => i.lockGO.activeSelf));
        Assert.Equal("0/4", slots.slotCountText.text);
        Assert.True(inventory.ItemList[0].icon.gameObject.activeSelf);
        Assert.Equal("Lv1", inventory.ItemList[0].levelText.text);
        Assert.Equal("1/32", inventory.countText.text);

        // Down twice: the first step stays in the slots, the second passes the locked row and
        // enters the inventory on its first cell. Submit picks the chip up (its cell fades).
        Push("UIVertical", -1);
        Assert.True(slots.ItemList[3].highlightGO.activeSelf);
        Push("UIVertical", -1);
        Assert.True(inventory.ItemList[0].highlightGO.activeSelf);
        Tap("UISubmit");
        Assert.True(pack.selectSign1P.gameObject.activeSelf);
        Assert.True(inventory.ItemList[0].icon.color.a < 1f);

        // Up goes back to the chip slots; Submit puts the chip on the slot under the cursor.
        Push("UIVertical", 1);
        int target = slots.ItemList.FindIndex(i => i.highlightGO.activeSelf);
        Assert.InRange(target, 0, 3);
        Tap("UISubmit");
        Assert.False(pack.selectSign1P.gameObject.activeSelf);
        Assert.Equal("weaponBuff_addForce", player.GetBuffWeaponBuffs()[target].BuffKey);
        Assert.Null(GameManager.GetManager<LogicManager>().GetInventory().buffs[0]);
        Assert.True(slots.ItemList[target].icon.gameObject.activeSelf);
        Assert.Equal("Lv1", slots.ItemList[target].levelText.text);
        Assert.Equal("1/4", slots.slotCountText.text);
        Assert.False(inventory.ItemList[0].icon.gameObject.activeSelf);
        Assert.Equal("0/32", inventory.countText.text);
        // A slotted chip works on the weapons the player holds.
        Assert.Single(player.CurrentWeapon.GetIncreaseWeaponBuffs());
    }

    // ---------------------------------------------------------------------------------------------
    // View run info.

    [Fact]
    public void TheInfoTabShowsBothPlayersCardsAndTheRunsCoresAndStars()
    {
        PlayerObject[] players = StartRun(2);
        EventDispatcher.Instance.Raise(new CoreDropEvent(3, players[0].transform.position));
        Assert.True(EngineHost.RunUntil(() => OnceData().core == 3, 4f, Frame));

        // Map opens the pack tab; the next-tab action goes on to the info tab.
        Tap("Map");
        UIPack pack = Object.FindObjectOfType<UIPack>();
        Push("UINext", 1);
        UIInfo info = Object.FindObjectOfType<UIInfo>();
        Assert.True(info.isActiveAndEnabled);
        Assert.False(pack.isActiveAndEnabled);

        // Two local players use the second layout: one card each, in player order.
        UIInfoPlayer[] cards = info.GetComponentsInChildren<UIInfoPlayer>();
        Assert.Equal(2, cards.Length);
        Assert.Equal("player_alpha_name", cards.Single(c => c.transform.parent.name == "PlayerOne").nameText.Term);
        Assert.Equal("player_ponpon_name", cards.Single(c => c.transform.parent.name == "PlayerTwo").nameText.Term);
        Assert.All(cards, c => Assert.Equal("Layout2P", c.transform.parent.parent.name));

        // The run's cores looted so far, no kills, no hard modes and so no stars.
        Assert.Equal("3", info.uiInfoGame.coreText.text);
        Assert.Equal("0", info.uiInfoGame.killText.text);
        Assert.True(info.uiInfoHardMode.emptySign.activeSelf);
        Assert.False(info.uiInfoStar.starGO.activeSelf);
    }

    // ---------------------------------------------------------------------------------------------
    // Rules the chip jobs rest on.

    [Fact]
    public void ChipsBelowLevelThreeMergeAndOthersTakeTheAskedOrFirstFreeSlot()
    {
        PlayerObject player = StartRun();
        Inventory inventory = GameManager.GetManager<LogicManager>().GetInventory();
        int levelUpAt = -1;
        inventory.OnWeaponBuffLevelUp += (buff, index) => levelUpAt = index;

        // Inventory.PutInBuff: an asked slot is used when it is free.
        inventory.PutInBuff(new BuffAddWeaponBuff("weaponBuff_addDamage", 1, -1), 5);
        Assert.Equal(5, inventory.buffs[5].Index);

        // The same chip below level 3 merges into the first match below level 3, whatever slot
        // is asked; the level-up names the slot of the merged chip.
        inventory.PutInBuff(new BuffAddWeaponBuff("weaponBuff_addDamage", 1, -1), 0);
        Assert.Equal(2, inventory.buffs[5].Level);
        Assert.Null(inventory.buffs[0]);
        Assert.Equal(5, levelUpAt);

        // A level-2 chip adds one level (3) and what is left of it (level 1) goes on: no match is
        // below 3 any more, so it takes the first free slot.
        inventory.PutInBuff(new BuffAddWeaponBuff("weaponBuff_addDamage", 2, -1));
        Assert.Equal(3, inventory.buffs[5].Level);
        Assert.Equal(1, inventory.buffs[0].Level);

        // A level-3 chip never merges, and an asked slot that is taken gives the first free one.
        inventory.PutInBuff(new BuffAddWeaponBuff("weaponBuff_addDamage", 3, -1), 5);
        Assert.Equal(3, inventory.buffs[1].Level);

        // When all 32 slots are full, a further chip is lost.
        while (inventory.buffs.Any(b => b == null))
        {
            inventory.PutInBuff(new BuffAddWeaponBuff("weaponBuff_addForce", 3, -1));
        }
        inventory.PutInBuff(new BuffAddWeaponBuff("weaponBuff_addRange", 1, -1));
        Assert.DoesNotContain(inventory.buffs, b => b.BuffKey == "weaponBuff_addRange");

        // A player's chip slots follow the same rule, and a chip that finds them all taken goes
        // to the shared inventory.
        inventory.Reset();
        for (int i = 0; i < 4; i++)
        {
            player.LootBuffWeaponBuff(new BuffAddWeaponBuff("weaponBuff_addForce", 3, -1));
        }
        player.LootBuffWeaponBuff(new BuffAddWeaponBuff("weaponBuff_addRange", 3, -1));
        Assert.All(player.GetBuffWeaponBuffs(), b => Assert.Equal("weaponBuff_addForce", b.BuffKey));
        Assert.Equal("weaponBuff_addRange", inventory.buffs[0].BuffKey);
    }

    [Fact]
    public void TheWalletShootsGoldForTenCoinsWhenRichSilverForOneAndSlowerWhenBroke()
    {
        PlayerObject player = StartRun();
        // The wallet (row 1006) comes as a chest's extra weapon, which is always the one made
        // while the compendium has not unlocked it.
        GameObject walletGO = GameManager.GetManager<LootManager>().GenerateWeaponLoot(0, 0, 1006);
        Place(walletGO, player, 0.8f);
        Press();
        Wallet wallet = walletGO.GetComponent<Wallet>();
        Assert.Same(wallet, player.CurrentWeapon);
        BulletCoin coinPrefab = wallet.damageEntity1.GetComponent<BulletCoin>();

        // Wallet.cs:43: gold comes with chance coins/500 and needs more than 10 coins; it costs 10,
        // a silver shot costs 1. 600 coins always shoot gold.
        player.Coin = 600;
        Shoot();
        Assert.Equal(590, player.Coin);
        Assert.Same(coinPrefab.goldSprite, Object.FindObjectsOfType<BulletCoin>().Single().spriteRenderer.sprite);

        // 10 coins are not more than 10: silver.
        EngineHost.Run(0.5f, Frame);
        player.Coin = 10;
        Shoot();
        Assert.Equal(9, player.Coin);
        Assert.Same(coinPrefab.sliverSprite, Object.FindObjectsOfType<BulletCoin>().Single().spriteRenderer.sprite);

        // Out of coins it shoots plain pellets, every 0.5 s, for free.
        EngineHost.Run(0.5f, Frame);
        player.Coin = 0;
        Shoot();
        Assert.Equal(0, player.Coin);
        Assert.Same(wallet.damageEntity2, wallet.damageEntity);
        Assert.Equal(0.5f, wallet.AttackInterval);
    }

    // ---------------------------------------------------------------------------------------------
    // Helpers

    /// <summary>
    /// A prepared solo (or two-player) run, as the Basement leaves it after character selection:
    /// the Rewired input manager Splash makes, the solo Mirror host, player_alpha (and ponpon) made
    /// and LogicManager.PrepairGame run.
    /// </summary>
    static PlayerObject StartRun()
    {
        return StartRun(1)[0];
    }

    static PlayerObject[] StartRun(int count)
    {
        TestGame.Reset();
        Object.DontDestroyOnLoad(Object.Instantiate(Resources.Load<GameObject>("InputManager")));
        LogicManager logic = GameManager.GetManager<LogicManager>();
        NetworkManager.singleton.StartHost();
        Assert.True(EngineHost.RunUntil(() => ClientManager.Instance != null && JRNetworkManager.Instance.IsClientsReady, 2f, Frame));
        Character[] characters = { Character.player_alpha, Character.player_ponpon };
        PlayerObject[] players = new PlayerObject[count];
        for (int i = 0; i < count; i++)
        {
            players[i] = logic.CreatePlayer(i, characters[i], null, new Vector3(0, -6 * i, 0)).GetComponent<PlayerObject>();
        }
        logic.PrepairGame();
        EngineHost.Run(0.2f, Frame);
        return players;
    }

    /// <summary>
    /// Puts loot on the ground to the right of the player and lets the interaction find it.
    /// </summary>
    static GameObject Place(GameObject go, PlayerObject player, float dx)
    {
        go.transform.position = player.transform.position + new Vector3(dx, 0, 0);
        EngineHost.Run(0.2f, Frame);
        return go;
    }

    /// <summary>
    /// Presses player 1's Interaction button, holds it, and releases it.
    /// </summary>
    static void Press(float hold = 0.1f)
    {
        Tap("Interaction", hold);
    }

    /// <summary>
    /// A room scene's weapon shop with its stands (five unless given) in a row, as the scene holds
    /// it, and the items it put on sale once the clients were ready.
    /// </summary>
    static SaleItem[] MakeWeaponShop<T>(Vector3 pos, int slots = 5) where T : ShopBase
    {
        T shop = SceneObject<T>(typeof(T).Name, pos, s =>
        {
            s.isShowSoldOutSign = true;
            s.saleSlot = Stands(s, slots);
        });
        EngineHost.Run(0.3f, Frame);
        return shop.saleSlot.Select(s => s.GetComponentInChildren<SaleItem>()).ToArray();
    }

    /// <summary>A shop's stands in a row under it, 2.5 apart, each showing its item above it.</summary>
    static GameObject[] Stands(Component shop, int count)
    {
        return Enumerable.Range(0, count).Select(i =>
        {
            CenterShow stand = Child(shop, "Slot" + i, new Vector3(2.5f * i, 0, 0)).AddComponent<CenterShow>();
            stand.showPosition = new Vector3(0, 0.5f, 0);
            return stand.gameObject;
        }).ToArray();
    }

    /// <summary>
    /// A scene object: made inactive, given its fields, then enabled and spawned by the server, as
    /// a scene load does.
    /// </summary>
    static T SceneObject<T>(string name, Vector3 pos, Action<T> setup) where T : Component
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        go.transform.position = pos;
        go.AddComponent<NetworkIdentity>();
        T component = go.AddComponent<T>();
        setup(component);
        go.SetActive(true);
        NetworkServer.Spawn(go);
        EngineHost.Run(0.2f, Frame);
        return component;
    }

    static GameObject Child(Component parent, string name, Vector3 localPos)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = localPos;
        return go;
    }

    /// <summary>
    /// The random chest's outcomes in the order its code numbers them, as the scene names them;
    /// losing the map, a level reset, a hard mode, a new weapon, two max HP, the boss room and a
    /// starless weapon are the bad ones.
    /// </summary>
    static readonly string[] RandomChestTerms =
    {
        "randomChest_healHp", "randomChest_healShield", "randomChest_core", "randomChest_showMap",
        "randomChest_lostMap", "randomChest_resetLevel", "randomChest_hardMode", "randomChest_coin",
        "randomChest_shopFree", "randomChest_boxes", "randomChest_newWeapon", "randomChest_loseHpMax",
        "randomChest_bossRoom", "randomChest_discount", "randomChest_threeStars", "randomChest_noStar",
    };
    static readonly int[] BadRandomChestOutcomes = { 4, 5, 6, 10, 11, 12, 15 };

    /// <summary>
    /// A room scene's random chest: its outcome list with even rates, its three cards and the
    /// result card above it, the box and smoke it spreads for the box outcome.
    /// </summary>
    static TreasureChestRandom MakeRandomChest(Vector3 pos)
    {
        return SceneObject<TreasureChestRandom>("TreasureChestRandom", pos, c =>
        {
            c.gameObject.AddComponent<SpriteRenderer>();
            c.gameObject.AddComponent<Animator>();
            c.container = Child(c, "Show", new Vector3(0, 0.6f, 0)).AddComponent<CenterShow>();
            c.states = RandomChestTerms.Select((term, i) => new RandomState
            {
                term = term,
                rate = 1,
                icon = Resources.Load<Sprite>("Textures/RandomChest/" + term),
                isBad = BadRandomChestOutcomes.Contains(i),
            }).ToList();
            c.boxCards = Enumerable.Range(0, 3).Select(i => Card(c, "Card" + i, new Vector3(2 * i - 2, 2, 0))).ToArray();
            c.resultCard = Card(c, "Result", new Vector3(0, 2, 0));
            c.goodFrame = Resources.Load<Sprite>("Textures/RandomChest/goodFrame");
            c.badFrame = Resources.Load<Sprite>("Textures/RandomChest/badFrame");
            c.boxPrefab = Resources.Load<GameObject>("Prefab/Box");
            c.boxSmoke = Resources.Load<GameObject>("FX_SmokeS");
        });
    }

    /// <summary>
    /// The room's floor, where enemies may spawn: a Terrain-tagged tilemap filled 60 × 60 around
    /// the origin.
    /// </summary>
    static void MakeFloor()
    {
        GameObject map = new GameObject("Map");
        map.tag = "Terrain";
        Tilemap tilemap = Child(map.transform, "Floor", Vector3.zero).AddComponent<Tilemap>();
        typeof(Tilemap).GetField("m_Origin", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(tilemap, new Vector3Int(-30, -30, 0));
        typeof(Tilemap).GetField("m_Size", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(tilemap, new Vector3Int(60, 60, 1));
    }

    static BoxCard Card(Component chest, string name, Vector3 localPos)
    {
        GameObject card = Child(chest, name, localPos);
        GameObject text = Child(card.transform, "Text", Vector3.zero);
        text.AddComponent<Text>();
        return new BoxCard
        {
            card = card,
            localizeText = text.AddComponent<I2.Loc.Localize>(),
            resultIcon = Child(card.transform, "Icon", Vector3.zero).AddComponent<SpriteRenderer>(),
            boxFrame = Child(card.transform, "Frame", Vector3.zero).AddComponent<SpriteRenderer>(),
        };
    }

    /// <summary>
    /// Moves the player just below something to interact with, so that it is the nearest.
    /// </summary>
    static void Stand(PlayerObject player, Component target)
    {
        player.transform.position = target.transform.position + new Vector3(0, -0.5f, 0);
        EngineHost.Run(0.2f, Frame);
    }

    /// <summary>
    /// The number shown on the open world panel of that kind (price panels).
    /// </summary>
    static string PanelText(string key)
    {
        GameObject panel = Object.FindObjectsOfType<Canvas>().Select(c => c.gameObject).Last(g => g.name == key && g.activeInHierarchy);
        return panel.GetComponentInChildren<Text>().text;
    }

    /// <summary>
    /// A short press of Attack: one shot.
    /// </summary>
    static void Shoot()
    {
        EngineHost.MousePosition = Camera.main.WorldToScreenPoint(new Vector3(8, 8, 0));
        EngineHost.SetButton(0, "Attack", true);
        EngineHost.Run(0.1f, Frame);
        EngineHost.SetButton(0, "Attack", false);
        EngineHost.Run(0.3f, Frame);
    }

    /// <summary>
    /// Presses a button of player 1 (Rewired player 0), holds it, and releases it.
    /// </summary>
    static void Tap(string action, float hold = 0.1f)
    {
        EngineHost.SetButton(0, action, true);
        EngineHost.Run(hold, Frame);
        EngineHost.SetButton(0, action, false);
        EngineHost.Run(0.3f, Frame);
    }

    /// <summary>
    /// Pushes a UI axis of player 1 for a moment: one step of the cursor.
    /// </summary>
    static void Push(string action, float value)
    {
        EngineHost.SetAxis(0, action, value);
        EngineHost.Run(0.05f, Frame);
        EngineHost.SetAxis(0, action, 0);
        EngineHost.Run(0.25f, Frame);
    }

    static int ActiveCoins(string prefab)
    {
        return Coin.CoinList.Count(c => c.gameObject.activeInHierarchy && c.name.StartsWith(prefab));
    }

    static int ActiveCores()
    {
        return Object.FindObjectsOfType<BossCore>().Count(c => c.gameObject.activeInHierarchy);
    }

    static (float time, int kill, int gold, int core) OnceData()
    {
        float time = 0;
        int kill = 0, gold = 0, core = 0;
        GameManager.GetManager<StatisticManager>().GetOnceData(ref time, ref kill, ref gold, ref core);
        return (time, kill, gold, core);
    }
}
