// Stands in for Xamarin.Android's Mono.Android.
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        /// <summary>
        /// No Java peer is released here, unlike Mono.Android.
        /// </summary>
        public void Dispose() { }
    }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        public Locale(string language) { }
    }
}
