/*
 * Builds level maps. Generate grows a random main path from a center room, then grows side
 * branches from the middle of that path. It types the rooms from two count-limited distributions
 * and restarts from scratch whenever a room cannot be placed. The other builders lay out small
 * fixed maps. EnemyGroupNumberDistribution and BranchDistribution hand out values at random from
 * fixed counts until those counts are used up. RoomInfoManager loads room data from a resource on
 * first use and caches it.
 */
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using NorbeVex;
using UnityEngine;

/// <summary>
/// 随机地图生成
/// </summary>
public class RandomMapGenerator
{
    /// <summary>
    /// Each configs entry is one growth round: x caps how many rooms from the previous round may
    /// start chains, and y and z bound how many rooms that round places. Round 0 builds the main
    /// path, round 1 the branches. A category missing from the switch leaves configs null, and
    /// configs.Length then throws.
    /// </summary>
    public static LevelMap Generate(LevelCategory type)
    {
        LevelMap map = new LevelMap(type);
        // Group size 1 and size 2 may each be handed out twice, and size 3 never.
        var enemyGroupDistribution = new EnemyGroupNumberDistribution(2, 2, 0);
        Vector3[] configs = null;
        BranchDistribution branchDistribution = null;
        switch (type)
        {
            case LevelCategory.Forest:
                configs = new Vector3[] { new Vector3(1, 5, 5), new Vector3(2, 3, 3) };
                branchDistribution = new BranchDistribution(1, 1, 1, 0);
                break;
            case LevelCategory.Desert:
                configs = new Vector3[] { new Vector3(1, 6, 6), new Vector3(2, 4, 4) };
                branchDistribution = new BranchDistribution(1, 1, 1, 1);
                break;
            case LevelCategory.SnowWorld:
            case LevelCategory.Mushroom:
                configs = new Vector3[] { new Vector3(1, 6, 6), new Vector3(3, 5, 5) };
                branchDistribution = new BranchDistribution(1, 1, 1, 2);
                break;
            case LevelCategory.Final:
                configs = new Vector3[] { new Vector3(1, 3, 3), new Vector3(0, 0, 0) };
                branchDistribution = new BranchDistribution(0, 0, 0, 0);
                break;
        }
        var prev = new List<RoomNode>();//前一轮节点
        var current = new List<RoomNode>();//当前轮节点
        // The room at (-1,0,0) only blocks that cell during growth and is removed before
        // returning. The center still keeps left in connectDirs and lockDownDirs.
        var first = new RoomNode(Vector3Int.left);//先产生出口房间
        map.AddRoomNode(first);
        var center = new RoomNode(Vector3Int.zero);
        center.type = RoomCategory.Normal;
        center.MainIndex = 1;
        center.lockDownDirs.Add(Vector3Int.left);
        map.AddRoomNode(center);
        center.ConnectWithAnotherRoom(Vector3Int.left);
        current.Add(center);

        for (int d = 0; d < configs.Length; d++)
        {
            prev = current;
            current = new List<RoomNode>();
            // Every config here has equal y and z, so the count is exact, for example 5 main rooms
            // for Forest.
            int roomCount = Mathf.RoundToInt(UnityEngine.Random.Range(configs[d].y, configs[d].z));//主线路数量
            // Drops random parents until at most x remain. For Final, round 1 has x of 0, so all
            // parents go and no branches grow.
            while (prev.Count > configs[d].x)//上一代节点数太多则剔除一个
            {
                prev.RemoveAt(Random.Range(0, prev.Count));
            }


            // Each room goes to a random parent; numList[i] is the chain length grown from
            // prev[i], and 0 grows nothing.
            int[] numList = new int[prev.Count];//随机数搞个分布
            for (int i = 0; i < roomCount; i++)
            {
                int j = Random.Range(0, prev.Count);
                numList[j]++;
            }

            for (int i = 0; i < prev.Count; i++)
            {
                var currentNode = prev[i];
                for (int j = 0; j < numList[i]; j++)
                {
                    // Each step extends from the room placed last into a random free neighbour.
                    Vector3Int[] freeSpaces = map.GetSurroundSpace(currentNode.pos);
                    // The last main-path room, which becomes the Boss, must sit straight above its
                    // predecessor.
                    if (d == 0 && j == numList[i] - 1)
                    {
                        if (map.nodes.ContainsKey(currentNode.pos + Vector3Int.up))
                        {
                            freeSpaces = new Vector3Int[0];
                        }
                        else
                        {
                            freeSpaces = new Vector3Int[] { currentNode.pos + Vector3Int.up };
                        }
                    }
                    
                    // A dead end discards the whole map, and Generate starts again through
                    // recursion.
                    if (freeSpaces.Length == 0)
                    {
                        return Generate(type);
                    }

                    int index = UnityEngine.Random.Range(0, freeSpaces.Length);
                    RoomNode newNode = new RoomNode(freeSpaces[index]);
                    map.AddRoomNode(newNode);
                    map.Connect(currentNode, newNode);
                    currentNode = newNode;
                    if (d == 0)
                    {
                        // The center is MainIndex 1, so main rooms count on from 2.
                        currentNode.MainIndex = j + 2;
                        if (j == numList[i] - 1)
                        {
                            currentNode.type = RoomCategory.Boss;
                        }
                        else if (j == (numList[i] - 1) / 2 - 1 && numList[i] > 4)
                        {
                            // With chain length n above 4, the Elite is at j = (n-1)/2 - 1; for n
                            // = 5 or n = 6 that is j = 1, which is MainIndex 3.
                            currentNode.type = RoomCategory.Elite;
                        }
                        else
                        {
                            if (type == LevelCategory.Final)
                            {
                                currentNode.EnemySpawnNumber = 2;
                            }
                            else
                            {
                                // The first room after the center gets one group; later rooms draw
                                // from the distribution, which logs an error and yields 0 after
                                // four draws. Forest's five rooms: j 0 gets 1, j 1 is Elite, j 2
                                // and j 3 draw, j 4 is the Boss.
                                if (currentNode.MainIndex == 2)
                                {
                                    currentNode.EnemySpawnNumber = 1;
                                }
                                else
                                {
                                    currentNode.EnemySpawnNumber = enemyGroupDistribution.GetNextNum();
                                }
                            }
                        }
                    }
                    else if (d == 1)
                    {
                        currentNode.type = branchDistribution.GetNextRoomType();
                    }

                    // Only the middle rooms of a chain become parents for the next round, so
                    // branches never start at a chain's first room or at the Boss; a one-room
                    // chain adds nothing.
                    if (j != 0 && j != numList[i] - 1)
                    {
                        current.Add(newNode);
                    }
                }
            }
        }

        // The cell above the Boss must be free for a virtual onward room; otherwise the map is
        // regenerated.
        var bossNodePos = map.BossNode.pos + Vector3Int.up;
        if (map.nodes.ContainsKey(bossNodePos))
        {
            return Generate(type);
        }
        else
        {
            var bossNext = new RoomNode(bossNodePos);
            bossNext.type = RoomCategory.Normal;
            bossNext.IsVirtual = true;
            // Connect does not look rooms up in nodes, so it may run before AddRoomNode.
            map.Connect(bossNext, map.BossNode);
            map.AddRoomNode(bossNext);
        }

        // The blocker is removed before AutoConnectRoom, so nothing gets linked to it.
        map.RemoveRoomNode(Vector3Int.left);
        map.AutoConnectRoom();
        map.AssignScene();
        map.ExplorePos(map.nodes[Vector3Int.zero]);

        return map;
    }

