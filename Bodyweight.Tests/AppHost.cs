// Starts the app as Android does (MainActivity on the stand-in host, against the local parse-server), acts as a person through the host calls, and makes test data on the server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Bodyweight.Droid;
using Parse;
using Xamarin.Forms;
using XLabs.Platform.Device;
using XLabs.Platform.Services;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

namespace Bodyweight.Tests
{
	/// <summary>
	/// All state here is static and shared by every test: recorded lines, captured dialogs, the
	/// Parse current user and the running app. That is why the assembly disables test
	/// parallelization.
	/// </summary>
	public class AppHost
	{
		static readonly List<string> lines = new List<string> ();
		static readonly List<object> dialogs = new List<object> ();
		public static readonly string ServerUrl = Environment.GetEnvironmentVariable ("PARSE_SERVER_URL") ?? "http://127.0.0.1:1337/parse/";
		public static readonly string HeaderImageUrl;
		static readonly string seeder;

		/// <summary>
		/// Each WriteLine(string) is added to lines under the lock and echoed to the console that
		/// was current when the recorder was made.
		/// </summary>
		class Recorder : StringWriter
		{
			readonly TextWriter console = Console.Out;

			public override void WriteLine (string value)
			{
				lock (lines) lines.Add (value);
				console.WriteLine (value);
			}
		}

		/// <summary>
		/// Runs once before AppHost is first used. It hooks console and dialog capture, points the
		/// Parse SDK at ServerUrl, empties the Category class, signs up a seeding user, and
		/// publishes an uploaded header image as the MainHeaderImage config value; Wait and Result
		/// block until each step is done.
		/// </summary>
		static AppHost ()
		{
			Console.SetOut (new Recorder ());
			MessagingCenter.Subscribe<Page, AlertArguments> (lines, Page.AlertSignalName, (p, a) => { lock (lines) dialogs.Add (a); });
			MessagingCenter.Subscribe<Page, ActionSheetArguments> (lines, Page.ActionSheetSignalName, (p, a) => { lock (lines) dialogs.Add (a); });
			MessagingCenter.Subscribe<UserDialogs, PromptArguments> (lines, UserDialogs.PromptSignalName, (p, a) => { lock (lines) dialogs.Add (a); });
			ParseClient.Initialize (new ParseClient.Configuration { ApplicationId = "YOUR_PARSE_APPLICATION_ID", Server = ServerUrl });
			// The app lists the first hundred categories only (Parse's default limit): a run begins with none left by earlier runs.
			Master (HttpMethod.Delete, "purge/Category", "{}").Wait ();
			seeder = SignUp ().Result.Username;
			var header = File ("header.jpg").Result;
			HeaderImageUrl = header.Url.ToString ();
			Master (HttpMethod.Put, "config", "{\"params\":{\"MainHeaderImage\":{\"__type\":\"File\",\"name\":\"" + header.Name + "\",\"url\":\"" + HeaderImageUrl + "\"}}}").Wait ();
		}

		// What the server's owner does with the master key.
		public static async Task Master (HttpMethod method, string path, string json)
		{
			// Posts raw JSON to the REST path with the application id and the master key, read
			// from PARSE_MASTER_KEY when set; a non-success status throws HttpRequestException.
			var request = new HttpRequestMessage (method, ServerUrl + path) { Content = new StringContent (json, Encoding.UTF8, "application/json") };
			request.Headers.Add ("X-Parse-Application-Id", "YOUR_PARSE_APPLICATION_ID");
			request.Headers.Add ("X-Parse-Master-Key", Environment.GetEnvironmentVariable ("PARSE_MASTER_KEY") ?? "bodyweight-master-key");
			(await new HttpClient ().SendAsync (request)).EnsureSuccessStatusCode ();
		}

		// The user's password is changed elsewhere, which ends the sessions the app holds.
		public static Task Revoke (ParseUser user)
		{
			return Master (HttpMethod.Put, "users/" + user.ObjectId, "{\"password\":\"changed\"}");
		}

		public MainActivity Activity { get; private set; }

		// The host turns the phone's connection on or off.
		public static Task Online (bool online)
		{
			return On (() => { ((Network)AndroidDevice.CurrentDevice.Network).SendStatus (online ? NetworkStatus.ReachableViaWiFiNetwork : NetworkStatus.NotReachable); return true; });
		}

