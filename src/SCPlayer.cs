/*
 * Ties a player slot together: its input id, chosen character, spawned PlayerObject and network
 * connection. It also moves that player's state between scenes as JSON. Setup wires up the
 * server's connection 0 locally through SetupPlayer, which hooks up input, camera, HUD and aim UI,
 * and asks ClientManager to do the same for any other connection. Serialize writes resident buffs,
 * weapons, pets, monuments, robot, health, coin and skill cooldown. Deserialize creates a new
 * player through LogicManager, strips the defaults it was created with and rebuilds them from that
 * JSON.
 */
using System;
using DG.Tweening;
using Mirror;
using Pathfinding;
using Rewired;
using SimpleJSON;
using NorbeVex;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public class SCPlayer
{
    public int playerId;
    /// <summary>
    /// Looked up from ReInput on every access rather than cached.
    /// </summary>
    public Rewired.Player Input => ReInput.players.GetPlayer(playerId);

    public NorbeVex.Character character;
    public PlayerObject creature;

    public NetworkConnection con;

    public SCPlayer(int playerIndex, NorbeVex.Character character, PlayerObject creature, NetworkConnection con = null)
    {
        this.playerId = playerIndex;
        this.character = character;
        this.creature = creature;

        // With no connection given, the server's connection 0 is used, and con stays null if the
        // server has none.
        if (con == null && NetworkServer.connections.Count > 0)
            con = NetworkServer.connections[0];
        
        this.con = con;
    }

    public void Setup()
    {
        // Connection 0 is set up here with playerId as both UI and controller index, while other
        // connections get a target call with 0 for both.
        if (this.con == NetworkServer.connections[0])
        {
            SetupPlayer(creature.gameObject, character, playerId, playerId);
        }
        else
        {
            ClientManager.Instance.TargetSetupPlayer(con, creature.gameObject, character, 0, 0);
        }
    }

    public static void SetupPlayer(GameObject playerGO, NorbeVex.Character character, int uiIndex, int controllerIndex)
    {
        playerGO.AddComponent<PlayerOutMapCheck>();

        PlayerObject creature = playerGO.GetComponent<PlayerObject>();

        // The client-wide current player and character are overwritten, so the last SetupPlayer
        // call wins.
        ClientManager.Instance.player = creature;
        ClientManager.Instance.character = character;

        // 设置控制器
        creature.gameObject.GetComponent<PlayerController>().Setup(ReInput.players.GetPlayer(controllerIndex));

        // 设置相机
        CameraController.Main.AddTarget(creature.transform, 1, 4);

        // Camera follow is removed on death and re-added on revival with the same parameters used
        // above.
        creature.OnDead += () => { CameraController.Main.RemoveTarget(creature.transform); };
        creature.OnRevice += () => { CameraController.Main.AddTarget(creature.transform, 1, 4); };

        // 设置UI
        var uiPlrGo = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(uiIndex == 0 ? "UI/UIPlayerHUD" : "UI/UIPlayerHUD_2P"));
        UnityEngine.Object.DontDestroyOnLoad(uiPlrGo);
        uiPlrGo.GetComponent<UIPlayerHUD>().Setup(creature);

        GameObject aimGO = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UI/GunAim"));
        UnityEngine.Object.DontDestroyOnLoad(aimGO);
        aimGO.GetComponent<GunAim>().Setup(creature);
    }

    public void DestroyCreature()
    {
        if (creature == null) return;
        // Unspawned on the server before the local destroy, so clients are told to drop the
        // networked object.
        NetworkServer.UnSpawn(creature.gameObject);
        GameObject.Destroy(creature.gameObject);
    }

    public JSONNode Serialize()
    {
        var json = new JSONObject();

        json["PlayerId"] = playerId;
        json["CharacterId"] = (int)character;

        var player = creature;
        
        var buffArrayJson = new JSONArray();
        // Only ResidentBuff instances are saved, and all other buffs are left out.
        for (int i = 0; i < player.buffList.Count; i++)
        {
            if (player.buffList[i] is ResidentBuff)
                buffArrayJson.Add(player.buffList[i].Serialize());
        }

        json["BuffArray"] = buffArrayJson;

        var weaponArrayJson = new JSONArray();
        // Weapons are written from the end of weaponList to its start, and Deserialize re-adds
        // them in that written order.
        for (int i = player.weaponList.Count - 1; i >= 0; i--)
        {
            weaponArrayJson.Add(player.weaponList[i].Serialize());
        }

        json["WeaponArray"] = weaponArrayJson;

        var petArrayJson = new JSONArray();
        for (int i = 0; i < player.petList.Count; i++)
        {
            // Pets are saved by prefab key only, and Deserialize looks that key up through
            // DataManager.
            petArrayJson.Add(player.petList[i].key);
        }

        json["PetArray"] = petArrayJson;

        var monumentArrayJson = new JSONArray();
        for (int i = 0; i < player.monumentList.Count; i++)
        {
            monumentArrayJson.Add(player.monumentList[i]);
        }
        json["MonumentArray"] = monumentArrayJson;

        json["IsRobotDriver"] = player.IsRobotDriver;
        if(player.robotObject != null)
            json["RobotObject"] = player.robotObject.Serialize();

        var logicManager = GameManager.GetManager<LogicManager>();

        // In heart mode the written maximum is doubled, so HpMax 5 is saved as 10, and Deserialize
        // assigns that 10 directly.
        json["HpMax"] = (logicManager.IsHeartMode() ? 2 : 1) * player.HpMax;
        json["CurrentHp"] = player.CurrentHp;
        json["CurrentShield"] = player.CurrentShield;
        json["CurrentCoin"] = player.Coin;
        json["SkillCD"] = player.currentSkill.timer;
        json["WeaponBuffCountMax"] = player.weaponBuffCountMax;


        return json;
    }

    public static GameObject Deserialize(JSONNode playerJson)
    {
        var dataManager = GameManager.GetManager<DataManager>();
        var logicManager = GameManager.GetManager<LogicManager>();

        var playerId = playerJson["PlayerId"].AsInt;
        // Every controller is given to this player's Rewired slot before the character is created.
        GlobalFunction.AddAllControllerToPlayer(ReInput.players.GetPlayer(playerId));

        var characterId = (NorbeVex.Character)((int)playerJson["CharacterId"]);

        var player = logicManager.CreatePlayer(playerId,characterId).GetComponent<PlayerObject>();
        
        // Resident buffs the new player starts with are removed before the saved ones are added,
        // walking backwards so removals don't skip entries.
        for (int i = player.buffList.Count - 1; i >= 0; i--)
        {
            if (player.buffList[i] is ResidentBuff)
            {
                player.RemoveBuff(player.buffList[i]);
            }
        }

        foreach (var buff in playerJson["BuffArray"].Values)
        {
            player.AddBuff(Buff.Deserialize(buff));
        }

        // The default weapons' objects are destroyed and the list cleared before the saved weapons
        // are added.
        foreach (var weapon in player.weaponList)
        {
            UnityEngine.Object.Destroy(weapon.gameObject);
        }

        player.weaponList.Clear();

        foreach (var weapon in playerJson["WeaponArray"].Values)
        {
            player.AddWeapon(Weapon.Deserialize(weapon.AsObject));
        }

        // 删除player身上所有的宠物
        // 添加所有宠物
        foreach (var pet in player.petList.ToArray())
        {
            // The loop runs over a copy made by ToArray, so RemovePet can change petList during
            // iteration.
            player.RemovePet(pet.gameObject);
        }

        foreach (var pet in playerJson["PetArray"].Values)
        {
            // Each saved pet is taken from the pool by its prefab key and network-spawned before
            // being attached.
            var go = PoolManager.SharedInstance.TakeOutEntity(dataManager.GetPrefabByKey(pet), 1);
            NetworkServer.Spawn(go);
            player.AddPet(go);
        }

        foreach (var monument in playerJson["MonumentArray"].Values)
        {
            player.monumentList.Add((int)monument);
        }

        player.IsRobotDriver = playerJson["IsRobotDriver"];

        // A saved robot is rebuilt, hidden, parented under the player, and its body form is
        // applied to the player.
        if (player.IsRobotDriver)
        {
            var robot = RobotObject.Deserialize(playerJson["RobotObject"]);
            robot.driver = player;
            robot.gameObject.SetActive(false);
            robot.transform.SetParent(player.transform);
            player.robotObject = robot;
            player.SetBodyForm(robot.bodyFormData);
            player.RobotChangedInvoke(true);
        }

        player.HpMax = playerJson["HpMax"];
        player.CurrentHp = playerJson["CurrentHp"];
        player.CurrentShield = playerJson["CurrentShield"];
        player.Coin = playerJson["CurrentCoin"];
        player.currentSkill.timer = playerJson["SkillCD"];
        player.NetworkweaponBuffCountMax = playerJson["WeaponBuffCountMax"];

        return player.gameObject;
    }
}
