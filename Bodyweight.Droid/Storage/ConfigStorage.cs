/*
 * Reads the header image URL from Parse Config. It refetches the config from the server at most
 * once an hour, and all instances share that timing through a static timestamp.
 */
using System;
using System.Threading.Tasks;
using Parse;

namespace Bodyweight.Droid
{
    public class ConfigStorage : IConfigStorage
    {
		private static DateTime LastFetched = default(DateTime);
		private static async Task<ParseConfig> GetConfig() {
			if ((DateTime.Now - LastFetched).TotalHours > 1) {
				try {
					await ParseConfig.GetAsync();
                }
				catch (Exception) {
                    // A failure leaves LastFetched unchanged, so the next call retries, and the
                    // cached config is returned meanwhile.
                    return ParseConfig.CurrentConfig;
                }
				LastFetched = DateTime.Now;
            }
			return ParseConfig.CurrentConfig;
		}

        public async Task<string> HeaderImageUrl()
        {
            var config = await GetConfig();
            ParseFile file = null;
            if(!config.TryGetValue("MainHeaderImage", out file)){
                file = null;
            }
            return file == null ? "" : file.Url.ToString();
        }
    }
}
