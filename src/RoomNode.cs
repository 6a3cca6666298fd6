/*
 * Describes one room cell: its position, category, main-path index, enemy group count, virtual
 * flag, scene name, and the directions it links to or keeps locked. It converts all of these
 * except levelType to and from JSON. connectDirs holds offsets to neighbouring cells, such as
 * (0,1,0) for the room above, and LevelMap.Connect and DisConnect keep it in step with the map's
 * corridors.
 */
using SimpleJSON;
using System.Collections.Generic;
using NorbeVex;
using UnityEngine;

public class RoomNode
{
    /// <summary>
    /// 1 for the center room, 2 and up along the main path, and 0 for rooms never given a value.
    /// </summary>
    public int MainIndex { get; set; }
    public int EnemySpawnNumber { get; set; }
    public bool IsVirtual { get; set; }
    /// <summary>
    /// True for Rest, Boss and Train rooms.
    /// </summary>
    public bool IsFixedExit { get { return type == RoomCategory.Rest || type == RoomCategory.Boss || type == RoomCategory.Train; } }
    public bool HadLoad { get; set; }
    public bool HadExplored { get; set; }

    public Vector3Int pos;
    public LevelCategory levelType;
    public RoomCategory type;
    public List<Vector3Int> connectDirs;
    public List<Vector3Int> lockDownDirs;
    /// <summary>
    /// 房间预制体的名字
    /// </summary>
    public string sceneName = "";

    public RoomNode(Vector3Int pos)
    {
        this.pos = pos;
        connectDirs = new List<Vector3Int>();
        lockDownDirs = new List<Vector3Int>();
        HadLoad = HadExplored = false;
        // A room not set otherwise spawns one enemy group.
        EnemySpawnNumber = 1;
    }

    /// <summary>
    /// 把当前房间和方向上的房间连接
    /// </summary>
    public void ConnectWithAnotherRoom(Vector3Int dir)
    {
        // No duplicate check here; LevelMap.Connect avoids duplicates by checking the corridor
        // first.
        connectDirs.Add(dir);
    }

    /// <summary>
    /// 断开与方向上房间的链接
    /// </summary>
    public void DisConnectWithAnotherRoom(Vector3Int dir)
    {
        // Removes only the first matching direction.
        connectDirs.Remove(dir);
    }

    public JSONObject Serialize()
    {
        JSONObject json = new JSONObject();
        json["Pos"] = (Vector3)pos;
        json["RoomType"] = (int)type;
        json["MainIndex"] = MainIndex;
        json["EnemySpawnNumber"] = EnemySpawnNumber;
        json["IsVirtual"] = IsVirtual;

        JSONArray jsonArray = new JSONArray();
        foreach (var dir in connectDirs)
        {
            jsonArray.Add((Vector3)dir);
        }
        json["ConnectDirs"] = jsonArray;

        jsonArray = new JSONArray();
        foreach (var dir in lockDownDirs)
        {
            jsonArray.Add((Vector3)dir);
        }
        json["LockDownDirs"] = jsonArray;

        json["SceneName"] = sceneName;

        json["HadLoad"] = HadLoad;
        json["HadExplored"] = HadExplored;
        return json;
    }

    public static RoomNode Deserialize(JSONObject json)
    {
        RoomNode roomNode = new RoomNode(json["Pos"].ReadVector3Int());
        roomNode.type = (RoomCategory)json["RoomType"].AsInt;
        // Numbers, flags and the scene name use SimpleJSON's implicit conversions from the node.
        roomNode.MainIndex = json["MainIndex"];
        roomNode.EnemySpawnNumber = json["EnemySpawnNumber"];
        roomNode.IsVirtual = json["IsVirtual"];

        foreach (var d in json["ConnectDirs"])
        {
            roomNode.connectDirs.Add(d.Value.ReadVector3Int());
        }

        foreach (var d in json["LockDownDirs"])
        {
            roomNode.lockDownDirs.Add(d.Value.ReadVector3Int());
        }

        roomNode.sceneName = json["SceneName"];
        roomNode.HadLoad = json["HadLoad"];
        roomNode.HadExplored = json["HadExplored"];

        return roomNode;
    }
}
