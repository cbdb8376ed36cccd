/*
 * Registers this renderer for every Xamarin.Forms TableView, so all table rows are built by
 * CustomTableViewModelRenderer, which recolours plain text cells.
 */
using Android.Content;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer (typeof(TableView), typeof(Bodyweight.Droid.CustomTableHeaderRenderer))]

namespace Bodyweight.Droid
{
    public class CustomTableHeaderRenderer : TableViewRenderer
    {
		protected override TableViewModelRenderer GetModelRenderer (global::Android.Widget.ListView listView, TableView view)
        {
			return new CustomTableViewModelRenderer(Context, listView, view);
        }
    }
}