    /// <summary>
    /// 生成空间地图
    /// </summary>
    /// <returns></returns>
    public static LevelMap GenerateBasementMap()
    {
        // Fixed three-room map: the main and train rooms have preset scene names, so AssignScene
        // is not called, and the virtual room below has no scene.
        LevelMap map = new LevelMap(LevelCategory.Basement);
        var mainNode = new RoomNode(Vector3Int.zero);//主场景
        mainNode.sceneName = "Basement";
        mainNode.type = RoomCategory.Rest;
        map.AddRoomNode(mainNode);

        var trainNode = new RoomNode(Vector3Int.left);//左侧列车室
        trainNode.sceneName = "Guide";
        trainNode.type = RoomCategory.Train;
        map.AddRoomNode(trainNode);

        var loadNode = new RoomNode(Vector3Int.down);//下方虚拟室
        loadNode.type = RoomCategory.Normal;
        loadNode.IsVirtual = true;
        map.AddRoomNode(loadNode);

        map.Connect(mainNode, trainNode);
        map.Connect(mainNode, loadNode);
        map.ExplorePos(mainNode);
        return map;
    }

    /// <summary>
    /// 不需要随机的关卡，加载桥地图
    /// </summary>
    /// <returns></returns>
    public static LevelMap GenerateBridgeMap(LevelCategory levelType)
    {
        // Fixed two-room map; AssignScene picks the main room's scene from this level's configured
        // Rest scenes and skips the virtual room.
        LevelMap map = new LevelMap(levelType);
        var mainNode = new RoomNode(Vector3Int.zero);//主场景
        mainNode.type = RoomCategory.Rest;
        mainNode.lockDownDirs.Add(Vector3Int.left);
        map.AddRoomNode(mainNode);

        var loadNode = new RoomNode(Vector3Int.right);//右侧虚拟室
        loadNode.type = RoomCategory.Normal;
        loadNode.IsVirtual = true;
        map.AddRoomNode(loadNode);

        map.Connect(mainNode, loadNode);
        map.AssignScene();
        map.ExplorePos(mainNode);
        return map;
    }

