/*
 * Tests My workouts for a signed-in user: the account requirement, listing only the user's own
 * workouts, and creating, editing and deleting them. Workouts are seeded with an owner, so they
 * are unpublished and linked by belongsTo. Results are checked on screen and through server
 * queries in Saved.
 */
using System.Linq;
using System.Threading.Tasks;
using Parse;
using Xamarin.Forms;
using Xunit;
using static Bodyweight.Tests.AppHost;

namespace Bodyweight.Tests
{
	public class MyWorkoutsTests
	{
		static async Task<MyWorkoutsPage> OpenMyWorkouts (ParseUser user)
		{
			await Start (user);
			await Tap ("My workouts");
			return await Shown<MyWorkoutsPage> ();
		}

		static Task<string[]> Rows (Page page)
		{
			// Returns null while the page's single ListView is refreshing, which WaitFor treats as
			// not ready, and then the texts of every text cell on the page.
			return WaitFor (() => Descendants (page).OfType<ListView> ().Single ().IsRefreshing ? null : Descendants (page).OfType<TextCell> ().Select (c => c.Text).ToArray (), "the list");
		}

		static async Task<double> HintOpacity ()
		{
			var hint = await Find<Label> ("It's easy to create a workout - Just tap \"create\" in the upper right corner! If you want to remove a saved workout, select the workout and press \"delete\" in the next window.");
			// The hint's visibility is read from its parent view's opacity: 1 for an empty list, 0
			// once it has workouts.
			return ((View)hint.Parent).Opacity;
		}

		static Task<ParseObject> Saved (ParseUser user, string name)
		{
			// Matches the user's workout by exact name with exercises included; SingleOrDefault
			// gives null after deletion and throws if two match.
			return ParseObject.GetQuery ("Workout").WhereEqualTo ("belongsTo", user).WhereEqualTo ("name", name).Include ("exercises").FindAsync ().ContinueWith (t => t.Result.SingleOrDefault ());
		}

		[Fact]
		public async Task MyWorkoutsNeedAnAccount ()
		{
			await Start ();
			await Tap ("My workouts");
			await Shown<AccountPage> ();
			await Line ("toast: You need to create an account to use this feature");
		}

		[Fact]
		public async Task MyWorkoutsListsTheUsersOwnInNameOrderOrTheHint ()
		{
			var other = await SignUp ();
			// Another user's workout must not appear, so the first listing is empty with the hint
			// fully visible.
			await Workout (Unique ("Theirs"), null, new ParseObject[0], owner: other);
			var user = await SignUp ();
			var page = await OpenMyWorkouts (user);
			Assert.Empty (await Rows (page));
			Assert.Equal (1, await HintOpacity ());

			var b = await Workout ("B " + Unique ("mine"), null, new ParseObject[0], owner: user);
			var a = await Workout ("A " + Unique ("mine"), null, new ParseObject[0], owner: user);
			page = await OpenMyWorkouts (user);
			// The "A" workout is created after "B" but must be listed first, so the list follows
			// name order, not creation order.
			Assert.Equal (new [] { Name (a), Name (b) }, await Rows (page));
			Assert.Equal (0, await HintOpacity ());
		}

