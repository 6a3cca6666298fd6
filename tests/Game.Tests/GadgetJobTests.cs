using System;
using System.Linq;
using System.Reflection;
using Mirror;
using NorbeVex;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;
using static FightJobTests;

/// <summary>
/// The gadget: each character presses MainSkill in a started run and the gadget does what its
/// code states, then waits for its cooldown. Behavior Designer trees are content and are not
/// written, so summoned creatures do not pick targets or attack; the Spine stand-in fires no
/// animation events, so what an event starts (Ponpon's fist) is called as its handler would.
/// </summary>
public class GadgetJobTests
{
    const float Frame = 1f / 30f;

    [Theory]
    [InlineData(Character.player_alpha, typeof(BBShooter))]
    [InlineData(Character.player_tokoroa, typeof(TokoroaReflectionObject))]
    public void ASummonStandsBesideItsMasterForTheGadgetsTimeThenGoes(Character character, Type summonType)
    {
        PlayerObject player = StartRun(character);

        Press(0, "MainSkill");
        CreatureObject summon = UnityEngine.Object.FindObjectsOfType<CreatureObject>().Single(c => c.GetType() == summonType);
        Assert.True(summon.isAlive);
        Assert.Equal(Faction.Player, summon.Faction);
        Assert.Same(player, summon.GetComponent<PetObjectAddon>().master);
        Assert.True(Vector3.Distance(player.transform.position, summon.transform.position) < 1.5f);
        Assert.False(player.currentSkill.CanUse());

        // Both last the gadget's activeDuration (8 s).
        EngineHost.Run(7.5f, Frame);
        Assert.True(summon.isAlive);
        EngineHost.Run(1f, Frame);
        Assert.False(summon.isAlive);
    }

    [Fact]
    public void PonponsFistStunsAndHurtsEnemiesInRange()
    {
        PlayerObject player = StartRun(Character.player_ponpon);
        CreatureObject near = Enemy(new Vector2(3, 0));
        CreatureObject far = Enemy(new Vector2(8, 0));

        // The button plays the fist animation; the item itself is used on its "PonponFist" event.
        Press(0, "MainSkill");
        Assert.Equal("PonponFist", player.GetComponent<Spine.Unity.SkeletonAnimation>().state.GetCurrent(0).Animation.Name);
        Assert.True(player.currentSkill.CanUse());
        player.currentSkill.Active(player, null);
        EngineHost.Step(Frame);

        // Within range 5: 20 damage from the explosion and a 3 s stun; farther away, nothing.
        Assert.Equal(40f, near.CurrentHp);
        Assert.True(near.isStun);
        Assert.Equal(60f, far.CurrentHp);
        Assert.False(far.isStun);
        Assert.False(player.currentSkill.CanUse());
        EngineHost.Run(3.2f, Frame);
        Assert.False(near.isStun);
    }

    [Fact]
    public void AppleMansHealingAreaHealsWhoStandsInIt()
    {
        PlayerObject player = StartRun(Character.player_appleMan);
        Hurt(player, 3, Faction.Monster);
        Assert.Equal(1f, player.CurrentHp);

        // Heal 1 a second for 3 s; the tick on the first frame comes before anyone has entered.
        EngineHost.Run(2f, Frame);
        Press(0, "MainSkill");
        EngineHost.Run(3.2f, Frame);
        Assert.Equal(3f, player.CurrentHp);
        Assert.False(FindActive("AreaHeal("));
        Assert.False(player.currentSkill.CanUse());
    }

    [Fact]
    public void BoborotsShieldStopsBulletsUntilItsHpRunsOut()
    {
        PlayerObject player = StartRun(Character.player_boborot);
        float hp = player.CurrentHp;
        Press(0, "MainSkill");
        var shield = UnityEngine.Object.FindObjectsOfType<BoborotShieldDamage>().Single();
        Assert.False(player.currentSkill.CanUse());

        // A shield of 10 hp stops a 4 damage bullet with 6 left, and breaks on the next 6.
        Bullet first = Shoot(4);
        EngineHost.Run(0.5f, Frame);
        Assert.False(first.gameObject.activeSelf);
        Assert.True(shield.gameObject.activeSelf);
        Shoot(6);
        EngineHost.Run(0.5f, Frame);
        Assert.False(shield.gameObject.activeSelf);
        Assert.Equal(hp, player.CurrentHp);

        // With the shield gone the next bullet reaches Boborot.
        Shoot(1);
        EngineHost.Run(0.5f, Frame);
        Assert.True(player.CurrentHp < hp);
    }

