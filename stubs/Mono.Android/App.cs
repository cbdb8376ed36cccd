// Stands in for Xamarin.Android's Mono.Android.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public enum Result { Canceled = 0, Ok = -1 }

    public class Activity : Context
    {
        public Window Window { get; } = new Window();

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        /// <summary>
        /// This only prints. Unlike Android, no activity starts, and OnActivityResult runs only
        /// through SendActivityResult.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Console.WriteLine("activity: start for result " + intent?.Action + " " + requestCode);
        }

        public void SendCreate(Bundle bundle = null) => OnCreate(bundle);
        public void SendActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }
}
