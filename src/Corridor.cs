/*
 * Holds one corridor between two linked rooms: its position (the midpoint of the two room cells),
 * its axis, and its load and explore flags. It converts all of these to and from a JSON object
 * that uses the same keys both ways.
 */
using SimpleJSON;
using NorbeVex;
using UnityEngine;

public class Corridor
{
    public bool HadLoad { get; set; }
    public bool HadExplored { get; set; }
    public Vector3 pos;
    public CorridorDirection dir;
    
    public Corridor(Vector3 pos, CorridorDirection dir)
    {
        this.pos = pos;
        this.dir = dir;
    }

    public JSONObject Serialize() 
    {
        return new JSONObject()
        {
            ["Pos"]= pos,
            ["CorridorDirection"] = (int)dir,
            ["HadLoad"] = HadLoad,
            ["HadExplored"] = HadExplored
        };
    }

    public static Corridor Deserialize(JSONObject json)
    {
        return new Corridor(json["Pos"].ReadVector3(), (CorridorDirection)json["CorridorDirection"].AsInt)
        {
            HadLoad = json["HadLoad"],
            HadExplored = json["HadExplored"]
        };
    }
}
