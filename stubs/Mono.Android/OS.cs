// Stands in for Xamarin.Android's Mono.Android.
namespace Android.OS
{
    public class Bundle : Java.Lang.Object { }

    public enum BuildVersionCodes { JellyBeanMr2 = 18, Lollipop = 21 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Settable here. Android reports the device's level.
            /// </summary>
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.Lollipop;
        }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }
}
