// Stands in for Xamarin.Android's Mono.Android.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;

namespace Android.Views
{
    public enum LayerType { None, Software, Hardware }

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
        public View() { }
        public View(Context context) { Context = context; }

        public Context Context { get; }
        public int Width { get; set; }
        public int Height { get; set; }
        public void SetLayerType(LayerType layerType, Paint paint) { }
        public void SetBackgroundColor(Color color) { }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public ViewGroup() { }
        public ViewGroup(Context context) : base(context) { }

        public int ChildCount => children.Count;
        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
        public void AddView(View child) => children.Add(child);

        protected virtual bool DrawChild(Canvas canvas, View child, long drawingTime) => true;
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class LinearLayout : ViewGroup
    {
        public LinearLayout() { }
        public LinearLayout(Context context) : base(context) { }
    }

    public class ListView : ViewGroup
    {
        public ListView() { }
        public ListView(Context context) : base(context) { }
    }

    public class ImageView : View
    {
        public ImageView() { }
        public ImageView(Context context) : base(context) { }
    }

    public class TextView : View
    {
        public TextView() { }
        public TextView(Context context) : base(context) { }

        public string Text { get; set; }
        public void SetTextColor(Color color) { }
    }
}