    [Fact]
    public void EmysBulletsHomeInWhileHerTrackerLasts()
    {
        PlayerObject player = StartRun(Character.player_emy);
        CreatureObject enemy = Enemy(new Vector2(5, 2));

        Press(0, "MainSkill");
        Assert.True(FindActive("FX_EmyTrack"));
        // Aimed straight right, past the enemy; the bullet turns to it.
        EngineHost.MousePosition = Camera.main.WorldToScreenPoint(new Vector3(10, 0.4f, 0));
        Click(0, "Attack");
        EngineHost.Run(1f, Frame);
        Assert.True(enemy.CurrentHp < 60f);

        EngineHost.Run(6f, Frame);
        Assert.False(player.ContainBuff<BuffSetupWeaponAutoTrack>());
        Assert.False(FindActive("FX_EmyTrack"));
    }

    [Fact]
    public void HuntersHoundGetsACopyForAWhile()
    {
        PlayerObject player = StartRun(Character.player_hunter);
        Assert.Single(Hounds());

        Press(0, "MainSkill");
        EngineHost.Run(0.3f, Frame);
        Assert.Equal(2, Hounds().Length);
        Assert.All(Hounds(), h => Assert.Same(player, h.GetComponent<PetObjectFollowAddon>().master));
        Assert.False(player.currentSkill.CanUse());

        // The copy goes when the 8 s buff ends; the hound stays.
        EngineHost.Run(8f, Frame);
        Assert.Single(Hounds());
    }

    [Fact]
    public void LilysSecondGunTakesHerOtherWeaponAndHerTalentLeavesFire()
    {
        TestGame.Reset();
        GameManager.GetManager<DataManager>().UpgradeTalent("player_lily");
        var lily = (LilyPlayerObject)StartRun(Character.player_lily, reset: false);
        Weapon pistol = lily.CurrentWeapon;
        PickUpWeapon(lily, 1002);
        Weapon smg = lily.CurrentWeapon;

        // The companion holds the weapon not in hand; switching is blocked meanwhile.
        Press(0, "MainSkill");
        Assert.Same(lily.secondOneHand, pistol.transform.parent);
        Press(0, "Switch");
        Assert.Same(smg, lily.CurrentWeapon);
        Assert.False(lily.currentSkill.CanUse());

        // Both fire together.
        Click(0, "Attack");
        Assert.True(((RangedWeapon)smg).bulletRemains < ((RangedWeapon)smg).MagazineCapacity);
        Assert.True(((RangedWeapon)pistol).bulletRemains < ((RangedWeapon)pistol).MagazineCapacity);

        // Talent 1 drops a flame every 2 units walked.
        Hold(0, "Horizontal", 1f);
        Assert.True(FindActive("FlamePoolPlayer"));

        // After 8 s the pistol comes back to her own hand.
        EngineHost.Run(7f, Frame);
        Assert.Same(lily.transform.Find("OneHand"), pistol.transform.parent);
    }

    [Fact]
    public void MiraiRidesHerRobotAndClimbsOutWithPartOfTheCooldownBack()
    {
        var mirai = StartRun(Character.player_mirai);
        float hp = mirai.CurrentHp;

        Press(0, "MainSkill");
        Assert.True(mirai.IsRobotDriver);
        RobotObject robot = mirai.robotObject;
        Assert.Equal(3f, robot.currentHp);
        Assert.True(mirai.ContainBuff<BuffAddWeaponAttackRate>());

        // The robot moves at 4.5 a second and takes the hits.
        float x = mirai.transform.position.x;
        Hold(0, "Horizontal", 1f);
        Assert.InRange(mirai.transform.position.x - x, 4.2f, 4.8f);
        Hurt(mirai, 1, Faction.Monster);
        Assert.Equal(2f, robot.currentHp);
        Assert.Equal(hp, mirai.CurrentHp);

        // The cooldown waits while she drives; climbing out gives back a share of it equal to the
        // robot's HP ratio (2/3 of 30 s).
        Press(0, "MainSkill");
        EngineHost.Step(Frame);
        Assert.False(mirai.IsRobotDriver);
        Assert.False(mirai.ContainBuff<BuffAddWeaponAttackRate>());
        Assert.True(robot == null);
        Assert.Equal(20f, mirai.currentSkill.timer, 0);
    }

