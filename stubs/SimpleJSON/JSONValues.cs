// Stand-in for SimpleJSON: working replacement (JSON nodes, text and binary forms) written from the game's call sites.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public class JSONString : JSONNode
    {
        private string data;

        public JSONString(string aData)
        {
            data = aData ?? "";
        }

        public override string Value
        {
            get { return data; }
            set { data = value ?? ""; }
        }

        internal override void WriteText(StringBuilder sb)
        {
            Quote(sb, data);
        }

        internal static void Quote(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4", Inv));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }

    public class JSONNumber : JSONNode
    {
        private double data;

        public JSONNumber(double aData)
        {
            data = aData;
        }

        public override string Value
        {
            get { return data.ToString("R", Inv); }
            set
            {
                double d;
                if (double.TryParse(value, NumberStyles.Float, Inv, out d)) data = d;
            }
        }

        internal override double NumberValue { get { return data; } }

        internal override bool BoolValue { get { return data != 0.0; } }

        internal override void WriteText(StringBuilder sb)
        {
            if (double.IsNaN(data) || double.IsInfinity(data)) sb.Append("null");
            else sb.Append(Value);
        }
    }

    public class JSONBool : JSONNode
    {
        private bool data;

        public JSONBool(bool aData)
        {
            data = aData;
        }

        public override string Value
        {
            get { return data ? "true" : "false"; }
            set
            {
                bool b;
                if (bool.TryParse(value, out b)) data = b;
            }
        }

        internal override double NumberValue { get { return data ? 1.0 : 0.0; } }

        internal override bool BoolValue { get { return data; } }

        internal override void WriteText(StringBuilder sb)
        {
            sb.Append(Value);
        }
    }

    /// <summary>JSON null: compares equal to null, reads as "" / 0 / false.</summary>
    public class JSONNull : JSONNode
    {
        internal override double NumberValue { get { return 0.0; } }

        internal override bool BoolValue { get { return false; } }

        internal override void WriteText(StringBuilder sb)
        {
            sb.Append("null");
        }
    }

    /// <summary>
    /// What reading a missing key or index returns. It is == null until something is written into
    /// it; then it creates an object (key write) or array (index write / Add), puts that into its
    /// parent (under its key, or appended when it stands for an array slot) and forwards to it.
    /// </summary>
    internal sealed class JSONLazy : JSONNode
    {
        private readonly JSONNode parent;
        private readonly string key; // null: an array slot past the end (attach = append)
        private JSONNode target;

        internal JSONLazy(JSONNode aParent, string aKey)
        {
            parent = aParent;
            key = aKey;
        }

        internal override JSONNode Resolved { get { return target; } }

        private JSONNode Container(bool asArray)
        {
            if (target is null)
            {
                target = asArray ? (JSONNode)new JSONArray() : new JSONObject();
                if (parent is not null)
                {
                    if (key != null) parent[key] = target;
                    else parent.Add(target);
                }
            }
            return target;
        }

        public override JSONNode this[string aKey]
        {
            get { return target is not null ? target[aKey] : new JSONLazy(this, aKey ?? ""); }
            set { Container(false)[aKey] = value; }
        }

        public override JSONNode this[int aIndex]
        {
            get { return target is not null ? target[aIndex] : new JSONLazy(this, null); }
            set { Container(true)[aIndex] = value; }
        }

        public override int Count { get { return target is not null ? target.Count : 0; } }

        public override void Add(string aKey, JSONNode aItem)
        {
            Container(false).Add(aKey, aItem);
        }

        internal override void AddItem(JSONNode aItem)
        {
            Container(true).Add(aItem);
        }

        internal override KeyValuePair<string, JSONNode> ItemAt(int i)
        {
            return target.ItemAt(i);
        }

        public override string Value
        {
            get { return target is not null ? target.Value : ""; }
            set { if (target is not null) target.Value = value; }
        }

        internal override double NumberValue { get { return target is not null ? target.NumberValue : 0.0; } }

        internal override bool BoolValue { get { return target is not null && target.BoolValue; } }

        /// <summary>A missing node is neither an object nor an array: null until written into.</summary>
        public override JSONObject AsObject { get { return target as JSONObject; } }

        public override JSONArray AsArray { get { return target as JSONArray; } }

        internal override void WriteText(StringBuilder sb)
        {
            if (target is not null) target.WriteText(sb);
            else sb.Append("null");
        }
    }
}
