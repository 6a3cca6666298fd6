// Stand-in for SimpleJSON: working replacement (JSON nodes, text and binary forms) written from the game's call sites.
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    /// <summary>A JSON object: keys kept in insertion order.</summary>
    public class JSONObject : JSONNode
    {
        private readonly Dictionary<string, JSONNode> dict = new Dictionary<string, JSONNode>();
        private readonly List<string> order = new List<string>();

        public override JSONNode this[string aKey]
        {
            get
            {
                JSONNode n;
                if (aKey != null && dict.TryGetValue(aKey, out n)) return n;
                return new JSONLazy(this, aKey ?? "");
            }
            set { Add(aKey, value); }
        }

        /// <summary>The value at a position in insertion order; a lazy node past the end.</summary>
        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= order.Count) return new JSONLazy(null, null);
                return dict[order[aIndex]];
            }
            set
            {
                if (aIndex < 0 || aIndex >= order.Count) AddItem(value);
                else dict[order[aIndex]] = value ?? new JSONNull();
            }
        }

        public override int Count { get { return order.Count; } }

        /// <summary>Adds the key, or replaces its value when the key is already there.</summary>
        public override void Add(string aKey, JSONNode aItem)
        {
            if (aKey == null) aKey = "";
            if (aItem is null) aItem = new JSONNull();
            if (!dict.ContainsKey(aKey)) order.Add(aKey);
            dict[aKey] = aItem;
        }

        /// <summary>Adding without a key gives the item a fresh unique key ("#0", "#1", ...).</summary>
        internal override void AddItem(JSONNode aItem)
        {
            int n = order.Count;
            while (dict.ContainsKey("#" + n.ToString(Inv))) n++;
            Add("#" + n.ToString(Inv), aItem);
        }

        internal override KeyValuePair<string, JSONNode> ItemAt(int i)
        {
            string key = order[i];
            return new KeyValuePair<string, JSONNode>(key, dict[key]);
        }

        internal override void WriteText(StringBuilder sb)
        {
            sb.Append('{');
            for (int i = 0; i < order.Count; i++)
            {
                if (i > 0) sb.Append(',');
                JSONString.Quote(sb, order[i]);
                sb.Append(':');
                dict[order[i]].WriteText(sb);
            }
            sb.Append('}');
        }
    }

    /// <summary>A JSON array. Writing at an index past the end appends.</summary>
    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> list = new List<JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= list.Count) return new JSONLazy(this, null);
                return list[aIndex];
            }
            set
            {
                if (value is null) value = new JSONNull();
                if (aIndex < 0 || aIndex >= list.Count) list.Add(value);
                else list[aIndex] = value;
            }
        }

        /// <summary>Arrays have no keys: reading by key gives a detached lazy node, writing appends.</summary>
        public override JSONNode this[string aKey]
        {
            get { return new JSONLazy(null, null); }
            set { AddItem(value); }
        }

        public override int Count { get { return list.Count; } }

        public override void Add(string aKey, JSONNode aItem)
        {
            AddItem(aItem);
        }

        internal override void AddItem(JSONNode aItem)
        {
            list.Add(aItem ?? new JSONNull());
        }

        internal override KeyValuePair<string, JSONNode> ItemAt(int i)
        {
            return new KeyValuePair<string, JSONNode>(i.ToString(Inv), list[i]);
        }

        internal override void WriteText(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < list.Count; i++)
            {
                if (i > 0) sb.Append(',');
                list[i].WriteText(sb);
            }
            sb.Append(']');
        }
    }
}
