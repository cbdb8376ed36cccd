/*
 * Recolours TableView rows after the base renderer builds them. Only TextCell rows get dark grey
 * text and a light grey background on the row's second child view.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Bodyweight.Droid
{
    public class CustomTableViewModelRenderer : TableViewModelRenderer
    {
        public CustomTableViewModelRenderer(Context context, global::Android.Widget.ListView listView, TableView view) : base(context, listView, view)
        {
        }

		public override global::Android.Views.View GetView (int position, global::Android.Views.View convertView, ViewGroup parent)
        {
            var v = base.GetView (position, convertView, parent);

            var cellType = GetCellForPosition (position).GetType ();
            // This is an exact type match, so TextCell subclasses such as ImageCell keep the
            // default look.
            if(cellType != typeof(TextCell)) {
                return v;
            }

            // These casts assume the base renderer's layout nesting, and any other shape throws
            // InvalidCastException.
            var rowLayout = (LinearLayout)v;
            var textLayout = (LinearLayout)((LinearLayout)rowLayout.GetChildAt(0)).GetChildAt(1);
            var textView = (TextView)textLayout.GetChildAt(0);
            textView.SetTextColor(Color.FromHex("#444444").ToAndroid());

            rowLayout.GetChildAt(1).SetBackgroundColor(Color.FromHex ("#D7D7D7").ToAndroid());

            return v;
        }
    }
}