		// Taps the app's icon: MainActivity is created on the main thread, logged in as user (or logged out), online or not.
		public static async Task<AppHost> Start (ParseUser user = null, bool online = true)
		{
			// Only a null user causes a logout; otherwise the SDK's current user is left as it is.
			if (user == null) ParseUser.LogOut ();
			lock (lines) {
				lines.Clear ();
				dialogs.Clear ();
			}
			var host = new AppHost { Activity = new MainActivity () };
			await Online (online);
			// The activity is created on the main thread after the network status is set, so the
			// app starts already knowing whether it is online.
			await On (() => { host.Activity.SendCreate (); return true; });
			return host;
		}

		public static Task<T> On<T> (Func<T> func)
		{
			return Device.InvokeOnMainThreadAsync (func);
		}

		public static async Task<T> WaitFor<T> (Func<T> probe, string what, int seconds = 30)
		{
			// Polls every 100 ms until the probe returns a non-default value, so null, false or
			// zero all mean "not yet". After the deadline, the message names the top page's type
			// and all recorded lines.
			for (var end = DateTime.Now.AddSeconds (seconds); DateTime.Now < end; await Task.Delay (100)) {
				var found = await On (probe);
				if (!Equals (found, default(T))) return found;
			}
			throw new TimeoutException ("waited for " + what + "; the screen shows " + await On (() => Top ().GetType ().Name) + "; output:\n" + string.Join ("\n", Lines));
		}

		// Waits for what the server holds.
		public static async Task Server (Func<Task<bool>> check, string what)
		{
			// The check runs before the deadline test, so it is tried at least once and then every
			// 200 ms; after 30 seconds the next false result throws.
			for (var end = DateTime.Now.AddSeconds (30); !await check (); await Task.Delay (200))
				if (DateTime.Now > end) throw new TimeoutException ("waited for " + what + " on the server");
		}

		public static List<string> Lines {
			get { lock (lines) return lines.ToList (); }
		}

		public static Task<string> Line (string start)
		{
			return WaitFor (() => Lines.FirstOrDefault (l => l.StartsWith (start)), "a line \"" + start + "\"");
		}

		// The page a person sees: the top modal page or the main page, down through navigation and detail pages.
		public static Page Top ()
		{
			var app = Application.Current;
			// The last modal page takes precedence over the main page. The loop then descends
			// through NavigationPage.CurrentPage and MasterDetailPage.Detail until neither
			// applies.
			Page page = app.MainPage.Navigation.ModalStack.LastOrDefault () ?? app.MainPage;
			for (Page next = page; next != null; next = next is NavigationPage nav ? nav.CurrentPage : next is MasterDetailPage md ? md.Detail : null)
				page = next;
			return page;
		}

		public static Task<T> Shown<T> () where T : Page
		{
			return WaitFor (() => Top () as T, typeof(T).Name);
		}

		public static IEnumerable<Element> Descendants (Element element)
		{
			// Depth-first, starting with the element itself; a page's toolbar items come before
			// its logical children.
			var children = element is Page page ? page.ToolbarItems.Concat (element.LogicalChildren) : element.LogicalChildren;
			return new [] { element }.Concat (children.SelectMany (Descendants));
		}

		static string TextOf (Element e)
		{
			// Entries and entry cells match by placeholder, not by typed text, which lets Type
			// find them by their hint. Any other element type gives null and never matches.
			return e is Button b ? b.Text : e is Label l ? l.Text : e is TextCell c ? c.Text : e is MenuItem m ? m.Text : e is Entry en ? en.Placeholder : (e as EntryCell)?.Placeholder;
		}

		public static Task<T> Find<T> (string text, Element within = null) where T : Element
		{
			return WaitFor (() => Descendants (within ?? Top ()).OfType<T> ().FirstOrDefault (e => TextOf (e) == text), "\"" + text + "\"");
		}

		public static Task<List<T>> All<T> (Element within = null) where T : Element
		{
			return On (() => Descendants (within ?? Top ()).OfType<T> ().ToList ());
		}

		// A person taps what shows text: a button, toolbar or menu item, a row of a list, a cell, or a view with a tap gesture.
		public static async Task Tap (string text, Element within = null)
		{
			await Tap (await Find<Element> (text, within));
		}

