// Stands in for the Parse .NET SDK (a small REST client of parse-server).
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Parse
{
    public static class ParseClient
    {
        public class Configuration
        {
            public string ApplicationId { get; set; }
            public string WindowsKey { get; set; }
            public string Server { get; set; }
        }

        internal static Configuration Config;
        static readonly HttpClient http = new HttpClient();

        public static void Initialize(Configuration configuration)
        {
            Config = configuration;
            ParseUser.Forget();
        }

        internal static Task<JsonNode> RequestAsync(string method, string path, JsonNode body = null, bool session = true) =>
            SendAsync(method, path, body == null ? null : new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json"), session ? ParseUser.CurrentUser?.SessionToken : null);

        internal static async Task<JsonNode> SendAsync(string method, string path, HttpContent content, string sessionToken)
        {
            var request = new HttpRequestMessage(new HttpMethod(method), Config.Server.TrimEnd('/') + "/" + path) { Content = content };
            request.Headers.Add("X-Parse-Application-Id", Config.ApplicationId);
            if (Config.WindowsKey != null) request.Headers.Add("X-Parse-Windows-Key", Config.WindowsKey);
            if (sessionToken != null) request.Headers.Add("X-Parse-Session-Token", sessionToken);
            using var response = await http.SendAsync(request);
            var text = await response.Content.ReadAsStringAsync();
            JsonNode json = null;
            try { json = JsonNode.Parse(text); } catch (JsonException) { }
            if (!response.IsSuccessStatusCode)
                throw new ParseException((int?)json?["code"] ?? (int)response.StatusCode, (string)json?["error"] ?? text);
            return json;
        }
    }

    public class ParseException : System.Exception
    {
        public ParseException(int code, string message) : base(message) { Code = code; }
        /// <summary>
        /// Code is a plain int here, while the Parse SDK's ParseException exposes an ErrorCode
        /// enum.
        /// </summary>
        public int Code { get; }
    }
}
