/*
 * Covers buying premium workouts against a fake Store. PremiumWorkout seeds a workout in a
 * two-level category tree and registers its product with a price. OpenWorkout taps from the root
 * down to the workout page. PremiumWorkoutsOnServer reads the user's unlocked workouts back from
 * the server. Product ids are a fixed prefix plus the workout's object id, and the restore test
 * depends on that format to map store ids back to workouts.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Parse;
using Xamarin.Forms;
using Xamarin.InAppBilling;
using Xunit;
using static Bodyweight.Tests.AppHost;

namespace Bodyweight.Tests
{
	public class PurchaseTests
	{
		static string ProductId (ParseObject workout)
		{
			// For an object id "abc" this gives "bodyweight_workout_abc". The restore test splits
			// on '_' and takes part [2], which needs an id without underscores.
			return "bodyweight_workout_" + workout.ObjectId;
		}

		// A premium workout in the store's catalogue, opened from its category.
		static async Task<ParseObject> PremiumWorkout ()
		{
			var root = await Category (Unique ("Root"));
			var workout = await Workout (Unique ("Premium"), await Category (Unique ("Leaf"), root), new [] { await Exercise (Unique ("Only")) }, premium: true);
			Store.AddProduct (ProductId (workout), "$1.99");
			// Set on the returned object so OpenWorkout can tap the root category; nothing here
			// saves it.
			workout ["root"] = root;
			return workout;
		}

		static async Task<AppHost> OpenWorkout (ParseObject workout, ParseUser user = null)
		{
			var host = await Start (user);
			await Tap (Name (workout.Get<ParseObject> ("root")));
			await Tap (Name (workout.Get<ParseObject> ("category")));
			await Tap (Name (workout));
			await Shown<WorkoutPage> ();
			return host;
		}

		static async Task<List<string>> PremiumWorkoutsOnServer (ParseUser user)
		{
			var saved = await ParseObject.GetQuery ("_User").GetAsync (user.ObjectId);
			// A user without the field yields an empty list, so the test can assert Empty before
			// any purchase.
			return saved.ContainsKey ("premiumWorkouts") ? saved.Get<IList<ParseObject>> ("premiumWorkouts").Select (w => w.ObjectId).ToList () : new List<string> ();
		}

		[Fact]
		public async Task LoggedOutBuyGoesToTheAccount ()
		{
			var workout = await PremiumWorkout ();
			await OpenWorkout (workout);

			await Tap ("Buy this workout");
			await Shown<InAppPurchasePage> ();
			await Tap ("Buy workout ($1.99)");
			await Shown<AccountPage> ();
			await Line ("toast: You need to create an account to to be able to buy premium workouts");
		}

		[Fact]
		public async Task OnlyAPaidPurchaseUnlocksTheWorkout ()
		{
			var workout = await PremiumWorkout ();
			var user = await SignUp ();
			var host = await OpenWorkout (workout, user);

			await Tap ("Buy this workout");
			await Tap ("Cancel");
			await Shown<WorkoutPage> ();
			// Cancelling must also disconnect the billing service.
			Assert.False (host.Activity.ServiceConnection.Connected);

			await Tap ("Buy this workout");
			await Tap ("Buy workout ($1.99)");
			// An unpaid product makes the purchase fail, and nothing is added on the server.
			await Answer ("Purchase failed", false);
			Assert.Empty (await PremiumWorkoutsOnServer (user));

			// Once the store marks the product paid, the same button unlocks the workout, and the
			// server lists exactly this one.
			Store.MarkPaid (ProductId (workout));
			await Tap ("Buy workout ($1.99)");
			await Shown<WorkoutPage> ();
			await Find<Button> ("Start workout");
			Assert.Equal (new [] { workout.ObjectId }, await PremiumWorkoutsOnServer (user));
		}

		[Fact]
		public async Task RestoreHandsOnEachBoughtWorkout ()
		{
			var bought = await PremiumWorkout ();
			Store.MarkPaid (ProductId (bought));
			var workout = await PremiumWorkout ();
			await OpenWorkout (workout, await SignUp ());
			await Tap ("Buy this workout");
			await Find<Button> ("Buy workout ($1.99)");

			var restored = new List<string> ();
			// On returns the Task from RestorePurchases, hence the double await: the first waits
			// for the UI-thread call, the second for the restore itself. Each restored product id
			// is cut back to its object id.
			await await On (() => NativeController.RestorePurchases (id => {
				restored.Add (id.Split ('_') [2]);
				return Task.CompletedTask;
			}));
			Assert.Contains (bought.ObjectId, restored);
			Assert.DoesNotContain (workout.ObjectId, restored);
		}
	}
}
