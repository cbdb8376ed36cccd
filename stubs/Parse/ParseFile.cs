// Stands in for the Parse .NET SDK (a small REST client of parse-server).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseFile
    {
        static readonly Dictionary<string, string> types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            [".jpg"] = "image/jpeg", [".jpeg"] = "image/jpeg", [".png"] = "image/png", [".gif"] = "image/gif",
            [".mp4"] = "video/mp4", [".txt"] = "text/plain", [".json"] = "application/json"
        };
        readonly byte[] data;

        public ParseFile(string name, byte[] data)
        {
            Name = name;
            this.data = data;
        }

        internal ParseFile(string name, Uri url)
        {
            Name = name;
            Url = url;
        }

        public string Name { get; private set; }
        public Uri Url { get; private set; }

        public async Task SaveAsync()
        {
            var content = new ByteArrayContent(data);
            content.Headers.ContentType = new MediaTypeHeaderValue(types.TryGetValue(Path.GetExtension(Name), out var type) ? type : "application/octet-stream");
            var response = await ParseClient.SendAsync("POST", "files/" + Uri.EscapeDataString(Name), content, ParseUser.CurrentUser?.SessionToken);
            Name = (string)response["name"];
            Url = new Uri((string)response["url"]);
        }
    }
}
