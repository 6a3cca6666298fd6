using Mirror;
using NorbeVex;
using UnityEngine;
using Xunit;

public class CombatTests
{
    [Fact]
    public void GetManagerBootsTheManagersAndLoadsTheConfigTables()
    {
        TestGame.Reset();
        DataManager data = GameManager.GetManager<DataManager>();

        WeaponDefine pistol = data.GetWeaponDefine("weapon_pistol");
        Assert.Equal(1001, pistol.ID);
        // Each star rate adds 10% of the table damage: 10 at rate 2 gives 12.
        Assert.Equal(12f, data.GetWeaponDamageByKey("weapon_pistol", 2), 3);
        EnemyDefine towser = data.config.GetEnemyByKey("monster_melonTowser");
        Assert.Equal(EnemyCategory.Boss, towser.EnemyCategory);
        Assert.Equal(3, data.GetCreatureUnlockNeedCount("monster_melonTowser"));
        Assert.Equal(20, data.GetCreatureUnlockNeedCount("monster_whatmelon"));
        Assert.Equal(0, data.GetPlayerDefineByCharacter(Character.player_alpha).UnlockPrice);

        // Every row's prefab carries the row's key; a weapon's damage is the table's at its star rate.
        foreach (WeaponDefine row in data.config.Weapon)
        {
            Weapon weapon = data.GetPrefabByID(row.ID).GetComponent<Weapon>();
            Assert.Equal(row.Key, weapon.keyName);
            Assert.Equal(data.GetWeaponDamageByKey(row.Key, weapon.StarRate), weapon.damage, 3);
        }
        foreach (EnemyDefine row in data.config.Enemy)
            Assert.Equal(row.Key, data.GetPrefabByKey(row.Key).GetComponent<CreatureObject>().key);
        foreach (ItemDefine row in data.config.Item)
            Assert.Equal(row.ID, data.GetPrefabByID(row.ID).GetComponent<Item>().id);
    }

    [Fact]
    public void BulletsHitThroughTheHitboxShieldFirstAndEndOnTheHitUnlessPenetrating()
    {
        TestGame.Reset();
        DataManager data = GameManager.GetManager<DataManager>();
        NetworkManager.singleton.StartHost();
        Assert.True(EngineHost.RunUntil(() => ClientManager.Instance != null, 1f));

        CreatureObject near = SpawnEnemy(data, "monster_whatmelon", new Vector3(3, 0));
        CreatureObject far = SpawnEnemy(data, "monster_whatmelon", new Vector3(6, 0));
        Assert.Equal(60f, near.CurrentHp);
        near.CurrentShield = 4;

        var emitter = new GameObject("Emitter").AddComponent<BulletEmitter>();
        emitter.transform.position = new Vector3(0, 0.5f);
        emitter.damageEntity = Resources.Load<GameObject>("Weapon/Bullet/BulletNormal");
        emitter.damage = 10;
        emitter.speed = 20;
        emitter.range = 10;
        emitter.Init(-1, Faction.Player);

        // The shield absorbs first: 10 damage on a 4 shield leaves shield 0 and 6 to HP, and the
        // bullet ends on the hit, so the creature behind is untouched.
        emitter.Emit(Vector2.right);
        Bullet bullet = Object.FindObjectOfType<Bullet>();
        Assert.True(EngineHost.RunUntil(() => !bullet.gameObject.activeSelf, 1f));
        Assert.Equal(0f, near.CurrentShield);
        Assert.Equal(54f, near.CurrentHp);
        Assert.Equal(60f, far.CurrentHp);
        Assert.InRange(bullet.transform.position.x, 2f, 3.5f);

        // A penetrating bullet flies on through both and ends at its range.
        emitter.isPenetration = true;
        emitter.Emit(Vector2.right);
        bullet = Object.FindObjectOfType<Bullet>();
        Assert.True(EngineHost.RunUntil(() => bullet.transform.position.x > 7f, 1f));
        Assert.True(bullet.gameObject.activeSelf);
        Assert.Equal(44f, near.CurrentHp);
        Assert.Equal(50f, far.CurrentHp);
        Assert.True(EngineHost.RunUntil(() => !bullet.gameObject.activeSelf, 1f));
        Assert.InRange(bullet.transform.position.x, 10f, 10.5f);

        // With its trigger hitbox off (dodging), a creature is not hit through its solid body.
        far.transform.Find("Hitbox").GetComponent<Collider2D>().enabled = false;
        emitter.Emit(Vector2.right);
        Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<Bullet>() == null, 1f));
        Assert.Equal(34f, near.CurrentHp);
        Assert.Equal(50f, far.CurrentHp);
    }

    /// <summary>
    /// Spawns a config enemy as EnemySpawn.CreateEnemy does (pool, network spawn, table HP, Init),
    /// without its check for a map.
    /// </summary>
    static CreatureObject SpawnEnemy(DataManager data, string key, Vector3 position)
    {
        GameObject enemy = PoolManager.SharedInstance.GetEntity(data.GetPrefabByKey(key), 1);
        enemy.transform.position = position;
        NetworkServer.Spawn(enemy);
        var creature = enemy.GetComponent<CreatureObject>();
        creature.HpMax = data.config.GetEnemyByKey(key).HP;
        creature.Init();
        return creature;
    }
}