    /// <summary>
    /// 生成结束地图
    /// </summary>
    /// <returns></returns>
    public static LevelMap GenerateEndMap()
    {
        // A single room with no links, so ExplorePos marks only that room.
        LevelMap map = new LevelMap(LevelCategory.Mushroom);//结局关卡默认在蘑菇城
        var mainNode = new RoomNode(Vector3Int.zero);//主场景
        mainNode.sceneName = "EndingRoom";
        mainNode.type = RoomCategory.Rest;
        mainNode.lockDownDirs.Add(Vector3Int.down);
        map.AddRoomNode(mainNode);
        map.ExplorePos(mainNode);
        return map;
    }

    /// <summary>
    /// Boss rush 到了地图
    /// </summary>
    /// <returns></returns>
    public static LevelMap GenerateBossRushMap()
    {
        LevelMap map = new LevelMap(LevelCategory.Mushroom);
        var mainNode = new RoomNode(Vector3Int.zero);//主场景
        mainNode.sceneName = "ToBossRushRoom";
        mainNode.type = RoomCategory.Rest;
        mainNode.lockDownDirs.Add(Vector3Int.down);
        map.AddRoomNode(mainNode);

        var bossRushNode = new RoomNode(Vector3Int.up);
        bossRushNode.sceneName = "BossRushRoom";
        bossRushNode.type = RoomCategory.Boss;
        bossRushNode.lockDownDirs.Add(Vector3Int.down);
        map.AddRoomNode(bossRushNode);

        map.Connect(mainNode, bossRushNode);
        map.ExplorePos(mainNode);
        map.ExplorePos(map.nodes[Vector3Int.zero]);
        return map;
    }

    /// <summary>
    /// 生成最终boss之前的结束地图
    /// </summary>
    /// <returns></returns>
    public static LevelMap GenerateEndMapHardMode()
    {
        LevelMap map = new LevelMap(LevelCategory.Mushroom);//结局关卡默认在蘑菇城
        var mainNode = new RoomNode(Vector3Int.zero);//主场景
        mainNode.sceneName = "ToFinalBoss";
        mainNode.type = RoomCategory.Rest;
        mainNode.lockDownDirs.Add(Vector3Int.down);
        map.AddRoomNode(mainNode);

        var fightNode = new RoomNode(Vector3Int.up);
        fightNode.sceneName = "FinalBossRoom1";
        fightNode.type = RoomCategory.Boss;
        fightNode.lockDownDirs.Add(Vector3Int.down);
        map.AddRoomNode(fightNode);

        // A third room two cells up, linked only through the Boss room.
        map.AddRoomNode(new RoomNode(Vector3Int.up + Vector3Int.up)
        {
            sceneName = "EndingRoom",
            type = RoomCategory.Rest,
            lockDownDirs = new List<Vector3Int> { Vector3Int.down }
        });

        map.Connect(mainNode, fightNode);
        map.Connect(fightNode, map.nodes[Vector3Int.up + Vector3Int.up]);
        map.ExplorePos(mainNode);
        return map;
    }
}

