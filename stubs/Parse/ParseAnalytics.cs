// Stands in for the Parse .NET SDK (a small REST client of parse-server).
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Parse
{
    public static class ParseAnalytics
    {
        public static Task TrackAppOpenedAsync() => TrackEventAsync("AppOpened");

        public static Task TrackEventAsync(string name) => TrackEventAsync(name, null);

        public static Task TrackEventAsync(string name, IDictionary<string, string> dimensions) =>
            ParseClient.RequestAsync("POST", "events/" + Uri.EscapeDataString(name),
                dimensions == null ? new JsonObject() : new JsonObject { ["dimensions"] = ParseObject.Encode(dimensions) });
    }
}
