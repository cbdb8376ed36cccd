/*
 * Lists exercises by name and thumbnail. The first load and every pull-to-refresh fetch them from
 * IExerciseStorage, and selecting one plays its video file.
 */
using Xamarin.Forms;
using XLabs.Ioc;

namespace Bodyweight
{
	public class ExtraMaterialPage : ExtendedContentPage
	{
		public ExtraMaterialPage ()
		{
			Title = "Extra Material";
			BackgroundColor = Color.White;
			Padding = 0.0;

			var videoList = new ListView {
				ItemTemplate = new DataTemplate (typeof(CachedImageCell)),
				IsPullToRefreshEnabled = true,
				SeparatorColor = Color.FromHex ("#D7D7D7"),
				IsRefreshing = true,
			};
			videoList.ItemTemplate.SetBinding (TextCell.TextProperty, "Name");
			videoList.ItemTemplate.SetBinding (CachedImageCell.ImageSourceProperty, "Thumbnail");
			videoList.ItemTemplate.SetValue (TextCell.TextColorProperty, Color.Black);

			// Loading happens only in this handler, so the BeginRefresh below is what fills the
			// list on first open.
			videoList.Refreshing += async (sender, e) => {
				videoList.ItemsSource = await Resolver.Resolve<IExerciseStorage> ().GetAsync ();
				videoList.IsRefreshing = false;
			};
			videoList.ItemSelected += (sender, e) => {
				if (e.SelectedItem == null) {
					return;
				}
				NativeController.ShowVideo (((Exercise)e.SelectedItem).VideoFile);
				// Clearing the selection lets the same item be picked again; the null check above
				// skips the event this raises.
				videoList.SelectedItem = null;
			};

			Content = videoList;
			videoList.BeginRefresh ();
		}
	}
}
