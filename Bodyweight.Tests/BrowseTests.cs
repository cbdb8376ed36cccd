/*
 * Tests browsing published content: categories down to their workouts, a workout's page with its
 * exercises, video and share action, exercises grouped by tag, and extra-material videos. Each
 * test seeds uniquely named data on the server, starts the app logged out, and checks what the
 * screens show.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Parse;
using Xamarin.Forms;
using Xunit;
using static Bodyweight.Tests.AppHost;

namespace Bodyweight.Tests
{
	public class BrowseTests
	{
		/// <summary>
		/// Returns the server URL of the named file field, which the app is expected to print in
		/// its "open:" line.
		/// </summary>
		static string Url (ParseObject exercise, string file)
		{
			return exercise.Get<ParseFile> (file).Url.ToString ();
		}

		[Fact]
		public async Task BrowsesCategoriesToPublishedWorkouts ()
		{
			var root = await Category (Unique ("Root"));
			// The "B" and "A" prefixes fix the expected order: other must be listed before leaf,
			// the reverse of creation order.
			var leaf = await Category ("B " + Unique ("leaf"), root);
			var other = await Category ("A " + Unique ("leaf"), root);
			var exercises = new [] { await Exercise (Unique ("Push")), await Exercise (Unique ("Pull")) };
			var workout = await Workout (Unique ("Workout"), leaf, exercises);
			// This unpublished workout shares the category, and the final Single check confirms it
			// is not listed.
			var hidden = new ParseObject ("Workout") { ["name"] = Unique ("Draft"), ["category"] = leaf, ["published"] = false, ["exercises"] = new List<ParseObject> () };
			await Save (hidden);
			await Start ();

			var image = (await All<Image> ()).Single ();
			await WaitFor (() => image.Source?.ToString () == HeaderImageUrl, "the header image");
			await Tap (Name (root));
			var subCategories = await WaitFor (() => Top () is CategoryPage page ? ((ListView)page.Content).TemplatedItems.OfType<TextCell> ().Select (c => c.Text).ToList () : null, "the sub-categories");
			Assert.Equal (new [] { Name (other), Name (leaf) }, subCategories);

			await Tap (Name (leaf));
			var row = await Find<TextCell> (Name (workout));
			Assert.Equal ("1 min, 2 exercises", row.Detail);
			Assert.Single ((await All<TextCell> ()));
		}

		[Fact]
		public async Task WorkoutPageShowsItsExercisesOpensThemAndTheirVideosAndShares ()
		{
			var leaf = await Category (Unique ("Leaf"), await Category (Unique ("Root")));
			var exercises = new [] { await Exercise (Unique ("Push")), await Exercise (Unique ("Pull")) };
			var workout = await Workout (Unique ("Workout"), leaf, exercises, sets: 3, seconds: 30);
			await Start ();
			await Tap (Name (leaf.Get<ParseObject> ("parentCategory")));
			await Tap (Name (leaf));
			await Tap (Name (workout));

			await Shown<WorkoutPage> ();
			var labels = (await All<Label> ()).Select (l => l.Text).ToList ();
			// Each number is read from the label just before its unit label. The expected 6 equals
			// 3 sets × 2 exercises × (30 s work + 30 s rest) = 360 s.
			Assert.Equal ("6", labels [labels.IndexOf ("minutes") - 1]);
			Assert.Equal ("2", labels [labels.IndexOf ("exercises") - 1]);
			Assert.Equal (exercises.Select (Name), (await All<ImageCell> ()).Select (c => c.Text));

			await Tap ("Share this workout");
			// Share starts a chooser intent; the actual send intent is its EXTRA_INTENT extra,
			// whose text must be the workout name followed by a link ending in its object id.
			var chooser = await WaitFor (() => Android.Content.Context.StartedIntents.LastOrDefault (), "the chooser");
			var share = chooser.GetParcelableExtra ("android.intent.extra.INTENT");
			Assert.Equal (new [] { "android.intent.action.SEND", Name (workout) + " - http://share-host.example/share/" + workout.ObjectId }, new [] { share.Action, share.GetStringExtra ("android.intent.extra.TEXT") });

			await Tap (Name (exercises [1]));
			await Shown<ExercisePage> ();
			// Only the play icon has the play_icon.png source, and tapping it must open the second
			// exercise's video URL.
			var play = (await All<Image> ()).Single (i => i.Source.ToString () == "play_icon.png");
			await Tap (play);
			await Line ("open: " + Url (exercises [1], "videoFile"));
		}

		[Fact]
		public async Task ExercisesAreGroupedByTagAndOpenTheirPage ()
		{
			var tags = new [] { Unique ("b"), Unique ("a") };
			var both = await Exercise (Unique ("Both"), tags);
			var one = await Exercise (Unique ("One"), tags [0]);
			// Tags differing only in case must fall into one group named in uppercase, which holds
			// both Both and Upper; group names must be sorted.
			var upper = await Exercise (Unique ("Upper"), tags [1].ToUpper ());
			await Start ();
			await Menu ("Exercises");

			var page = await Shown<ExercisesPage> ();
			var list = (ListView)((StackLayout)page.Content).Children [0];
			// Groups are read only once refreshing stops, so a partly loaded source is not
			// checked.
			await WaitFor (() => !list.IsRefreshing, "the exercises");
			var groups = ((IEnumerable<ListGroup<Exercise>>)list.ItemsSource).ToList ();
			Assert.Equal (groups.Select (g => g.Name).OrderBy (n => n), groups.Select (g => g.Name));
			Assert.Equal (new [] { Name (both), Name (upper) }.OrderBy (n => n), groups.Single (g => g.Name == tags [1].ToUpper ()).Select (e => e.Name).OrderBy (n => n));
			Assert.Equal (new [] { Name (both), Name (one) }.OrderBy (n => n), groups.Single (g => g.Name == tags [0].ToUpper ()).Select (e => e.Name).OrderBy (n => n));

			await Tap (Name (one));
			var exercisePage = await Shown<ExercisePage> ();
			Assert.Equal (Name (one), exercisePage.Title);

			// once closed, its images no longer fade
			await On (() => exercisePage.Navigation.PopAsync ());
			// After the pop, the first image's opacity is sampled 35 times over about 3.5 s; a
			// single distinct value means no fade is still animating it.
			var image = (await All<Image> (exercisePage)).First ();
			var opacities = new HashSet<double> ();
			for (var i = 0; i < 35; i++, await Task.Delay (100)) opacities.Add (await On (() => image.Opacity));
			Assert.Single (opacities);
		}

		[Fact]
		public async Task ExtraMaterialOpensTheExercisesVideos ()
		{
			var exercise = await Exercise (Unique ("Video"));
			await Start ();
			await Menu ("Extra Material");

			await Tap (Name (exercise));
			await Line ("open: " + Url (exercise, "videoFile"));
		}
	}
}
