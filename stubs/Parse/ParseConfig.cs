// Stands in for the Parse .NET SDK (a small REST client of parse-server).
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseConfig
    {
        readonly IDictionary<string, object> parameters;

        ParseConfig(IDictionary<string, object> parameters) { this.parameters = parameters; }

        public static ParseConfig CurrentConfig { get; private set; } = new ParseConfig(new Dictionary<string, object>());

        public static async Task<ParseConfig> GetAsync()
        {
            var response = await ParseClient.RequestAsync("GET", "config");
            CurrentConfig = new ParseConfig(ParseObject.Decode(response["params"]) as IDictionary<string, object> ?? new Dictionary<string, object>());
            return CurrentConfig;
        }

        public bool TryGetValue<T>(string key, out T result) => ParseObject.TryGet(parameters, key, out result);
    }
}
