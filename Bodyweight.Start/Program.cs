// The start: does what Android does when the app's icon is tapped (creates the MainLauncher activity and runs its create on the main thread), then prints what the screen shows.
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Xamarin.Forms;

static class Program
{
	/// <summary>
	/// Follows NavigationPage.CurrentPage and MasterDetailPage.Detail until a page is neither; for
	/// example, a NavigationPage holding a MasterDetailPage whose Detail is a ContentPage gives
	/// that ContentPage.
	/// </summary>
	static Page Visible (Page page)
	{
		var next = page is NavigationPage nav ? nav.CurrentPage : page is MasterDetailPage md ? md.Detail : null;
		return next == null ? page : Visible (next);
	}

	static async Task<int> Main ()
	{
		// Single throws unless exactly one type in the app's assembly has an Activity attribute
		// with MainLauncher set.
		var launcher = typeof(Bodyweight.Droid.MainActivity).Assembly.GetTypes ()
			.Single (t => t.GetCustomAttributes (typeof(ActivityAttribute), false).Cast<ActivityAttribute> ().Any (a => a.MainLauncher));
		var activity = (Activity)Activator.CreateInstance (launcher);
		// Awaiting this makes polling start only after OnCreate has returned on the main thread.
		await Device.InvokeOnMainThreadAsync (() => activity.SendCreate ());

		Page shown = null;
		// Checks up to 300 times, 100 ms apart, which is about 30 seconds.
		for (var i = 0; i < 300; i++, await Task.Delay (100)) {
			var done = await Device.InvokeOnMainThreadAsync (() => {
				var app = Application.Current;
				var page = Visible (app.MainPage.Navigation.ModalStack.LastOrDefault () ?? app.MainPage);
				if (page != shown) Console.WriteLine ("page: " + page.GetType ().Name + " \"" + page.Title + "\"");
				shown = page;
				var list = (page as ContentPage)?.Content as ListView;
				// Keeps waiting until the visible content is a ListView that has stopped
				// refreshing.
				if (list == null || list.IsRefreshing) return false;
				foreach (var cell in list.TemplatedItems.OfType<TextCell> ()) Console.WriteLine ("  row: " + cell.Text + (cell.Detail == null ? "" : " (" + cell.Detail + ")"));
				return true;
			});
			if (done) return 0;
		}
		Console.WriteLine ("the screen did not finish loading");
		return 1;
	}
}
