// Stand-in for SimpleJSON: working replacement (JSON nodes, text and binary forms) written from the game's call sites.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace SimpleJSON
{
    /// <summary>
    /// Base of every JSON value. Reading a missing key or index gives a "lazy" node that
    /// compares equal to null, reads as "" / 0 / false, and adds itself to its parent when
    /// something is written into it.
    /// </summary>
    public abstract partial class JSONNode
    {
        internal static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        // ---- structure ----

        public virtual JSONNode this[string aKey]
        {
            get { return new JSONLazy(null, null); }
            set { }
        }

        public virtual JSONNode this[int aIndex]
        {
            get { return new JSONLazy(null, null); }
            set { }
        }

        public virtual int Count { get { return 0; } }

        public virtual void Add(string aKey, JSONNode aItem) { }

        public void Add(JSONNode aItem)
        {
            AddItem(aItem);
        }

        internal virtual void AddItem(JSONNode aItem) { }

        /// <summary>Item i as a key/value pair (arrays use the index as key).</summary>
        internal virtual KeyValuePair<string, JSONNode> ItemAt(int i)
        {
            throw new ArgumentOutOfRangeException(nameof(i));
        }

        /// <summary>The node itself, or for a lazy node the container it has become (null if none yet).</summary>
        internal virtual JSONNode Resolved { get { return this; } }

        // ---- values ----

        public virtual string Value
        {
            get { return ""; }
            set { }
        }

        internal virtual double NumberValue
        {
            get
            {
                double d;
                return double.TryParse(Value, NumberStyles.Float, Inv, out d) ? d : 0.0;
            }
        }

        internal virtual bool BoolValue
        {
            get
            {
                string s = Value;
                bool b;
                if (bool.TryParse(s, out b)) return b;
                double d;
                if (double.TryParse(s, NumberStyles.Float, Inv, out d)) return d != 0.0;
                return false;
            }
        }

        public int AsInt { get { return (int)NumberValue; } }

        public float AsFloat { get { return (float)NumberValue; } }

        public bool AsBool { get { return BoolValue; } }

        public virtual JSONObject AsObject { get { return this as JSONObject; } }

        public virtual JSONArray AsArray { get { return this as JSONArray; } }

        // ---- enumeration ----

        /// <summary>foreach over a node yields key/value pairs (index as key for arrays).</summary>
        public struct Enumerator
        {
            private readonly JSONNode node;
            private int index;

            internal Enumerator(JSONNode aNode)
            {
                node = aNode is null ? null : aNode.Resolved;
                index = -1;
            }

            public bool MoveNext()
            {
                if (node is null) return false;
                index++;
                return index < node.Count;
            }

            public KeyValuePair<string, JSONNode> Current { get { return node.ItemAt(index); } }
        }

        /// <summary>The values of a node, usable with foreach or by hand (MoveNext / Current).</summary>
        public struct ValueEnumerator
        {
            private Enumerator inner;

            internal ValueEnumerator(JSONNode aNode)
            {
                inner = new Enumerator(aNode);
            }

            public bool MoveNext() { return inner.MoveNext(); }

            public JSONNode Current { get { return inner.Current.Value; } }

            public ValueEnumerator GetEnumerator() { return this; }
        }

        public Enumerator GetEnumerator() { return new Enumerator(this); }

        public ValueEnumerator Values { get { return new ValueEnumerator(this); } }

        // ---- conversions ----

        public static implicit operator JSONNode(string s)
        {
            return s == null ? (JSONNode)new JSONNull() : new JSONString(s);
        }

        public static implicit operator string(JSONNode d)
        {
            return IsNullish(d) ? null : d.Value;
        }

        public static implicit operator JSONNode(int n) { return new JSONNumber(n); }

        public static implicit operator int(JSONNode d) { return IsNullish(d) ? 0 : d.AsInt; }

        public static implicit operator JSONNode(float n) { return new JSONNumber(n); }

        public static implicit operator float(JSONNode d) { return IsNullish(d) ? 0f : d.AsFloat; }

        public static implicit operator JSONNode(bool b) { return new JSONBool(b); }

        public static implicit operator bool(JSONNode d) { return !IsNullish(d) && d.AsBool; }

        // ---- comparison ----

        /// <summary>True for a C# null, a JSON null and a lazy node that has not been written to.</summary>
        internal static bool IsNullish(object o)
        {
            if (o == null) return true;
            JSONNode n = o as JSONNode;
            if (n is null) return false;
            JSONNode r = n.Resolved;
            return r is null || r is JSONNull;
        }

        /// <summary>
        /// Null-likes are equal to each other; a string, number or bool node equals a C# value of
        /// the same kind with the same value (so <c>node == -1</c> and <c>node != "Null"</c> compare
        /// values); containers compare by reference.
        /// </summary>
        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool an = IsNullish(a), bn = IsNullish(b);
            if (an || bn) return an && bn;
            JSONNode x = a.Resolved;
            object y = b is JSONNode ? ((JSONNode)b).Resolved : b;
            if (ReferenceEquals(x, y)) return true;
            if (y is JSONNode)
            {
                JSONNode yn = (JSONNode)y;
                if (x is JSONNumber && yn is JSONNumber) return x.NumberValue == yn.NumberValue;
                if (x is JSONString && yn is JSONString) return x.Value == yn.Value;
                if (x is JSONBool && yn is JSONBool) return x.BoolValue == yn.BoolValue;
                return false;
            }
            if (y is string) return (x is JSONString || x is JSONNumber) && x.Value == (string)y;
            if (y is bool) return x is JSONBool && x.BoolValue == (bool)y;
            if (y is int || y is long || y is float || y is double || y is short || y is byte || y is uint || y is ulong || y is decimal)
                return x is JSONNumber && x.NumberValue == Convert.ToDouble(y, Inv);
            return false;
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        // ---- text ----

        public static JSONNode Parse(string aJSON)
        {
            return JSONParser.Parse(aJSON);
        }

        /// <summary>Compact JSON text.</summary>
        public override string ToString()
        {
            var sb = new System.Text.StringBuilder();
            WriteText(sb);
            return sb.ToString();
        }

        internal abstract void WriteText(System.Text.StringBuilder sb);
    }
}
