/*
 * Tests the My Account flows against the Parse server: creating an account, logging in, resetting
 * a password, listing logged workouts, logging out and uploading a profile picture. Each test
 * works with freshly signed-up, uniquely named users, drives the app through AppHost, and checks
 * both the screen and what the server stores.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Parse;
using SkiaSharp;
using Xamarin.Forms;
using XLabs.Platform.Services.Media;
using Xunit;
using static Bodyweight.Tests.AppHost;

namespace Bodyweight.Tests
{
	public class AccountTests
	{
		const string DefaultPicture = "http://www.gravatar.com/avatar/00000000000000000000000000000000?f=y&d=mm&size=400";

		static string Email ()
		{
			return Unique ("user").Replace (" ", "") + "@example.com";
		}

		/// <summary>
		/// Waits for the categories page before opening the menu, so the menu is used only once the
		/// app shows its first page.
		/// </summary>
		static async Task<AccountPage> OpenAccount (ParseUser user = null)
		{
			await Start (user);
			await Shown<AllCategoriesPage> ();
			await Menu ("My Account");
			return await Shown<AccountPage> ();
		}

		static Task<string> Title (Page page)
		{
			return On (() => page.Title);
		}

		// The host hands the media picker a photo of the given size.
		static void HandPhoto (int width, int height)
		{
			// Encodes a blank bitmap of the requested size as a JPEG in a temp file, and hands its
			// path to the media picker for the next pick.
			var photo = Path.GetTempFileName ();
			using (var bitmap = new SKBitmap (width, height))
			using (var stream = System.IO.File.OpenWrite (photo))
				bitmap.Encode (stream, SKEncodedImageFormat.Jpeg, 90);
			MediaPicker.HandPhoto (photo);
		}

		[Fact]
		public async Task CreatesAnAccountOrShowsTheServersReason ()
		{
			var email = Email ();
			var page = await OpenAccount ();
			Assert.Equal ("Create Account", await Title (page));

			await Tap ("Create Account");
			// Tapping with empty fields must raise a Problem alert carrying the server's reason;
			// setting its result dismisses it before the fields are typed.
			var problem = await Dialog<AlertArguments> (a => a.Title == "Problem");
			Assert.Equal ("bad or missing username", problem.Message);
			problem.SetResult (false);

			await Type ("Your email", email);
			await Type ("Your password", "secret");
			await Tap ("Create Account");
			await Find<MenuItem> ("Log out");
			await Find<Label> (email);
			Assert.Equal (email, (await ParseUser.LogInAsync (email, "secret")).Email);
		}

		[Fact]
		public async Task LogsInWithTheRightPasswordOnly ()
		{
			var user = await SignUp ();
			var page = await OpenAccount ();
			await Tap ("Have an account? Log in");
			await Shown<AccountLoginPage> ();

			await Type ("Your email", user.Username);
			await Type ("Your password", "wrong");
			await Tap ("Log In");
			// The wrong password must raise "Could not log in". After the second attempt, the app
			// must return to the same AccountPage instance rather than push a new one.
			await Answer ("Could not log in", false);
			await Type ("Your password", "secret");
			await Tap ("Log In");
			Assert.Same (page, await Shown<AccountPage> ());
			await Find<Label> (user.Email);
			Assert.Equal (user.ObjectId, ParseUser.CurrentUser.ObjectId);
		}

		[Fact]
		public async Task ResetPasswordSendsTheMail ()
		{
			var user = await SignUp ();
			await OpenAccount ();
			await Tap ("Have an account? Log in");

			// An empty email must end in an Error alert and no "Email sent" line; the registered
			// email must then produce that line.
			await Tap ("Forgot your password? ");
			(await Dialog<Acr.UserDialogs.PromptArguments> (p => p.Title == "Reset Password")).SetResult (true, "");
			await Answer ("Error", false);
			Assert.DoesNotContain (Lines, l => l.StartsWith ("alert: Email sent: "));

			await Tap ("Forgot your password? ");
			(await Dialog<Acr.UserDialogs.PromptArguments> (p => p.Title == "Reset Password")).SetResult (true, user.Email);
			await Line ("alert: Email sent: ");
			// Polls the mail directory, taken from MAIL_DIR or from a path relative to the working
			// directory, until some file is addressed to the user.
			var mails = Environment.GetEnvironmentVariable ("MAIL_DIR") ?? "../../../../server/mail";
			await Server (() => Task.FromResult (Directory.Exists (mails) && Directory.GetFiles (mails).Any (f => System.IO.File.ReadAllText (f).Contains ("To: " + user.Email))), "the reset mail");
		}

		[Fact]
		public async Task MyAccountShowsRecentWorkoutsOpensThemAndLogsOut ()
		{
			var empty = await SignUp ();
			await OpenAccount (empty);
			await Find<Label> ("\nNo workouts have been logged yet");

			var user = await SignUp ();
			var leaf = await Category (Unique ("Leaf"));
			var workouts = new [] { await Workout (Unique ("First"), leaf, new ParseObject[0]), await Workout (Unique ("Second"), leaf, new ParseObject[0]) };
			// The logs are saved First then Second, and the list must show them in reverse save
			// order under the "Recent workouts" header.
			foreach (var workout in workouts) await Save (new ParseObject ("WorkoutLog") { ["user"] = user, ["workout"] = workout });
			var page = await OpenAccount (user);

			await Find<Label> (user.Email);
			await Find<Label> ("2 workouts performed");
			Assert.Equal (DefaultPicture, (await All<CircleImage> ()).First ().ImageUrl);
			var rows = await WaitFor (() => ((ListView)Descendants (page).OfType<ListView> ().Single ()).TemplatedItems.OfType<TextCell> ().Select (c => c.Text).ToList (), "the logs");
			Assert.Equal (new [] { "Recent workouts", Name (workouts [1]), Name (workouts [0]) }, rows);

			await Tap (Name (workouts [0]));
			Assert.Equal (Name (workouts [0]), (await Shown<WorkoutPage> ()).Title);
			await On (() => page.Navigation.PopAsync ());
			await Tap ("Log out");
			await Answer ("Log Out", true);
			await WaitFor (() => page.Title == "Create Account", "the logged out page");
			Assert.Null (ParseUser.CurrentUser);
		}

		[Fact]
		public async Task ProfilePictureIsShrunkUploadedAndShown ()
		{
			var user = await SignUp ();
			await OpenAccount (user);
			var picture = (await All<CircleImage> ()).First ();

			await Tap (picture);
			(await Dialog<ActionSheetArguments> (a => true)).SetResult ("Select an existing image");
			// With no photo handed over yet, picking must leave the default picture; the delay
			// gives any change time to appear.
			await Task.Delay (500);
			Assert.Equal (DefaultPicture, picture.ImageUrl);

			HandPhoto (2000, 1200);
			await Tap (picture);
			(await Dialog<ActionSheetArguments> (a => true)).SetResult ("Select an existing image");

			await WaitFor (() => picture.ImageUrl != DefaultPicture, "the new picture");
			var saved = await ParseObject.GetQuery ("_User").GetAsync (user.ObjectId);
			var url = saved.Get<ParseFile> ("profileImage").Url.ToString ();
			Assert.Equal (url, picture.ImageUrl);
			// The 2000 by 1200 photo must come back from the stored file's URL as 1000 by 600, the
			// same URL the picture now shows.
			using (var uploaded = SKBitmap.Decode (await new HttpClient ().GetByteArrayAsync (url))) {
				Assert.Equal (1000, uploaded.Width);
				Assert.Equal (600, uploaded.Height);
			}
		}

		[Fact]
		public async Task RevokedSessionStopsTheRefreshAndTheFailedUploadIsShown ()
		{
			var user = await SignUp ();
			await Start (user);
			await Shown<AllCategoriesPage> ();
			// Revoking the session before My Account opens makes the workout query fail, so the
			// error label must show with refreshing stopped.
			await Revoke (user);
			await Menu ("My Account");
			var page = await Shown<AccountPage> ();

			await Find<Label> ("Couldn't load workouts");
			Assert.False (await On (() => Descendants (page).OfType<ListView> ().Single ().IsRefreshing));

			HandPhoto (100, 100);
			await Tap ((await All<CircleImage> ()).First ());
			(await Dialog<ActionSheetArguments> (a => true)).SetResult ("Select an existing image");
			await Answer ("Problem", false);
			// The failed upload must still leave "loading done" as the last loading line, so no
			// spinner stays up; the logout keeps later tests from inheriting this user.
			Assert.Equal ("loading done", Lines.Last (l => l.StartsWith ("loading")));
			ParseUser.LogOut ();
		}
	}
}
