// Stands in for Xamarin.Android's Mono.Android.
using System;
using Android.Content;
using Android.Graphics;

namespace Android.Views
{
    public enum LayerType { Software }

    [Flags]
    public enum WindowManagerFlags { KeepScreenOn = 128 }

    public class Window : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; private set; }
        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;
    }

    public class View : Java.Lang.Object
    {
        /// <summary>
        /// This is never set here, so it is always null. An Android view gets its context when it
        /// is constructed.
        /// </summary>
        public Context Context { get; }
        public int Width { get; set; }
        public int Height { get; set; }
        public void SetLayerType(LayerType layerType, Paint paint) { }
        public void SetBackgroundColor(Color color) { }
    }

    public class ViewGroup : View
    {
        // Nothing adds child views here, so there is none to hand back.
        public View GetChildAt(int index) => null;

        protected virtual bool DrawChild(Canvas canvas, View child, long drawingTime) => true;
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class LinearLayout : ViewGroup
    {
    }

    public class ListView : ViewGroup
    {
    }

    public class TextView : View
    {
        public void SetTextColor(Color color) { }
    }
}
