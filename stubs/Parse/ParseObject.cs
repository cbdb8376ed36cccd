// Stands in for the Parse .NET SDK (a small REST client of parse-server).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseObject
    {
        internal readonly Dictionary<string, object> data = new Dictionary<string, object>();
        readonly Dictionary<string, List<object>> added = new Dictionary<string, List<object>>();
        readonly HashSet<string> changed = new HashSet<string>();

        public ParseObject(string className)
        {
            ClassName = className;
            IsDataAvailable = true;
        }

        internal string ClassName { get; }
        internal virtual string Path => "classes/" + ClassName;
        public string ObjectId { get; set; }
        public DateTime? CreatedAt { get; private set; }
        public DateTime? UpdatedAt { get; private set; }
        public bool IsDataAvailable { get; private set; }

        public object this[string key]
        {
            get => data[key];
            set { data[key] = value; changed.Add(key); added.Remove(key); }
        }

        public bool ContainsKey(string key) => data.ContainsKey(key);

        public T Get<T>(string key) => ConvertTo<T>(data[key]);

        public bool TryGetValue<T>(string key, out T result) => TryGet(data, key, out result);

        public void AddToList(string key, object value)
        {
            var list = data.TryGetValue(key, out var old) && old is IEnumerable items ? items.Cast<object>().ToList() : new List<object>();
            list.Add(value);
            data[key] = list;
            if (!changed.Contains(key) || added.ContainsKey(key))
            {
                changed.Add(key);
                if (!added.ContainsKey(key)) added[key] = new List<object>();
                added[key].Add(value);
            }
        }

        public virtual async Task SaveAsync()
        {
            var body = new JsonObject();
            foreach (var key in changed)
                body[key] = added.TryGetValue(key, out var objects)
                    ? new JsonObject { ["__op"] = "Add", ["objects"] = Encode(objects) }
                    : Encode(data[key]);
            var isNew = ObjectId == null;
            // Nested objects go out only as pointers, so an unsaved one is sent with a null
            // objectId. The Parse SDK saves such children first.
            Merge((JsonObject)await ParseClient.RequestAsync(isNew ? "POST" : "PUT", isNew ? Path : Path + "/" + ObjectId, body, !(isNew && this is ParseUser)));
            changed.Clear();
            added.Clear();
        }

        public Task DeleteAsync() => ParseClient.RequestAsync("DELETE", Path + "/" + ObjectId);

        public static ParseQuery<ParseObject> GetQuery(string className) => new ParseQuery<ParseObject>(className);

        internal void Merge(JsonObject json)
        {
            foreach (var (key, value) in json)
            {
                if (key == "objectId") ObjectId = (string)value;
                else if (key == "createdAt") CreatedAt = ParseDate((string)value);
                else if (key == "updatedAt") UpdatedAt = ParseDate((string)value);
                else if (key != "__type" && key != "className") data[key] = Decode(value);
            }
            UpdatedAt ??= CreatedAt;
            IsDataAvailable = true;
        }

        internal JsonObject ToJson()
        {
            var json = new JsonObject { ["objectId"] = ObjectId, ["createdAt"] = FormatDate(CreatedAt), ["updatedAt"] = FormatDate(UpdatedAt) };
            foreach (var (key, value) in data) json[key] = Encode(value);
            return json;
        }

        internal static ParseObject FromJson(string className, JsonObject json)
        {
            // Only _User gets a subclass here; every other class comes back as a plain
            // ParseObject. The Parse SDK instead builds any subclass registered for that class
            // name.
            var obj = className == "_User" ? new ParseUser() : new ParseObject(className);
            obj.Merge(json);
            return obj;
        }

        internal static JsonNode Encode(object value) => value switch
        {
            null => null,
            ParseObject o => new JsonObject { ["__type"] = "Pointer", ["className"] = o.ClassName, ["objectId"] = o.ObjectId },
            ParseFile f => new JsonObject { ["__type"] = "File", ["name"] = f.Name, ["url"] = f.Url?.ToString() },
            DateTime d => new JsonObject { ["__type"] = "Date", ["iso"] = FormatDate(d) },
            string or IDictionary<string, string> => JsonSerializer.SerializeToNode(value),
            IDictionary<string, object> map => new JsonObject(map.Select(p => KeyValuePair.Create(p.Key, Encode(p.Value)))),
            IEnumerable items => new JsonArray(items.Cast<object>().Select(Encode).ToArray()),
            _ => JsonSerializer.SerializeToNode(value)
        };

        internal static object Decode(JsonNode node)
        {
            switch (node)
            {
                case JsonArray array:
                    return array.Select(Decode).ToList();
                case JsonObject json:
                    var type = (string)json["__type"];
                    if (type == "Pointer" || type == "Object")
                    {
                        var obj = FromJson((string)json["className"], json);
                        obj.IsDataAvailable = type == "Object";
                        return obj;
                    }
                    if (type == "File") return new ParseFile((string)json["name"], new Uri((string)json["url"]));
                    if (type == "Date") return ParseDate((string)json["iso"]);
                    return json.ToDictionary(p => p.Key, p => Decode(p.Value));
                case JsonValue value:
                    return value.GetValueKind() switch
                    {
                        JsonValueKind.String => (string)value,
                        JsonValueKind.Number => value.TryGetValue(out long l) ? (object)l : (double)value,
                        JsonValueKind.True or JsonValueKind.False => (bool)value,
                        _ => null
                    };
            }
            return null;
        }

        internal static bool TryGet<T>(IDictionary<string, object> values, string key, out T result)
        {
            result = default;
            if (!values.TryGetValue(key, out var value)) return false;
            try { result = ConvertTo<T>(value); return true; }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is ArgumentException) { return false; }
        }

        static T ConvertTo<T>(object value)
        {
            if (value is T same) return same;
            var type = typeof(T);
            if (value is IEnumerable items && !(value is string) && type.IsGenericType)
            {
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(type.GetGenericArguments()[0]));
                foreach (var item in items) list.Add(item);
                return (T)list;
            }
            return (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
        }

        static DateTime ParseDate(string iso) => DateTime.Parse(iso, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);

        static string FormatDate(DateTime? date) => date?.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
    }
}
