// Stand-in for SimpleJSON (Unity helpers): working replacement written from the game's call sites.
using UnityEngine;

namespace SimpleJSON
{
    /// <summary>
    /// Vectors are written as arrays of numbers ([x, y, z]); reading also accepts an object with
    /// "x", "y", "z" keys. Missing parts read as 0.
    /// </summary>
    public abstract partial class JSONNode
    {
        private float Part(int index, string name)
        {
            JSONNode n = Resolved;
            if (n is JSONObject) return n[name].AsFloat;
            if (n is JSONArray) return n[index].AsFloat;
            return 0f;
        }

        public Vector3 ReadVector3()
        {
            return new Vector3(Part(0, "x"), Part(1, "y"), Part(2, "z"));
        }

        /// <summary>Reads a vector written from integer positions, rounding each part.</summary>
        public Vector3Int ReadVector3Int()
        {
            return new Vector3Int(Round(Part(0, "x")), Round(Part(1, "y")), Round(Part(2, "z")));
        }

        private static int Round(float f)
        {
            return (int)System.Math.Round(f, System.MidpointRounding.AwayFromZero);
        }

        public static implicit operator JSONNode(Vector3 v)
        {
            var arr = new JSONArray();
            arr.Add(new JSONNumber(v.x));
            arr.Add(new JSONNumber(v.y));
            arr.Add(new JSONNumber(v.z));
            return arr;
        }

        public static implicit operator Vector3(JSONNode n)
        {
            return n == null ? new Vector3(0f, 0f, 0f) : n.ReadVector3();
        }
    }
}
