/*
 * Starts the Android app: it sets up the Parse client, initialises Xamarin.Forms, builds an XLabs
 * IoC container that maps device services and the app's storage interfaces to implementations,
 * installs it as the global resolver, wires dialogs and dependency services, then loads the shared
 * App. Activity results are passed to the billing handler held by ServiceConnection.
 */
using System;

using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using XLabs.Forms;
using Parse;
using Xamarin.InAppBilling;

namespace Bodyweight.Droid
{
    /// <summary>
    /// Because orientation and screen-size changes are declared as handled, rotation does not
    /// recreate the activity or rerun OnCreate.
    /// </summary>
    [Activity (MainLauncher = true, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation= ScreenOrientation.Portrait)]
    public class MainActivity : XFormsApplicationDroid
    {
        public InAppBillingServiceConnection ServiceConnection;

        protected override void OnCreate (Bundle bundle)
        {
            base.OnCreate (bundle);
            // The server URL comes from the PARSE_SERVER_URL environment variable, or the fixed
            // URL when that variable is unset.
            ParseClient.Initialize(new ParseClient.Configuration {
                ApplicationId = "YOUR_PARSE_APPLICATION_ID",
                WindowsKey = "YOUR_PARSE_CLIENT_KEY",
                Server = System.Environment.GetEnvironmentVariable ("PARSE_SERVER_URL") ?? "https://parse-server.example/parse/"
            });
            // These async calls are not awaited, so startup continues while they run.
            ParseUser.EnableRevocableSessionAsync();
            ParseAnalytics.TrackAppOpenedAsync();
            Xamarin.Forms.Forms.Init (this, bundle);

            var container = new XLabs.Ioc.SimpleContainer();
            container.Register<XLabs.Platform.Device.IDevice> (t => XLabs.Platform.Device.AndroidDevice.CurrentDevice);
            // Display and Network are resolved through the IDevice registration, so both come from
            // the same current device.
            container.Register<XLabs.Platform.Device.IDisplay>(t => t.Resolve<XLabs.Platform.Device.IDevice>().Display) ;
            container.Register<XLabs.Platform.Services.INetwork>(t=> t.Resolve<XLabs.Platform.Device.IDevice>().Network);
            container.Register<IExerciseStorage, ExerciseStorage>();
            container.Register<IWorkoutStorage, WorkoutStorage>();
            container.Register<ICategoryStorage, CategoryStorage>();
            container.Register<IUserStorage, UserStorage>();
            container.Register<IAnalyticsStorage, AnalyticsStorage>();
            container.Register<INativeControllers, NativeControllers>();
            container.Register<IConfigStorage, ConfigStorage>();
            container.Register<Acr.UserDialogs.IUserDialogs>(d => Acr.UserDialogs.UserDialogs.Instance);

            // Only the first resolver is installed; if the activity is created again, the earlier
            // container stays in use.
            if (!XLabs.Ioc.Resolver.IsSet)
            {
                XLabs.Ioc.Resolver.SetResolver(container.GetResolver());
            }

            // The delegate reads the Forms context each time dialogs need an activity.
            Acr.UserDialogs.UserDialogs.Init(() => (Activity)Xamarin.Forms.Forms.Context);
            Xamarin.Forms.DependencyService.Register<BodyweightTextToSpeechService> ();
            Xamarin.Forms.DependencyService.Register<XLabs.Platform.Services.Media.MediaPicker>();

            // This runs last, so App can resolve every service registered above.
            LoadApplication (new App ());
        }

        protected override void OnActivityResult (int requestCode, Android.App.Result resultCode, Android.Content.Intent data) {
            this.ServiceConnection.BillingHandler.HandleActivityResult (requestCode, resultCode, data);
        }
    }
}
