/*
 * Stores a level as a grid of rooms keyed by integer cell, plus corridors keyed by the midpoint
 * between two linked cells, so either room can find the link. Connect and DisConnect keep each
 * room's connectDirs in step with the corridor dictionary. ExplorePos, GetCorridor and
 * GetShortestPath read those links back. Serialize and Deserialize write both dictionaries as
 * parallel key and value arrays. AutoConnectRoom and AssignScene are finishing passes over a built
 * map.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using NorbeVex;
using UnityEngine;

public class LevelMap
{
    /// <summary>
    /// Static, so every LevelMap shares it; Deserialize overwrites it from saved data.
    /// </summary>
    public static bool HadExplored = false;//这个字段用于查看是否当前关卡有探索室
    /// <summary>
    /// Order is up, left, down, right; GetSurroundSpace returns free cells in this order.
    /// </summary>
    public static Vector3Int[] directions = new Vector3Int[] { Vector3Int.up, Vector3Int.left, Vector3Int.down, Vector3Int.right };//方向数组
    public bool IsLock { get; set; }
    /// <summary>
    /// Returns the first Boss room met while enumerating nodes, or null when there is none; it
    /// scans the dictionary on every read.
    /// </summary>
    public RoomNode BossNode
    {
        get
        {
            foreach (var n in nodes)
            {
                if (n.Value.type == RoomCategory.Boss)
                {
                    return n.Value;
                }
            }
            return null;
        }
    }
    public LevelCategory levelType;
    public Dictionary<Vector3Int, RoomNode> nodes;//坐标对应点
    /// <summary>
    /// Keys are float midpoints: rooms at (0,0,0) and (1,0,0) share the key (0.5,0,0), which
    /// ExplorePos, GetCorridor and DisConnect all recompute.
    /// </summary>
    public Dictionary<Vector3, Corridor> corridors;//两个节点间的连通点

    public LevelMap(LevelCategory levelType)
    {
        this.levelType = levelType;
        nodes = new Dictionary<Vector3Int, RoomNode>();
        corridors = new Dictionary<Vector3, Corridor>();
    }

    public RoomNode GetNode(Vector3Int pos)
    {
        if (nodes.ContainsKey(pos))
        {
            return nodes[pos];
        }
        return null;
    }

    /// <summary>
    /// 添加节点
    /// </summary>
    public void AddRoomNode(RoomNode node)
    {
        // A duplicate is logged, then Dictionary.Add throws, so an existing node is never
        // replaced.
        if (nodes.ContainsKey(node.pos))
        {
            Debug.LogError("RepeatNode");
        }
        node.levelType = levelType;
        nodes.Add(node.pos, node);
    }

    /// <summary>
    /// 删除节点
    /// </summary>
    public void RemoveRoomNode(Vector3Int pos)
    {
        if (nodes.ContainsKey(pos))
        {
            nodes.Remove(pos);
        }
    }

    /// <summary>
    /// 返回周围的空坐标
    /// </summary>
    public Vector3Int[] GetSurroundSpace(Vector3Int pos)
    {
        List<Vector3Int> res = new List<Vector3Int>();
        foreach (var d in directions)
        {
            // Only rooms count as occupied; corridors and diagonal cells are not checked.
            if (!nodes.ContainsKey(pos + d))
            {
                res.Add(pos + d);
            }
        }
        return res.ToArray();
    }

    public void ExplorePos(RoomNode node)
    {
        node.HadExplored = true;
        // Marks one step out only: the room, each room it links to, and the corridor at pos +
        // dir/2 between them.
        foreach (var dir in node.connectDirs)
        {
            if (nodes.TryGetValue(node.pos + dir, out var newNode))
            {
                newNode.HadExplored = true;
            }
            if (corridors.TryGetValue(node.pos + (Vector3)dir / 2, out var corridor))
            {
                corridor.HadExplored = true;
            }
        }
    }

    /// <summary>
    /// 把两个节点关联起来
    /// </summary>
    /// <param name="first"></param>
    /// <param name="second"></param>
    public void Connect(RoomNode first, RoomNode second)
    {
        // Example: first (0,0,0) and second (0,1,0) give key (0,0.5,0); first records up, second
        // records down, and the axis is UpDown because the x difference is zero. Adjacency is not
        // checked.
        Vector3 key = (Vector3)(first.pos + second.pos) / 2;
        if (corridors.ContainsKey(key))
        {
            // An existing corridor means the pair is already linked, so no direction is added
            // twice.
            return;
        }
        first.ConnectWithAnotherRoom(second.pos - first.pos);
        second.ConnectWithAnotherRoom(first.pos - second.pos);
        CorridorDirection dir = (first.pos - second.pos).x != 0 ? CorridorDirection.LeftRight : CorridorDirection.UpDown;
        corridors.Add(key, new Corridor(key, dir));
    }

    /// <summary>
    /// 把两个节点断开
    /// </summary>
    /// <param name="first"></param>
    /// <param name="second"></param>
    public void DisConnect(RoomNode first, RoomNode second)
    {
        // List.Remove drops only the first matching direction, and removing a missing key does
        // nothing.
        first.DisConnectWithAnotherRoom(second.pos - first.pos);
        second.DisConnectWithAnotherRoom(first.pos - second.pos);
        corridors.Remove((Vector3)(first.pos + second.pos) / 2);
    }

    /// <summary>
    /// 重设标志
    /// </summary>
    public void ResetExploreStatus()
    {
        foreach (var n in nodes)
        {
            n.Value.HadExplored = false;
            n.Value.HadLoad = false;
        }

        foreach (var n in corridors)
        {
            n.Value.HadExplored = false;
            n.Value.HadLoad = false;
        }
    }

    public Corridor GetCorridor(RoomNode firstNode, RoomNode secondNode)
    {
        if (corridors.TryGetValue((Vector3)(firstNode.pos + secondNode.pos) / 2, out var corridor))
        {
            return corridor;
        }
        return null;
    }

    /// <summary>
    /// Breadth-first search: pre is the queue, and visited maps each reached room to the room it
    /// came from. filter applies to neighbours only, never to node1; null accepts all. Returns
    /// node1 through node2 inclusive, or null if node2 is unreachable.
    /// </summary>
    public List<RoomNode> GetShortestPath(RoomNode node1, RoomNode node2, Func<RoomNode, bool> filter)
    {
        Dictionary<RoomNode, RoomNode> visited = new Dictionary<RoomNode, RoomNode>();
        List<RoomNode> pre = new List<RoomNode>() { node1 };
        while (pre.Count > 0)
        {
            foreach (var dir in pre[0].connectDirs)
            {
                var node = GetNode(dir + pre[0].pos);
                if (node == null)
                {
                    continue;
                }
                if (filter != null && !filter(node))
                {
                    continue;
                }
                // Rooms already queued or reached are skipped, so the first path found has the
                // fewest steps.
                if (visited.ContainsKey(node) || pre.Contains(node))
                {
                    continue;
                }
                pre.Add(node);
                visited.Add(node, pre[0]);
                if (node == node2)
                {
                    var res = new List<RoomNode>() { node };
                    // Walks predecessors back to node1. Example: node1 (0,0), middle (0,1), node2
                    // (1,1) gives [node1, (0,1), node2]; for an adjacent node2 the loop never
                    // runs.
                    while (visited[node] != node1)
                    {
                        res.Insert(0, visited[node]);
                        node = visited[node];
                    }
                    res.Insert(0, node1);
                    return res;
                }
            }
            pre.RemoveAt(0);
        }
        return null;
    }

    public JSONObject Serialize()
    {
        JSONObject json = new JSONObject();
        json["HadExplored"] = HadExplored;
        json["LevelType"] = (int)levelType;
        json["IsLock"] = IsLock;

        // Key and value arrays must stay index-aligned; both loops enumerate the same unmodified
        // dictionary, so entry i matches in each.
        JSONArray jsonArray = new JSONArray();
        foreach (var pair in nodes)
        {
            jsonArray.Add((Vector3)pair.Key);
        }
        json["NodesKey"] = jsonArray;

        jsonArray = new JSONArray();
        foreach (var pair in nodes)
        {
            jsonArray.Add(pair.Value.Serialize());
        }
        json["NodesValue"] = jsonArray;

        jsonArray = new JSONArray();
        foreach (var pair in corridors)
        {
            jsonArray.Add(pair.Key);
        }
        json["CorridorsKey"] = jsonArray;

        jsonArray = new JSONArray();
        foreach (var pair in corridors)
        {
            jsonArray.Add(pair.Value.Serialize());
        }
        json["CorridorsValue"] = jsonArray;
        return json;
    }

    public static LevelMap Deserialize(JSONNode json)
    {
        // Sets the shared static flag, not a field of the new map.
        HadExplored = json["HadExplored"];
        LevelMap levelMap = new LevelMap((LevelCategory)json["LevelType"].AsInt);
        levelMap.IsLock = json["IsLock"];
        // Pairs NodesKey[i] with NodesValue[i] and adds straight to the dictionaries, bypassing
        // AddRoomNode and Connect; links return through each room's saved connectDirs and the
        // saved corridors.
        for (int i = 0; i < json["NodesKey"].Count; i++)
        {
            levelMap.nodes.Add(json["NodesKey"][i].ReadVector3Int(), RoomNode.Deserialize(json["NodesValue"][i].AsObject));
        }

        for (int i = 0; i < json["CorridorsKey"].Count; i++)
        {
            levelMap.corridors.Add(json["CorridorsKey"][i], Corridor.Deserialize(json["CorridorsValue"][i].AsObject));
        }
        return levelMap;
    }

    /// <summary>
    /// 自动连接相邻房间
    /// </summary>
    public void AutoConnectRoom()
    {
        // Leaves out the center room (MainIndex 1), the Boss and virtual rooms, so these keep only
        // their generated links.
        Dictionary<Vector3Int, RoomNode> temp = new Dictionary<Vector3Int, RoomNode>();
        foreach (var node in nodes)
        {
            if (node.Value.MainIndex != 1 && node.Value.type != RoomCategory.Boss && !node.Value.IsVirtual)
            {
                temp.Add(node.Key,node.Value);
            }
        }

        foreach (var node in temp.Values)
        {
            foreach (var dir in directions)
            {
                Vector3Int surroundPos = node.pos + dir;
                if (temp.TryGetValue(surroundPos, out var surroundNode))
                {
                    // Each adjacent pair is met from both sides; Connect's existing-key check
                    // makes the second visit a no-op.
                    Connect(node, surroundNode);
                }
            }
        }
    }

    public void AssignScene()
    {
        List<RoomSceneDefine> allRoomInfo = GameManager.GetManager<DataManager>().config.RoomScene.FindAll(d => d.Level == levelType);
        // One bucket per room category value, filled with the scene keys configured for this
        // level.
        List<string>[] sceneDic = new List<string>[17];
        for (int i = 0; i < sceneDic.Length; i++)
        {
            sceneDic[i] = new List<string>();
        }

        foreach (var sceneInfo in allRoomInfo)
        {
            sceneDic[(int)sceneInfo.Room].Add(sceneInfo.Key);
        }

        foreach (var roomNode in nodes)
        {
            if (!roomNode.Value.IsVirtual)
            {
                var roomType = roomNode.Value.type;
                // When a category runs out of scenes, the room keeps an empty sceneName and only a
                // log records it.
                if (sceneDic[(int)roomType].Count == 0)
                {
                    Debug.Log("没有" + roomType + "类型房间");
                    continue;
                }
                else
                {
                    // The pick is removed, so no two rooms in one map share a scene; three Normal
                    // scenes serve at most three Normal rooms.
                    int i = UnityEngine.Random.Range(0, sceneDic[(int)roomType].Count);
                    roomNode.Value.sceneName = sceneDic[(int)roomType][i];
                    sceneDic[(int)roomType].RemoveAt(i);
                }
            }
        }
    }
}
