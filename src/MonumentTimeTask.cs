/*
 * Times a countdown for the monument-time room. The LevelMap constructor sets the start time and a
 * duration of 30 to 50 seconds for each Normal or Elite room on the shortest path from the origin
 * node. Finish closes the task and reports whether it ended before the deadline. Serialize stores
 * remaining time rather than start time, so Deserialize can rebuild the start time against the
 * current Time.time.
 */
using NorbeVex;
using System;
using UnityEngine;
using SimpleJSON;



public class MonumentTimeTask
{
    public bool IsOver { get; private set; }
    public bool IsFinish { get; private set; }

    float duration;
    float startTime;

    /// <summary>
    /// Goes negative once the deadline has passed.
    /// </summary>
    public float RemainTime
    {
        get
        {
            return duration - Time.time + startTime;
        }
    }

    /// <summary>
    /// Falls from 1 at the start to 0 at the deadline; a zero duration makes this a float division
    /// by zero.
    /// </summary>
    public float RemainRatio
    {
        get
        {
            return RemainTime / duration;
        }
    }

    public MonumentTimeTask()
    {

    }

    public MonumentTimeTask(LevelMap map)
    {
        startTime = Time.time;
        // If several MonumentTime nodes exist, the last one visited sets the duration.
        foreach (var item in map.nodes.Values)
        {
            if(item.type == RoomCategory.MonumentTime)
            {
                var path = map.GetShortestPath(map.GetNode(Vector3Int.zero), item, null);
                path = path.FindAll(n => n.type == RoomCategory.Normal || n.type == RoomCategory.Elite);
                // For example, 3 qualifying rooms with a roll of 40 give 120 seconds.
                duration = path.Count * UnityEngine.Random.Range(30f, 50f);

            }
        }
    }

    public bool Finish()
    {
        IsOver = true;
        // The comparison is strict, so finishing exactly at the deadline counts as failed.
        var result = startTime + duration > Time.time;
        IsFinish = result;
        return result;
    }

    public JSONNode Serialize()
    {
       return new JSONObject()
            { 
                ["Duration"] = duration,
                ["RemainTime"] = (startTime + duration) - Time.time,
                ["IsOver"] = IsOver,
                ["IsFinish"] = IsFinish
            };
    }

    public static MonumentTimeTask Deserialize(JSONNode json)
    {

        // An empty node means no task was saved, and null is returned.
        if (json.Count == 0)
            return null;
        MonumentTimeTask task = new MonumentTimeTask();
        task.duration = json["Duration"];
        // For example, duration 120, RemainTime 45 and Time.time 10 give startTime -65, so the
        // deadline is again 45 seconds away.
        task.startTime = Time.time + (float)json["RemainTime"] - task.duration;
        task.IsOver = json["IsOver"];
        task.IsFinish = json["IsFinish"];
        return task;
    }

}