public class EnemyGroupNumberDistribution
{
    /// <summary>
    /// nums[i] is how many more times the value i + 1 may be returned.
    /// </summary>
    int[] nums;
    public EnemyGroupNumberDistribution(params int[] nums)
    {
        this.nums = nums;
    }

    public int GetNextNum()
    {
        if (isEmpty())
        {
            Debug.LogError("已经没有可以分配的");
            return 0;
        }
        // Redraws until it hits an index with count left; the isEmpty check guarantees one exists
        // while counts stay non-negative.
        int tempIndex = Random.Range(0, nums.Length);
        while (nums[tempIndex] <= 0)
        {
            tempIndex = Random.Range(0, nums.Length);
        }
        nums[tempIndex]--;
        return tempIndex + 1;
    }

    bool isEmpty()
    {
        for (int i = 0; i < nums.Length; i++)
        {
            if (nums[i] != 0)
            {
                return false;
            }
        }
        return true;
    }
}

public class BranchDistribution
{
    int[] nums;
    /// <summary>
    /// Each argument caps how many branch rooms of that kind are handed out. Forest's (1,1,1,0)
    /// allows three special rooms, after which every call returns Normal.
    /// </summary>
    public BranchDistribution(int shopNum, int unknownNum, int strengthenNum, int normalNum)
    {
        nums = new int[4]
        {
            shopNum,//商店
            unknownNum,//未知，包含以下
            strengthenNum,//增强，包含以下
            normalNum//普通，只有战斗
        };
    }

    public RoomCategory GetNextRoomType()
    {
        if (isEmpty())
        {
            return RoomCategory.Normal;
        }
        // The redraw makes each kind with count left equally likely, whatever its remaining count.
        int tempIndex = Random.Range(0, nums.Length);
        while (nums[tempIndex] <= 0)
        {
            tempIndex = Random.Range(0, nums.Length);
        }
        nums[tempIndex]--;

        switch (tempIndex)
        {
            case 0://商店
                return Random.Range(0f, 1f) < 0.5f ? RoomCategory.Shop : RoomCategory.Pet;
            case 1://未知
                return RoomCategory.Unknown;
            case 2://增强
                // The index from GlobalFunction.Choose maps in order to Chest, NPC, MonumentShop
                // and MonumentTime; any other index falls back to Chest.
                int index = GlobalFunction.Choose(new float[] { 0.4f, 1.6f, 1, 1 });
                switch (index)
                {
                    case 0:
                        return RoomCategory.Chest;
                    case 1:
                        return RoomCategory.NPC;
                    case 2:
                        return RoomCategory.MonumentShop;
                    case 3:
                        return RoomCategory.MonumentTime;
                }
                return RoomCategory.Chest;
            case 3://战斗
                return RoomCategory.Normal;
        }

        return RoomCategory.Normal;
    }

    bool isEmpty()
    {
        for (int i = 0; i < nums.Length; i++)
        {
            if (nums[i] != 0)
            {
                return false;
            }
        }
        return true;
    }
}

public class RoomInfoManager
{
    /// <summary>
    /// Filled on the first GetRoomList call and shared by all later callers.
    /// </summary>
    static JSONObject jsonObject;

    public static string EditorSavePath
    {
        get
        {
            // This is the file that Resources.Load("RoomInfo") below resolves to, since
            // Resources.Load names omit the extension.
            return System.IO.Path.Combine(System.IO.Path.Combine(Application.dataPath, "Resources"), "RoomInfo.bytes");
        }
    }

    public static JSONNode GetRoomList(LevelCategory type)
    {
        if (jsonObject == null)
        {
            // Parses the RoomInfo text asset's bytes as binary-serialized JSON, only once.
            jsonObject = (JSONObject)JSONNode.LoadFromBinaryStream(new MemoryStream((Resources.Load("RoomInfo") as TextAsset).bytes));
        }
        // Entries are keyed by the level category's enum name.
        return jsonObject[type.ToString()];
    }
}
