// Stands in for the Parse .NET SDK (a small REST client of parse-server).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseQuery<T> where T : ParseObject
    {
        readonly string className;
        readonly JsonObject where = new JsonObject();
        readonly List<string> order = new List<string>();
        readonly List<string> include = new List<string>();
        int? limit;

        internal ParseQuery(string className) { this.className = className; }

        /// <summary>
        /// These methods change this query and return it, unlike the Parse SDK, whose queries are
        /// immutable: each method there returns a new query, and OrderBy replaces the earlier
        /// order.
        /// </summary>
        public ParseQuery<T> WhereEqualTo(string key, object value) { where[key] = ParseObject.Encode(value); return this; }
        public ParseQuery<T> OrderBy(string key) { order.Add(key); return this; }
        public ParseQuery<T> OrderByDescending(string key) { order.Add("-" + key); return this; }
        public ParseQuery<T> Include(string key) { include.Add(key); return this; }
        public ParseQuery<T> Limit(int count) { limit = count; return this; }

        public async Task<IEnumerable<T>> FindAsync() => Results(await Request(where, limit));

        public async Task<T> GetAsync(string objectId)
        {
            var byId = (JsonObject)where.DeepClone();
            byId["objectId"] = objectId;
            return Results(await Request(byId, 1)).FirstOrDefault() ?? throw new ParseException(101, "Object not found.");
        }

        public async Task<int> CountAsync() => (int)(await Request(where, 0, "&count=1"))["count"];

        Task<JsonNode> Request(JsonObject constraints, int? max, string extra = "")
        {
            var query = "?where=" + Uri.EscapeDataString(constraints.ToJsonString()) + extra;
            if (order.Count > 0) query += "&order=" + Uri.EscapeDataString(string.Join(",", order));
            if (include.Count > 0) query += "&include=" + Uri.EscapeDataString(string.Join(",", include));
            if (max != null) query += "&limit=" + max;
            return ParseClient.RequestAsync("GET", "classes/" + className + query);
        }

        List<T> Results(JsonNode response) =>
            ((JsonArray)response["results"]).Select(json => (T)ParseObject.FromJson(className, (JsonObject)json)).ToList();
    }
}
