// Stands in for Xamarin.Android's Mono.Android.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public static readonly List<Intent> StartedIntents = new List<Intent>();

        /// <summary>
        /// This records and prints the intent, where Android would launch an activity.
        /// </summary>
        public void StartActivity(Intent intent)
        {
            lock (StartedIntents) StartedIntents.Add(intent);
            Console.WriteLine("intent: " + intent.Action + " " + string.Join(" ", intent.extras.Select(e => e.Key + "=" + e.Value)));
        }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraText = "android.intent.extra.TEXT";

        public Intent(string action) { Action = action; }

        public string Action { get; set; }
        public string Type { get; set; }
        internal readonly Dictionary<string, string> extras = new Dictionary<string, string>();
        Intent chooserTarget;

        public Intent PutExtra(string name, string value) { extras[name] = value; return this; }
        public string GetStringExtra(string name) => extras.TryGetValue(name, out var v) ? v : null;
        /// <summary>
        /// Only a chooser's target comes back here. Any other name gives null, unlike Android.
        /// </summary>
        public Intent GetParcelableExtra(string name) => name == "android.intent.extra.INTENT" ? chooserTarget : null;
        public Intent SetType(string type) { Type = type; return this; }

        public static Intent CreateChooser(Intent target, string title) =>
            new Intent(ActionChooser) { chooserTarget = target }.PutExtra("android.intent.extra.TITLE", title);
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }

    public enum ScreenOrientation { Portrait = 1 }
}
