// Stands in for Xamarin.Forms (pages): navigation and modal stacks with Appearing/Disappearing, alerts and action sheets sent through MessagingCenter.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
	public interface INavigation
	{
		IReadOnlyList<Page> ModalStack { get; }
		Task PushAsync (Page page);
		Task<Page> PopAsync ();
		Task PopToRootAsync ();
		Task PushModalAsync (Page page);
		Task<Page> PopModalAsync ();
	}

	public class AlertArguments
	{
		public AlertArguments (string title, string message, string accept, string cancel)
		{
			Title = title;
			Message = message;
			Accept = accept;
			Cancel = cancel;
			Result = new TaskCompletionSource<bool> ();
		}

		public string Title { get; private set; }
		public string Message { get; private set; }
		public string Accept { get; private set; }
		public string Cancel { get; private set; }
		public TaskCompletionSource<bool> Result { get; private set; }

		public void SetResult (bool result)
		{
			Result.TrySetResult (result);
		}
	}

	public class ActionSheetArguments
	{
		public ActionSheetArguments (string title, string cancel, string destruction, IEnumerable<string> buttons)
		{
			Title = title;
			Cancel = cancel;
			Destruction = destruction;
			Buttons = buttons?.ToList () ?? new List<string> ();
			Result = new TaskCompletionSource<string> ();
		}

		public string Title { get; private set; }
		public string Cancel { get; private set; }
		public string Destruction { get; private set; }
		public IReadOnlyList<string> Buttons { get; private set; }
		public TaskCompletionSource<string> Result { get; private set; }

		public void SetResult (string result)
		{
			Result.TrySetResult (result);
		}
	}

	public class Page : VisualElement
	{
		public const string AlertSignalName = "Xamarin.SendAlert";
		public const string ActionSheetSignalName = "Xamarin.ShowActionSheet";

		bool appeared;

		public Page ()
		{
			Navigation = new NavigationProxy (this);
			ToolbarItems = new ObservableCollection<ToolbarItem> ();
		}

		public string Title { get; set; }
		public FileImageSource Icon { get; set; }
		public Thickness Padding { get; set; }
		public IList<ToolbarItem> ToolbarItems { get; private set; }
		public INavigation Navigation { get; private set; }
		public bool IsAppeared { get { return appeared; } }

		public event EventHandler Disappearing;

		protected virtual void OnAppearing ()
		{
		}

		protected virtual void OnDisappearing ()
		{
		}

		// The pages shown together with this one (the current page of a NavigationPage, a MasterDetailPage's master and detail).
		internal virtual IEnumerable<Page> ShownChildren {
			get { return Enumerable.Empty<Page> (); }
		}

		/// <summary>
		/// Only OnAppearing runs here; Xamarin.Forms also raises an Appearing event, which this
		/// stub does not have.
		/// </summary>
		public void SendAppearing ()
		{
			if (appeared) return;
			appeared = true;
			OnAppearing ();
			foreach (var child in ShownChildren.ToList ()) child.SendAppearing ();
		}

		public void SendDisappearing ()
		{
			if (!appeared) return;
			appeared = false;
			foreach (var child in ShownChildren.ToList ()) child.SendDisappearing ();
			OnDisappearing ();
			Disappearing?.Invoke (this, EventArgs.Empty);
		}

		public Task<bool> DisplayAlert (string title, string message, string accept, string cancel)
		{
			var args = new AlertArguments (title, message, accept, cancel);
			// Unlike Xamarin.Forms, the stub also writes each alert to the console. The returned
			// task stays pending until a subscriber to the message calls SetResult.
			Console.WriteLine ("alert: " + title + ": " + message);
			MessagingCenter.Send (this, AlertSignalName, args);
			return args.Result.Task;
		}

		public Task DisplayAlert (string title, string message, string cancel)
		{
			return DisplayAlert (title, message, null, cancel);
		}

		public Task<string> DisplayActionSheet (string title, string cancel, string destruction, params string[] buttons)
		{
			var args = new ActionSheetArguments (title, cancel, destruction, buttons);
			// As with alerts, this console line is extra to Xamarin.Forms.
			Console.WriteLine ("action sheet: " + string.Join (", ", args.Buttons));
			MessagingCenter.Send (this, ActionSheetSignalName, args);
			return args.Result.Task;
		}
	}

	class NavigationProxy : INavigation
	{
		readonly Page owner;

		public NavigationProxy (Page owner)
		{
			this.owner = owner;
		}

		NavigationPage NavigationPage {
			get {
				for (Element e = owner; e != null; e = e.Parent)
					if (e is NavigationPage nav) return nav;
				throw new InvalidOperationException ("PushAsync is not supported globally on Android, please use a NavigationPage.");
			}
		}

		static List<Page> Modals {
			get { return Application.Current.ModalStack; }
		}

		public IReadOnlyList<Page> ModalStack {
			get { return Modals; }
		}

		public Task PushAsync (Page page)
		{
			return NavigationPage.PushAsync (page);
		}

		public Task<Page> PopAsync ()
		{
			return NavigationPage.PopAsync ();
		}

		public Task PopToRootAsync ()
		{
			return NavigationPage.PopToRootAsync ();
		}

		public Task PushModalAsync (Page page)
		{
			var top = Application.Current.TopPage;
			Modals.Add (page);
			page.Parent = Application.Current;
			top?.SendDisappearing ();
			page.SendAppearing ();
			return Task.CompletedTask;
		}

		public Task<Page> PopModalAsync ()
		{
			if (Modals.Count == 0) return Task.FromResult<Page> (null);
			var page = Modals.Last ();
			Modals.Remove (page);
			page.SendDisappearing ();
			Application.Current.TopPage?.SendAppearing ();
			return Task.FromResult (page);
		}
	}

	public class ContentPage : Page
	{
		View content;

		public View Content {
			get { return content; }
			set { content = Adopt (value); }
		}

		public override IEnumerable<Element> LogicalChildren {
			get { return Only (content); }
		}
	}

	public class NavigationPage : Page
	{
		internal readonly List<Page> Stack = new List<Page> ();

		public NavigationPage ()
		{
		}

		public NavigationPage (Page root)
		{
			PushAsync (root);
		}

		public Page CurrentPage {
			get { return Stack.LastOrDefault (); }
		}

		internal override IEnumerable<Page> ShownChildren {
			get { return Stack.Count == 0 ? Enumerable.Empty<Page> () : new [] { CurrentPage }; }
		}

		public Task PushAsync (Page page)
		{
			var old = CurrentPage;
			Stack.Add (page);
			page.Parent = this;
			if (IsAppeared) {
				old?.SendDisappearing ();
				page.SendAppearing ();
			}
			return Task.CompletedTask;
		}

		public Task<Page> PopAsync ()
		{
			if (Stack.Count < 2) return Task.FromResult<Page> (null);
			var page = CurrentPage;
			Stack.Remove (page);
			if (IsAppeared) {
				page.SendDisappearing ();
				CurrentPage.SendAppearing ();
			}
			return Task.FromResult (page);
		}

		public async Task PopToRootAsync ()
		{
			while (Stack.Count > 1) await PopAsync ();
		}
	}

	public class MasterDetailPage : Page
	{
		Page master, detail;

		public bool IsPresented { get; set; }

		public Page Master {
			get { return master; }
			// A master page with no Title is accepted here; Xamarin.Forms throws
			// InvalidOperationException for it.
			set { Replace (ref master, value); }
		}

		public Page Detail {
			get { return detail; }
			set { Replace (ref detail, value); }
		}

		void Replace (ref Page field, Page value)
		{
			if (IsAppeared) field?.SendDisappearing ();
			field = value;
			value.Parent = this;
			if (IsAppeared) value.SendAppearing ();
		}

		internal override IEnumerable<Page> ShownChildren {
			get { return new [] { master, detail }.Where (p => p != null); }
		}
	}

	public class TabbedPage : Page
	{
		Page currentPage;

		public ObservableCollection<Page> Children { get; } = new ObservableCollection<Page> ();

		public Page CurrentPage {
			get { return currentPage ?? Children.FirstOrDefault (); }
			set {
				if (IsAppeared) CurrentPage?.SendDisappearing ();
				currentPage = value;
				value.Parent = this;
				if (IsAppeared) value.SendAppearing ();
			}
		}

		internal override IEnumerable<Page> ShownChildren {
			get { return CurrentPage == null ? Enumerable.Empty<Page> () : new [] { CurrentPage }; }
		}
	}
}
