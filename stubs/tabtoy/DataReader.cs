// Stand-in for the tabtoy runtime (tabtoy.DataReader): working replacement. The game's tables
// ship as JSON text ({"Table": [{"Field": value, ...}, ...], ...}) instead of tabtoy's binary
// form; rows are read into the game's own row classes by field name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace tabtoy
{
    public class DataReader
    {
        private readonly Stream stream;
        private JsonElement root;

        public DataReader(Stream stream)
        {
            this.stream = stream;
        }

        /// <summary>Parses the tables; false when the data is not a JSON object of tables.</summary>
        public bool ReadHeader()
        {
            try
            {
                using (var doc = JsonDocument.Parse(stream, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
                    root = doc.RootElement.Clone();
                return root.ValueKind == JsonValueKind.Object;
            }
            catch (JsonException)
            {
                return false;
            }
        }

        /// <summary>The rows of one table; an absent table gives no rows.</summary>
        public List<T> ReadList<T>(string table) where T : new()
        {
            var list = new List<T>();
            if (root.ValueKind != JsonValueKind.Object || !root.TryGetProperty(table, out JsonElement rows))
                return list;
            foreach (JsonElement row in rows.EnumerateArray())
            {
                object item = new T();
                foreach (JsonProperty p in row.EnumerateObject())
                {
                    FieldInfo field = typeof(T).GetField(p.Name, BindingFlags.Public | BindingFlags.Instance);
                    if (field == null)
                        throw new InvalidDataException(table + "." + p.Name + " is not a field of " + typeof(T).Name);
                    field.SetValue(item, ReadValue(p.Value, field.FieldType));
                }
                list.Add((T)item);
            }
            return list;
        }

        private static object ReadValue(JsonElement v, Type type)
        {
            if (type == typeof(string)) return v.ValueKind == JsonValueKind.Null ? null : v.GetString();
            if (type == typeof(int)) return v.GetInt32();
            if (type == typeof(long)) return v.GetInt64();
            if (type == typeof(float)) return v.GetSingle();
            if (type == typeof(double)) return v.GetDouble();
            if (type == typeof(bool)) return v.GetBoolean();
            if (type.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString()) : Enum.ToObject(type, v.GetInt32());
            throw new InvalidDataException("Unsupported field type " + type.Name);
        }
    }
}
