// Stands in for Xamarin.Forms (value types, enums and image sources): plain values, no rendering.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Xamarin.Forms
{
	public enum TextAlignment { Start, Center }
	public enum LineBreakMode { TailTruncation }
	[Flags] public enum FontAttributes { None = 0, Bold = 1 }
	public enum Aspect { AspectFit, Fill }
	public enum StackOrientation { Horizontal }
	public enum TableIntent { Menu, Settings }
	public enum GridUnitType { Absolute, Star, Auto }
	public enum ToolbarItemOrder { Default }

	public struct Color
	{
		/// <summary>
		/// Components are stored as given, so values outside 0 to 1 survive; Xamarin.Forms clamps
		/// them.
		/// </summary>
		public Color (double r, double g, double b, double a = 1)
		{
			R = r;
			G = g;
			B = b;
			A = a;
		}

		public double R { get; }
		public double G { get; }
		public double B { get; }
		public double A { get; }

		public static readonly Color Default = new Color (-1, -1, -1, -1);
		public static readonly Color Transparent = new Color (0, 0, 0, 0);
		public static readonly Color White = new Color (1, 1, 1);
		public static readonly Color Black = new Color (0, 0, 0);
		public static readonly Color Gray = FromHex ("#808080");

		public static Color FromRgb (int r, int g, int b)
		{
			return new Color (r / 255.0, g / 255.0, b / 255.0);
		}

		public static Color FromHex (string hex)
		{
			// Only six-digit #RRGGBB reads as in Xamarin.Forms. Alpha digits are dropped, so
			// #80FF0000 gives opaque red. #F00 reads as 0xF00, giving green 15/255 and no red. A
			// bad string throws FormatException, where Xamarin.Forms returns Color.Default.
			var rgb = int.Parse (hex.TrimStart ('#'), NumberStyles.HexNumber);
			return FromRgb (rgb >> 16 & 255, rgb >> 8 & 255, rgb & 255);
		}
	}

	public struct Thickness
	{
		public Thickness (double uniformSize) : this (uniformSize, uniformSize)
		{
		}

		public Thickness (double horizontalSize, double verticalSize) : this (horizontalSize, verticalSize, horizontalSize, verticalSize)
		{
		}

		public Thickness (double left, double top, double right, double bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public double Left { get; }
		public double Top { get; }
		public double Right { get; }
		public double Bottom { get; }

		public static implicit operator Thickness (double uniformSize)
		{
			return new Thickness (uniformSize);
		}
	}

	public struct Point
	{
		public Point (double x, double y)
		{
			X = x;
			Y = y;
		}

		public double X { get; }
		public double Y { get; }
	}

	public struct LayoutOptions
	{
		public LayoutOptions (string alignment, bool expands)
		{
			Alignment = alignment;
			Expands = expands;
		}

		public string Alignment { get; }
		public bool Expands { get; }

		public static readonly LayoutOptions Start = new LayoutOptions ("Start", false);
		public static readonly LayoutOptions Center = new LayoutOptions ("Center", false);
		public static readonly LayoutOptions End = new LayoutOptions ("End", false);
		public static readonly LayoutOptions Fill = new LayoutOptions ("Fill", false);
		public static readonly LayoutOptions StartAndExpand = new LayoutOptions ("Start", true);
		public static readonly LayoutOptions CenterAndExpand = new LayoutOptions ("Center", true);
		public static readonly LayoutOptions EndAndExpand = new LayoutOptions ("End", true);
		public static readonly LayoutOptions FillAndExpand = new LayoutOptions ("Fill", true);
	}

	public struct GridLength
	{
		public GridLength (double value, GridUnitType type = GridUnitType.Absolute)
		{
			Value = value;
			GridUnitType = type;
		}

		public double Value { get; }
		public GridUnitType GridUnitType { get; }

		public static readonly GridLength Auto = new GridLength (1, GridUnitType.Auto);
	}

	public class RowDefinition
	{
		public GridLength Height { get; set; }
	}

	public class ColumnDefinition
	{
		public GridLength Width { get; set; }
	}

	public class Keyboard
	{
		public static readonly Keyboard Default = new Keyboard ();
		public static readonly Keyboard Email = new Keyboard ();
	}

	public class Easing
	{
		public static readonly Easing Linear = new Easing ();
	}

	public class Span
	{
		public string Text { get; set; }
		public FontAttributes FontAttributes { get; set; }
	}

	public class FormattedString
	{
		public IList<Span> Spans { get; } = new List<Span> ();
	}

	public abstract class ImageSource
	{
		public static ImageSource FromFile (string file)
		{
			return new FileImageSource { File = file };
		}

		public static ImageSource FromUri (Uri uri)
		{
			return new UriImageSource { Uri = uri };
		}

		public static implicit operator ImageSource (string source)
		{
			Uri uri;
			// Only schemes starting with http give a UriImageSource here. Xamarin.Forms gives one
			// for any absolute non-file URI, so ftp text becomes a file source in this stub.
			return source != null && Uri.TryCreate (source, UriKind.Absolute, out uri) && uri.Scheme.StartsWith ("http") ? FromUri (uri) : FromFile (source);
		}
	}

	public class FileImageSource : ImageSource
	{
		public string File { get; set; }

		public override string ToString ()
		{
			return File;
		}

		public static implicit operator FileImageSource (string file)
		{
			return new FileImageSource { File = file };
		}
	}

	public class UriImageSource : ImageSource
	{
		public Uri Uri { get; set; }

		public override string ToString ()
		{
			return Uri?.ToString ();
		}
	}

	public class SelectedItemChangedEventArgs : EventArgs
	{
		public SelectedItemChangedEventArgs (object selectedItem)
		{
			SelectedItem = selectedItem;
		}

		public object SelectedItem { get; private set; }
	}

	public class ItemTappedEventArgs : EventArgs
	{
		public ItemTappedEventArgs (object item)
		{
			Item = item;
		}

		public object Item { get; private set; }
	}

	[AttributeUsage (AttributeTargets.Assembly, AllowMultiple = true)]
	public class ExportRendererAttribute : Attribute
	{
		public ExportRendererAttribute (Type handler, Type target)
		{
			Handler = handler;
			Target = target;
		}

		public Type Handler { get; private set; }
		public Type Target { get; private set; }
	}
}
