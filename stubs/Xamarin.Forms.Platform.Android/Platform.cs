// Stands in for Xamarin.Forms.Platform.Android: Forms.Init, the application activity and the renderer bases, with no drawing.
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
	public static class Forms
	{
		public static Context Context { get; private set; }

		public static void Init (Activity activity, Bundle bundle)
		{
			Context = activity;
			Device.OS = TargetPlatform.Android;
		}
	}
}

namespace Xamarin.Forms.Platform.Android
{
	public class FormsApplicationActivity : Activity
	{
		/// <summary>
		/// This only marks the application shown, which makes the main page appear and then runs
		/// OnStart. No renderers or views are created, unlike Xamarin.Forms.
		/// </summary>
		protected void LoadApplication (Application application)
		{
			application.SendShown ();
		}
	}

	public static class ColorExtensions
	{
		public static global::Android.Graphics.Color ToAndroid (this Color color)
		{
			return global::Android.Graphics.Color.FromArgb ((int)(color.A * 255), (int)(color.R * 255), (int)(color.G * 255), (int)(color.B * 255));
		}
	}

	public class ElementChangedEventArgs<TElement> : System.EventArgs where TElement : Element
	{
		public TElement OldElement { get; private set; }
	}

	public class VisualElementRenderer<TElement> : ViewGroup where TElement : VisualElement
	{
		/// <summary>
		/// This is never set, and OnElementChanged is never raised.
		/// </summary>
		public TElement Element { get; private set; }

		protected virtual void OnElementChanged (ElementChangedEventArgs<TElement> e)
		{
		}
	}

	public class ImageRenderer : VisualElementRenderer<Image>
	{
	}

	public class TableViewRenderer : VisualElementRenderer<TableView>
	{
		protected virtual TableViewModelRenderer GetModelRenderer (global::Android.Widget.ListView listView, TableView view)
		{
			return new TableViewModelRenderer (Context, listView, view);
		}
	}

	public class TableViewModelRenderer : Java.Lang.Object
	{
		readonly TableView view;

		public TableViewModelRenderer (Context context, global::Android.Widget.ListView listView, TableView view)
		{
			this.view = view;
		}

		protected Cell GetCellForPosition (int position)
		{
			return System.Linq.Enumerable.ElementAt (view.LogicalChildren, position) as Cell;
		}

		public virtual global::Android.Views.View GetView (int position, global::Android.Views.View convertView, ViewGroup parent)
		{
			return convertView;
		}
	}
}
