/*
 * Drives the workout player end to end through the app host. Each test seeds categories, exercises
 * and workouts, starts the app, and taps down to a workout. It then follows what the player shows,
 * what it says and what it changes on the device. StartWorkout walks the category tree to the
 * player page. Labels reads the on-screen texts whenever the tests poll it through On, and yields
 * null once the player page is no longer on top. Recorded host lines such as "speech: " and "open:
 * " entries, and the activity's window flags, are checked after the fact.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Views;
using Parse;
using Xamarin.Forms;
using Xunit;
using static Bodyweight.Tests.AppHost;

namespace Bodyweight.Tests
{
	public class PlayerTests
	{
		// Opens a published workout from its category and starts it.
		static async Task<AppHost> StartWorkout (int sets, params string[] exerciseNames)
		{
			// Two category levels are built because the taps below go to the root first, then the
			// leaf, then the workout.
			var leaf = await Category (Unique ("Leaf"), await Category (Unique ("Root")));
			var exercises = new List<ParseObject> ();
			foreach (var name in exerciseNames) exercises.Add (await Exercise (name));
			var workout = await Workout (Unique ("Workout"), leaf, exercises, sets);
			var host = await Start ();
			// The root is reached through the leaf's parentCategory field instead of a separate
			// reference.
			await Tap (Name (leaf.Get<ParseObject> ("parentCategory")));
			await Tap (Name (leaf));
			await Tap (Name (workout));
			await Tap ("Start workout");
			await Shown<WorkoutPlayerPage> ();
			return host;
		}

		// The exercise, time and next-exercise labels of the player, or null once it has closed.
		static string[] Labels ()
		{
			// Keeps the texts at positions 0, 1 and 3 among the page's labels, so callers read [0]
			// as the exercise title, [1] as the time and [2] as the next-exercise text. A null
			// result ends the polling loops.
			return Top () is WorkoutPlayerPage page ? Descendants (page).OfType<Label> ().Select (l => l.Text).Where ((t, i) => i == 0 || i == 1 || i == 3).ToArray () : null;
		}

		static bool ScreenKeptOn (AppHost host)
		{
			// The pause test asserts this flag is set while the player runs and cleared after it
			// is stopped.
			return host.Activity.Window.Flags.HasFlag (WindowManagerFlags.KeepScreenOn);
		}

		[Fact]
		public async Task PlaysEachExerciseAndSetWithRestsUntilFinished ()
		{
			var a = Unique ("A");
			var b = Unique ("B");
			await StartWorkout (2, a, b);

			var seen = new List<string> ();
			// Polls roughly every 100 ms, reading the labels through On, until Labels returns null
			// because the player has closed.
			for (var labels = await On (Labels); labels != null; labels = await On (Labels), await Task.Delay (100)) {
				var shown = labels [0] + " / " + labels [2];
				// Only a change of title or next-exercise text is recorded, so a ticking countdown
				// within one phase adds one entry. Two sets of A and B give the eight phases
				// asserted below.
				if (seen.LastOrDefault () != shown) seen.Add (shown);
			}
			Assert.Equal (new [] {
				"Get ready! / " + a, a + " (set 1) / " + b, "Rest / " + b, a + " (last set) / " + b, "Rest / " + b,
				b + " (set 1) / " + b, "Rest / This is the last exercise!", b + " (last set) / This is the last exercise!"
			}, seen);
			await Shown<WorkoutFinishedPage> ();
			var spoken = Lines.Where (l => l.StartsWith ("speech: ")).ToList ();
			Assert.Equal ("speech: Get ready!", spoken.First ());
			// The rest announcement names the exercise that follows it.
			Assert.Contains ("speech: Rest for 1 seconds, and get ready for " + b + "!", spoken);
			Assert.Equal ("speech: Great job! Workout finished!", spoken.Last ());

			// a workout of no sets ends after its last exercise too
			await StartWorkout (0, Unique ("None"));
			// A larger limit of 40 is passed because the whole workout has to play out before the
			// finished page appears.
			await WaitFor (() => Top () as WorkoutFinishedPage, "the finished page", 40);
		}

		[Fact]
		public async Task PauseSleepAndResumeHoldTheCountdownAndStopClosesThePlayer ()
		{
			var host = await StartWorkout (1, Unique ("Only"));
			await Line ("speech: Get ready!");
			Assert.True (ScreenKeptOn (host));

			// On needs a function with a result, so the UI-thread call is wrapped in a lambda that
			// returns true.
			await On (() => { Application.Current.SendSleep (); return true; });
			var time = (await On (Labels)) [1];
			// While the app is asleep for 2.5 s, the time label must not move.
			await Task.Delay (2500);
			Assert.Equal (time, (await On (Labels)) [1]);
			await On (() => { Application.Current.SendResume (); return true; });
			await WaitFor (() => Labels () [1] != time, "the countdown going on");

			await Tap (" Pause");
			// Answering the Paused dialog with false resumes the countdown; answering with true,
			// further down, stops it and returns to the WorkoutPage.
			await Answer ("Paused", false);
			time = (await On (Labels)) [1];
			await WaitFor (() => Labels () [1] != time, "the countdown going on");
			await Tap (" Pause");
			await Answer ("Paused", true);
			await Shown<WorkoutPage> ();
			Assert.False (ScreenKeptOn (host));
		}

		[Fact]
		public async Task FinishedWorkoutIsLoggedAndAsksForAReviewOnce ()
		{
			var user = await SignUp ();
			// A workout with no category and an owner is reached through "My workouts" instead of
			// the catalogue.
			var workout = await Workout (Unique ("Mine"), null, new [] { await Exercise (Unique ("Only")) }, owner: user);
			await Start (user);
			await Tap ("My workouts");
			await Tap (Name (workout));
			await Tap ("Start workout");

			var finished = await WaitFor (() => Top () as WorkoutFinishedPage, "the finished page", 40);
			// The finished page shows the total time, 00:01 for this workout.
			await Find<Label> ("00:01");
			// Server retries until the condition holds; exactly one log row must exist for this
			// user and workout.
			await Server (async () => await ParseObject.GetQuery ("WorkoutLog").WhereEqualTo ("user", user).WhereEqualTo ("workout", workout).CountAsync () == 1, "the log");
			await Server (async () => (await ParseObject.GetQuery ("_User").GetAsync (user.ObjectId)).TryGetValue ("askedForReview", out bool asked) && asked, "askedForReview");

			await Tap ("Love it!");
			await Answer ("Review", true);
			await Line ("open: http://play.google.com/store/apps/details?id=ANDROID_PACKAGE_ID");
			await Tap ("Needs work");
			await Answer ("Feedback", true);
			await Line ("open: mailto:?subject=Suggestions%20for%20Bodyweight%20on%20android");
			await Tap ("Close");
			await Shown<WorkoutPage> ();

			await Revoke (user);
			// The finished page is pushed directly with a Workout holding only the id. With the
			// session revoked, it must show no "Love it!" button and must raise an Error dialog.
			await On (() => Application.Current.MainPage.Navigation.PushModalAsync (new WorkoutFinishedPage (new Workout { ObjectId = workout.ObjectId }, true)));
			Assert.DoesNotContain (await All<Button> (), b => b.Text == "Love it!");
			await Answer ("Error", false);
			// Logs out so later tests do not start with this user.
			ParseUser.LogOut ();
		}
	}
}