		[Fact]
		public async Task CreatesAWorkout ()
		{
			var tag = Unique ("tag");
			var first = await Exercise (Unique ("First"), tag);
			var second = await Exercise (Unique ("Second"), tag);
			var user = await SignUp ();
			var name = Unique ("Created");
			var page = await OpenMyWorkouts (user);

			await Tap ("Create");
			await Shown<WorkoutCreatePage> ();
			await Tap ("Save");
			// Saving without a name, and then without exercises, must each be refused with its own
			// alert.
			await Answer ("Enter Name", false);
			await Type ("Enter a name for your workout...", name);
			await Tap ("Save");
			await Answer ("Choose Exercises", false);
			// "Number of sets" is picked twice, so the last choice, 2, wins; the server check at
			// the end expects 2 sets, 30 s work and 15 s rest.
			foreach (var pick in new [] { "Number of sets", "3", "Number of sets", "2", "Workout time", "30 s", "Rest time", "15 s" }) await Tap (pick);
			await Tap ("Add exercises...");
			await Tap (Name (first));
			await Tap (Name (second));
			// A tapped exercise in the picker must show as checked. After Add, tapping First in
			// the form asks to remove it, leaving only Second to be saved.
			Assert.True (((CachedCheckboxImageCell)await Find<TextCell> (Name (second))).Check);
			await Tap ("Add");
			await Tap (Name (first));
			await Answer ("Remove Exercise", true);
			await WaitFor (() => Descendants (Top ()).OfType<TextCell> ().All (c => c.Text != Name (first)), "the exercise removed");
			await Tap ("Save");

			Assert.Same (page, await Shown<MyWorkoutsPage> ());
			Assert.Equal (new [] { name }, await Rows (page));
			var saved = await Saved (user, name);
			Assert.Equal (new object[] { 2, 30, 15 }, new object[] { saved.Get<int> ("numberOfSets"), saved.Get<int> ("workoutInterval"), saved.Get<int> ("restInterval") });
			Assert.Equal (second.ObjectId, saved.Get<System.Collections.Generic.IList<ParseObject>> ("exercises").Single ().ObjectId);
		}

		[Fact]
		public async Task EditedWorkoutShowsItsChanges ()
		{
			var user = await SignUp ();
			var exercises = new [] { await Exercise (Unique ("Keep")), await Exercise (Unique ("Drop")) };
			var workout = await Workout (Unique ("Old"), null, exercises, sets: 1, seconds: 10, owner: user);
			var name = Unique ("New");
			await OpenMyWorkouts (user);
			await Tap (Name (workout));
			var page = await Shown<WorkoutPage> ();

			await Tap ("Edit");
			Assert.Equal (Name (workout), ((EntryCell)await Find<Element> ("Enter a name for your workout...")).Text);
			await Type ("Enter a name for your workout...", name);
			await Tap ("Number of sets");
			await Tap ("4");
			await Tap (Name (exercises [1]));
			await Answer ("Remove Exercise", true);
			await Tap ("Save");

			await WaitFor (() => Top () == page && page.Title == name, "the workout page with the changes");
			await Find<ImageCell> (Name (exercises [0]));
			// The label list is kept only once the number before "exercises" reads 1, which makes
			// the check wait for the page to refresh; minutes are then expected to be 2.
			var labels = await WaitFor (() => Descendants (page).OfType<Label> ().Select (l => l.Text).ToList () is var l && l [l.IndexOf ("exercises") - 1] == "1" ? l : null, "one exercise");
			Assert.Equal ("2", labels [labels.IndexOf ("minutes") - 1]);
			Assert.Equal (4, (await Saved (user, name)).Get<int> ("numberOfSets"));
		}

		[Fact]
		public async Task DeletesAWorkoutFromItsPageOrFromTheList ()
		{
			var user = await SignUp ();
			var fromPage = await Workout (Unique ("Page"), null, new ParseObject[0], owner: user);
			var fromList = await Workout (Unique ("List"), null, new ParseObject[0], owner: user);
			var list = await OpenMyWorkouts (user);

			await Tap (Name (fromPage));
			await Tap ("Delete");
			await Answer ("Delete workout", true);
			Assert.Same (list, await Shown<MyWorkoutsPage> ());
			Assert.Equal (new [] { Name (fromList) }, await Rows (list));
			Assert.Null (await Saved (user, Name (fromPage)));

			var cell = await Find<TextCell> (Name (fromList));
			// Deleting from the list goes through the cell's Delete context action, tapped as a
			// menu item, and no confirmation alert is answered.
			await Tap (cell.ContextActions.Single (a => a.Text == "Delete"));
			await WaitFor (() => Descendants (list).OfType<TextCell> ().Any () ? null : "empty", "the list without it");
			Assert.Null (await Saved (user, Name (fromList)));
		}
	}
}
