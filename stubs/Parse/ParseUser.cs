// Stands in for the Parse .NET SDK (a small REST client of parse-server).
using System;
using System.IO;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseUser : ParseObject
    {
        static ParseUser current;
        static bool loaded;

        public ParseUser() : base("_User") { }

        internal override string Path => "users";
        internal string SessionToken => data.TryGetValue("sessionToken", out var token) ? token as string : null;
        public string Username { get => data.TryGetValue("username", out var v) ? v as string : null; set => this["username"] = value; }
        public string Email { get => data.TryGetValue("email", out var v) ? v as string : null; set => this["email"] = value; }
        public string Password { set => this["password"] = value; }

        public static ParseUser CurrentUser
        {
            get
            {
                if (!loaded && ParseClient.Config != null)
                {
                    loaded = true;
                    if (File.Exists(FilePath))
                        current = (ParseUser)FromJson("_User", (JsonObject)JsonNode.Parse(File.ReadAllText(FilePath)));
                }
                return current;
            }
        }

        static string FilePath => System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Parse", ParseClient.Config.ApplicationId, "currentUser");

        /// <summary>
        /// Signing up here only saves, with no checks, unlike the Parse SDK, which refuses a user
        /// that is already signed up or has an empty username or password.
        /// </summary>
        public Task SignUpAsync() => SaveAsync();

        /// <summary>
        /// A new user saved here is signed up and becomes current, unlike the Parse SDK, which
        /// refuses to save a user that has not signed up.
        /// </summary>
        public override async Task SaveAsync()
        {
            var isNew = ObjectId == null;
            await base.SaveAsync();
            data.Remove("password");
            if (isNew || this == CurrentUser) SetCurrent(this);
        }

        public static async Task<ParseUser> LogInAsync(string username, string password)
        {
            var body = new JsonObject { ["username"] = username, ["password"] = password };
            var user = (ParseUser)FromJson("_User", (JsonObject)await ParseClient.RequestAsync("POST", "login", body, false));
            SetCurrent(user);
            return user;
        }

        public static void LogOut()
        {
            current = null;
            loaded = true;
            if (ParseClient.Config != null && File.Exists(FilePath)) File.Delete(FilePath);
        }

        public static Task RequestPasswordResetAsync(string email) =>
            ParseClient.RequestAsync("POST", "requestPasswordReset", new JsonObject { ["email"] = email }, false);

        public static async Task EnableRevocableSessionAsync()
        {
            var user = CurrentUser;
            if (user?.SessionToken == null || user.SessionToken.StartsWith("r:")) return;
            var session = await ParseClient.RequestAsync("POST", "upgradeToRevocableSession");
            user.data["sessionToken"] = (string)session["sessionToken"];
            SetCurrent(user);
        }

        internal static void Forget()
        {
            current = null;
            loaded = false;
        }

        static void SetCurrent(ParseUser user)
        {
            current = user;
            loaded = true;
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, user.ToJson().ToJsonString());
        }
    }
}