		public static Task Tap (Element e)
		{
			return On (() => {
				// Buttons click and menu items activate. Cells inside a ListView go through the
				// list's row tap with their binding context; other cells fire their own tap.
				// Anything else must be a View whose first gesture recognizer is a
				// TapGestureRecognizer, or the cast throws.
				if (e is Button b) b.SendClicked ();
				else if (e is MenuItem m) m.Activate ();
				else if (e is Cell c && c.Parent is ListView list) list.NotifyRowTapped (c.BindingContext);
				else if (e is Cell cell) cell.OnTapped ();
				else ((TapGestureRecognizer)((View)e).GestureRecognizers [0]).SendTapped ((View)e);
				return true;
			});
		}

		public static async Task Type (string placeholder, string text)
		{
			var e = await Find<Element> (placeholder);
			// Replaces any existing text; an element that is neither an Entry nor an EntryCell
			// makes the cast throw.
			await On (() => e is Entry entry ? entry.Text = text : ((EntryCell)e).Text = text);
		}

		public static Task Menu (string name)
		{
			return Tap (name, ((MasterDetailPage)Application.Current.MainPage).Master);
		}

		public static Task<T> Dialog<T> (Func<T, bool> match) where T : class
		{
			return WaitFor (() => {
				lock (lines) {
					// Removing the match under the lock means each captured dialog satisfies only
					// one wait; while none has arrived, Remove(null) changes nothing and null
					// keeps WaitFor polling.
					var found = dialogs.OfType<T> ().FirstOrDefault (match);
					dialogs.Remove (found);
					return found;
				}
			}, "a dialog");
		}

		public static async Task Answer (string alertTitle, bool accept)
		{
			(await Dialog<AlertArguments> (a => a.Title == alertTitle)).SetResult (accept);
		}

		public static string Name (ParseObject obj)
		{
			return obj.Get<string> ("name");
		}

		public static string Unique (string name)
		{
			// Adds the first 8 hex digits of a new GUID, such as "Leaf 3f9a0c12", so names from
			// different tests and runs don't collide.
			return name + " " + Guid.NewGuid ().ToString ("N").Substring (0, 8);
		}

		// Files are uploaded by a signed-in user, as parse-server allows.
		public static async Task<ParseFile> File (string name)
		{
			// The seeder logs in only when nobody is logged in, leaving a test's current user in
			// place; every file gets the same four bytes whatever its name.
			if (ParseUser.CurrentUser == null) await ParseUser.LogInAsync (seeder, "secret");
			var file = new ParseFile (name, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
			await file.SaveAsync ();
			return file;
		}

		public static async Task<ParseObject> Save (ParseObject obj)
		{
			await obj.SaveAsync ();
			return obj;
		}

		public static async Task<ParseUser> SignUp ()
		{
			var email = Unique ("user").Replace (" ", "") + "@example.com";
			var user = new ParseUser { Username = email, Email = email, Password = "secret" };
			await user.SignUpAsync ();
			return user;
		}

		public static async Task<ParseObject> Exercise (string name, params string[] tags)
		{
			var exercise = new ParseObject ("Exercise") {
				["name"] = name, ["description"] = name + " description", ["private"] = false, ["type"] = "suspension", ["tags"] = tags.ToList<object> (),
				["primaryImage"] = await File ("primary.jpg"), ["endImage"] = await File ("end.jpg"), ["thumbnail"] = await File ("thumb.jpg"), ["videoFile"] = await File ("video.mp4")
			};
			return await Save (exercise);
		}

		public static Task<ParseObject> Category (string name, ParseObject parent = null)
		{
			var category = new ParseObject ("Category") { ["name"] = name, ["published"] = true, ["type"] = "suspension" };
			if (parent != null) category ["parentCategory"] = parent;
			return Save (category);
		}

		public static Task<ParseObject> Workout (string name, ParseObject category, IEnumerable<ParseObject> exercises, int sets = 1, int seconds = 1, bool premium = false, ParseUser owner = null)
		{
			// Sets feed numberOfSets, and seconds feeds both the work and rest intervals. With an
			// owner, the workout is unpublished and stored under belongsTo, and the category
			// argument is ignored; without one, it is published in the category.
			var workout = new ParseObject ("Workout") {
				["name"] = name, ["exercises"] = exercises.ToList (), ["numberOfSets"] = sets,
				["workoutInterval"] = seconds, ["restInterval"] = seconds, ["published"] = owner == null, ["premium"] = premium
			};
			workout [owner == null ? "category" : "belongsTo"] = owner ?? category;
			return Save (workout);
		}
	}
}
