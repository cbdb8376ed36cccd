// Stands in for Xamarin.Android's Mono.Android.
namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, int a = 255) { R = (byte)r; G = (byte)g; B = (byte)b; A = (byte)a; }

        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(int a, int r, int g, int b) => new Color(r, g, b, a);
    }

    /// <summary>
    /// Nothing is drawn. Save always gives 1, where Android gives the save count.
    /// </summary>
    public class Canvas : Java.Lang.Object
    {
        public int Save() => 1;
        public void Restore() { }
        public bool ClipPath(Path path) => true;
        public void DrawPath(Path path, Paint paint) { }
    }

    public class Path : Java.Lang.Object
    {
        public enum Direction { Ccw }

        public void AddCircle(float x, float y, float radius, Direction dir) { }
    }

    public class Paint : Java.Lang.Object
    {
        public enum Style { Stroke }

        public bool AntiAlias { get; set; }
        public float StrokeWidth { get; set; }
        public Color Color { get; set; }

        public void SetStyle(Style style) { }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object { }
}
