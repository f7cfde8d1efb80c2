// Stand-in for the SimpleJson library: JsonObject and JsonArray, with parsing and writing handed on to Newtonsoft.Json.
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJson
{
    /// <summary>A JSON object: keys in the order they were added; ToString writes it as JSON text.</summary>
    public class JsonObject : IDictionary<string, object>
    {
        private readonly Dictionary<string, object> members = new Dictionary<string, object>();
        private readonly List<string> order = new List<string>();

        /// <summary>
        /// Only a string key is taken; SimpleJson's own JsonObject also has an int indexer that
        /// reaches a value by its position.
        /// </summary>
        public object this[string key]
        {
            get { return members[key]; }
            set { if (!members.ContainsKey(key)) order.Add(key); members[key] = value; }
        }
        /// <summary>
        /// Keys and Values are copies taken at the call, in insertion order; SimpleJson hands out
        /// its inner dictionary's live collections.
        /// </summary>
        public ICollection<string> Keys { get { return order.ToArray(); } }
        public ICollection<object> Values { get { return order.ConvertAll(k => members[k]); } }
        public int Count { get { return members.Count; } }
        public bool IsReadOnly { get { return false; } }
        public void Add(string key, object value) { members.Add(key, value); order.Add(key); }
        public void Add(KeyValuePair<string, object> item) { Add(item.Key, item.Value); }
        public bool ContainsKey(string key) { return members.ContainsKey(key); }
        public bool Remove(string key) { order.Remove(key); return members.Remove(key); }
        public bool Remove(KeyValuePair<string, object> item) { return Remove(item.Key); }
        public bool TryGetValue(string key, out object value) { return members.TryGetValue(key, out value); }
        public void Clear() { members.Clear(); order.Clear(); }
        public bool Contains(KeyValuePair<string, object> item) { return members.ContainsKey(item.Key) && Equals(members[item.Key], item.Value); }
        public void CopyTo(KeyValuePair<string, object>[] array, int index) { foreach (var pair in this) array[index++] = pair; }
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            // Walks a copy of the key order, so the object can be changed mid-loop without an
            // exception, unlike SimpleJson, whose enumerator is its dictionary's and throws.
            foreach (string key in order.ToArray()) yield return new KeyValuePair<string, object>(key, members[key]);
        }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        public override string ToString() { return SimpleJson.SerializeObject(this); }
    }

    /// <summary>A JSON array.</summary>
    public class JsonArray : List<object>
    {
        public JsonArray() { }
        public JsonArray(int capacity) : base(capacity) { }
        public override string ToString() { return SimpleJson.SerializeObject(this); }
    }

    public static class SimpleJson
    {
        public static string SerializeObject(object json) { return JsonConvert.SerializeObject(json); }

        /// <summary>Objects become JsonObject, arrays JsonArray, whole numbers long, other numbers double.</summary>
        public static bool TryDeserializeObject(string json, out object obj)
        {
            try
            {
                var reader = new JsonTextReader(new System.IO.StringReader(json)) { DateParseHandling = DateParseHandling.None };
                obj = Convert(JToken.ReadFrom(reader));
                return true;
            }
            catch (JsonException)
            {
                obj = null;
                return false;
            }
        }

        public static object DeserializeObject(string json)
        {
            object obj;
            if (TryDeserializeObject(json, out obj)) return obj;
            throw new System.Runtime.Serialization.SerializationException("Invalid JSON string");
        }

        private static object Convert(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var o = new JsonObject();
                    foreach (JProperty p in ((JObject)token).Properties()) o[p.Name] = Convert(p.Value);
                    return o;
                case JTokenType.Array:
                    var a = new JsonArray();
                    foreach (JToken item in (JArray)token) a.Add(Convert(item));
                    return a;
                case JTokenType.Integer: return token.Value<long>();
                case JTokenType.Float: return token.Value<double>();
                case JTokenType.Boolean: return token.Value<bool>();
                case JTokenType.Null: return null;
                default: return token.Value<string>();
            }
        }
    }
}
