// Stand-in for SimpleJSON: working replacement (JSON nodes, text and binary forms) written from the game's call sites.
using System;
using System.IO;

namespace SimpleJSON
{
    /// <summary>
    /// The binary form. Each node is a tag byte then its payload (BinaryWriter encoding,
    /// little-endian): 1 array = int32 count + items; 2 object = int32 count + (string key, node)
    /// pairs; 3 string = length-prefixed UTF-8 string; 4 number = double; 5 null = nothing;
    /// 6 bool = one byte. An unknown tag, a short stream or bytes left after the root node throw, so
    /// a damaged file fails to load.
    /// </summary>
    public abstract partial class JSONNode
    {
        private const byte TagArray = 1, TagObject = 2, TagString = 3, TagNumber = 4, TagNull = 5, TagBool = 6;

        public void SaveToBinary(BinaryWriter aWriter)
        {
            JSONNode n = Resolved;
            if (n is null || n is JSONNull)
            {
                aWriter.Write(TagNull);
            }
            else if (n is JSONArray || n is JSONObject)
            {
                bool isObject = n is JSONObject;
                aWriter.Write(isObject ? TagObject : TagArray);
                aWriter.Write(n.Count);
                for (int i = 0; i < n.Count; i++)
                {
                    var item = n.ItemAt(i);
                    if (isObject) aWriter.Write(item.Key);
                    item.Value.SaveToBinary(aWriter);
                }
            }
            else if (n is JSONNumber)
            {
                aWriter.Write(TagNumber);
                aWriter.Write(n.NumberValue);
            }
            else if (n is JSONBool)
            {
                aWriter.Write(TagBool);
                aWriter.Write(n.BoolValue);
            }
            else
            {
                aWriter.Write(TagString);
                aWriter.Write(n.Value);
            }
        }

        public void SaveToBinaryStream(Stream aData)
        {
            var w = new BinaryWriter(aData);
            SaveToBinary(w);
            w.Flush();
        }

        public string SaveToBinaryBase64()
        {
            using (var stream = new MemoryStream())
            {
                SaveToBinaryStream(stream);
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        /// <summary>Writes the binary form to a file, creating its folder if needed.</summary>
        public void SaveToBinaryFile(string aFileName)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(aFileName));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            using (var stream = File.Create(aFileName))
            {
                SaveToBinaryStream(stream);
            }
        }

        public static JSONNode LoadFromBinary(BinaryReader aReader)
        {
            byte tag = aReader.ReadByte();
            switch (tag)
            {
                case TagArray:
                {
                    int count = ReadCount(aReader);
                    var arr = new JSONArray();
                    for (int i = 0; i < count; i++) arr.Add(LoadFromBinary(aReader));
                    return arr;
                }
                case TagObject:
                {
                    int count = ReadCount(aReader);
                    var obj = new JSONObject();
                    for (int i = 0; i < count; i++)
                    {
                        string key = aReader.ReadString();
                        obj.Add(key, LoadFromBinary(aReader));
                    }
                    return obj;
                }
                case TagString: return new JSONString(aReader.ReadString());
                case TagNumber: return new JSONNumber(aReader.ReadDouble());
                case TagNull: return new JSONNull();
                case TagBool: return new JSONBool(aReader.ReadBoolean());
                default: throw new InvalidDataException("Unknown JSON binary tag " + tag);
            }
        }

        private static int ReadCount(BinaryReader aReader)
        {
            int count = aReader.ReadInt32();
            // A negative count throws here, whereas SimpleJSON's loop would run zero times and
            // give an empty container.
            if (count < 0) throw new InvalidDataException("Negative JSON binary count " + count);
            return count;
        }

        public static JSONNode LoadFromBinaryStream(Stream aData)
        {
            using (var r = new BinaryReader(aData))
            {
                JSONNode node = LoadFromBinary(r);
                // This trailing-data check is extra in this stub, since SimpleJSON returns the
                // first node and ignores any bytes after it. It runs only on seekable streams, so
                // a stream that cannot seek is not checked.
                if (aData.CanSeek && aData.Position != aData.Length)
                    throw new InvalidDataException("Unexpected data after the JSON binary node");
                return node;
            }
        }

        public static JSONNode LoadFromBinaryBase64(string aBase64)
        {
            return LoadFromBinaryStream(new MemoryStream(Convert.FromBase64String(aBase64)));
        }

        public static JSONNode LoadFromBinaryFile(string aFileName)
        {
            using (var stream = File.OpenRead(aFileName))
            {
                return LoadFromBinaryStream(stream);
            }
        }
    }
}
