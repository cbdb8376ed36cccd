/*
 * Covers the start-up paths of the app: logged out, logged in with an earlier session, revoked
 * session, unreachable server, offline at start, going offline later, and the side menu. Each test
 * starts the host with a chosen user or network state. It then waits for the main page to settle
 * on RootPage or NetworkNotAvailablePage.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Parse;
using Xamarin.Forms;
using Xunit;
using static Bodyweight.Tests.AppHost;

namespace Bodyweight.Tests
{
	public class StartTests
	{
		[Fact]
		public async Task LoggedOutShowsWorkoutsWithMyWorkoutsAboveRootCategories ()
		{
			var root = await Category (Unique ("Root"));
			await Category (Unique ("Child"), root);
			await Start ();

			var page = await Shown<AllCategoriesPage> ();
			var list = (ListView)page.Content;
			// Returns null while the list is still refreshing so WaitFor keeps polling, then
			// returns the cell texts.
			var rows = await WaitFor (() => list.IsRefreshing ? null : list.TemplatedItems.OfType<TextCell> ().Select (c => c.Text).ToList (), "the categories");
			Assert.Equal ("My workouts", rows [0]);
			Assert.Contains (Name (root), rows);
			// Only root categories are listed; the child category must not appear.
			Assert.DoesNotContain (rows, r => r.StartsWith ("Child"));
			Assert.IsType<RootPage> (Application.Current.MainPage);
		}

		[Fact]
		public async Task LoggedInFromAnEarlierRunShowsTheLoadingScreenThenRootPage ()
		{
			var user = await SignUp ();
			await Start (user);

			var first = await On (() => Application.Current.MainPage);
			// Before the saved session is checked, the main page is a MasterDetailPage whose
			// master is titled "Loading...".
			Assert.Equal ("Loading...", ((MasterDetailPage)first).Master.Title);
			await WaitFor (() => Application.Current.MainPage as RootPage, "RootPage");
			Assert.Equal (user.ObjectId, ParseUser.CurrentUser.ObjectId);
		}

		[Fact]
		public async Task RevokedSessionIsLoggedOutThenRootPage ()
		{
			var user = await SignUp ();
			await Revoke (user);
			await Start (user);

			await WaitFor (() => Application.Current.MainPage as RootPage, "RootPage");
			Assert.Null (ParseUser.CurrentUser);
		}

		[Fact]
		public async Task LoggedInWithTheServerOutOfReachShowsRootPageAndSaysTheCategoriesDidNotLoad ()
		{
			var user = await SignUp ();
			// A local address on port 9 makes every request fail, so category loading reports an
			// error.
			Environment.SetEnvironmentVariable ("PARSE_SERVER_URL", "http://127.0.0.1:9/parse/");
			try {
				await Start (user);
				await WaitFor (() => Application.Current.MainPage as RootPage, "RootPage");
				await Answer ("Error", false);
				// After the error is answered, the list must no longer be refreshing.
				Assert.False (await On (() => ((ListView)((ContentPage)Top ()).Content).IsRefreshing));
			} finally {
				// Restores the server address and reinitialises the client even if the test fails,
				// so later tests reach the server again.
				Environment.SetEnvironmentVariable ("PARSE_SERVER_URL", ServerUrl);
				ParseClient.Initialize (new ParseClient.Configuration { ApplicationId = "YOUR_PARSE_APPLICATION_ID", Server = ServerUrl });
			}
		}

		[Fact]
		public async Task OfflineAtStartShowsNetworkPageThenRootPageOnceBackOnline ()
		{
			await Start (online: false);
			await Shown<NetworkNotAvailablePage> ();

			await Tap ("Try again");
			// While still offline, "Try again" must leave the network page in place.
			await Shown<NetworkNotAvailablePage> ();
			await Online (true);
			await Tap ("Try again");
			await WaitFor (() => Application.Current.MainPage as RootPage, "RootPage");
		}

		[Fact]
		public async Task GoingOfflineLaterShowsNetworkPageAndComingBackPutsThePageBack ()
		{
			await Start ();
			var root = await WaitFor (() => Application.Current.MainPage as RootPage, "RootPage");

			await Online (false);
			await Shown<NetworkNotAvailablePage> ();
			await Online (true);
			await Tap ("Try again");
			// The earlier RootPage comes back as the same instance instead of being rebuilt.
			Assert.Same (root, await On (() => Application.Current.MainPage));
		}

		[Fact]
		public async Task SideMenuShowsEachSection ()
		{
			await Start ();
			await Shown<AllCategoriesPage> ();

			await Menu ("Exercises");
			await Shown<ExercisesPage> ();
			await Menu ("My Account");
			await Shown<AccountPage> ();
			await Menu ("Extra Material");
			await Shown<ExtraMaterialPage> ();
			await Menu ("About");
			await Shown<AboutPage> ();
			await Menu ("Workouts");
			await Shown<AllCategoriesPage> ();
			// Index 2 is "My Account" in RootPage's section order.
			await On (() => { ((RootPage)Application.Current.MainPage).NavigateTo (2); return true; });
			await Shown<AccountPage> ();
		}
	}
}