    [Fact]
    public void MiraisRobotBreaksAtZeroHpAndDropsHerOut()
    {
        var mirai = StartRun(Character.player_mirai);
        float hp = mirai.CurrentHp;
        Press(0, "MainSkill");
        RobotObject robot = mirai.robotObject;
        // Nothing hurts her while she climbs in.
        EngineHost.Run(0.2f, Frame);

        Hurt(mirai, 3, Faction.Monster);
        EngineHost.Step(Frame);
        Assert.False(mirai.IsRobotDriver);
        Assert.True(robot == null);
        Assert.Equal(hp, mirai.CurrentHp);
        Assert.False(mirai.ContainBuff<BuffAddWeaponAttackRate>());
    }

    [Fact]
    public void PandaasKongfuRageStrikesWithoutBeingHurt()
    {
        var pandaa = (PandaaPlayerObject)StartRun(Character.player_pandaa);
        CreatureObject enemy = Enemy(new Vector2(1, 0));

        Press(0, "MainSkill");
        Assert.True(pandaa.IsRage);
        Assert.False(pandaa.CanHurt);
        Assert.False(pandaa.currentSkill.CanUse());

        // A rage strike deals 10 to 14. Strikes come more than 0.4 s apart, the first counted from
        // the start of time.
        EngineHost.Run(0.4f, Frame);
        Click(0, "Attack");
        Assert.InRange(60f - enemy.CurrentHp, 10f, 14f);

        EngineHost.Run(6.5f, Frame);
        Assert.False(pandaa.IsRage);

        // A max-HP boost taken as bamboo leaves the panda's own max HP as it was.
        float pandaMax = pandaa.HpMax;
        pandaa.AddBuff(new BuffBamboo());
        pandaa.AddBuff(new BuffHpUp());
        pandaa.RemoveBuff<BuffBamboo>();
        Assert.Equal(pandaMax, pandaa.HpMax);
    }

    // ---------------------------------------------------------------- harness

    /// <summary>A host with one player of the character, in a started run on a floor.</summary>
    static PlayerObject StartRun(Character character, bool reset = true)
    {
        if (reset)
            TestGame.Reset();
        UnityEngine.Object.DontDestroyOnLoad(UnityEngine.Object.Instantiate(Resources.Load<GameObject>("InputManager")));
        UnityEngine.Object.DontDestroyOnLoad(UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UI/EventSystem")));
        var logic = GameManager.GetManager<LogicManager>();
        NetworkManager.singleton.maxConnections = 1;
        NetworkManager.singleton.StartHost();
        Assert.True(EngineHost.RunUntil(() => ClientManager.Instance != null, 1f));

        var map = new GameObject("Map");
        map.tag = "Terrain";
        var floor = new GameObject("Floor");
        floor.transform.SetParent(map.transform);
        var tilemap = floor.AddComponent<Tilemap>();
        typeof(Tilemap).GetField("m_Origin", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(tilemap, new Vector3Int(-30, -30, 0));
        typeof(Tilemap).GetField("m_Size", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(tilemap, new Vector3Int(60, 60, 1));

        var player = logic.CreatePlayer(0, character).GetComponent<PlayerObject>();
        logic.StartGame();
        EngineHost.Step(Frame);
        Assert.True(player.currentSkill.CanUse());
        return player;
    }

    static CreatureObject Enemy(Vector2 position)
    {
        return EnemySpawn.CreateEnemy(EnemyType.Whatmelon, position, false, false).GetComponent<CreatureObject>();
    }

    static HoundPet[] Hounds()
    {
        return UnityEngine.Object.FindObjectsOfType<HoundPet>().Where(h => h.gameObject.activeInHierarchy).ToArray();
    }

    /// <summary>An enemy bullet flying left at the player's centre from 4 units to the right.</summary>
    static Bullet Shoot(float damage)
    {
        var bullet = PoolManager.SharedInstance.GetEntity(Resources.Load<GameObject>("Enemy/Bullet/BulletEnemy")).GetComponent<Bullet>();
        bullet.transform.position = new Vector3(4, 0.4f, 0);
        bullet.transform.rotation = Quaternion.Euler(0, 0, 180);
        NetworkServer.Spawn(bullet.gameObject);
        bullet.Init(-1, Faction.Monster, damage);
        bullet.Setup(10, 8);
        return bullet;
    }
}
