// Stands in for Acr.UserDialogs: each dialog is one line on standard output; a prompt is sent through MessagingCenter for the host to answer, as Xamarin.Forms sends alerts.
using System;
using System.Threading.Tasks;
using Android.App;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
	public enum InputType { Default, Email }

	public class PromptResult
	{
		public bool Ok { get; set; }
		public string Text { get; set; }
	}

	public class PromptArguments
	{
		public PromptArguments (string message, string title)
		{
			Message = message;
			Title = title;
		}

		public string Message { get; private set; }
		public string Title { get; private set; }
		public TaskCompletionSource<PromptResult> Result { get; } = new TaskCompletionSource<PromptResult> ();

		public void SetResult (bool ok, string text)
		{
			Result.TrySetResult (new PromptResult { Ok = ok, Text = text });
		}
	}

	public interface IUserDialogs
	{
		Task<PromptResult> PromptAsync (string message, string title = null, string okText = "OK", string cancelText = "Cancel", string placeholder = "", InputType inputType = InputType.Default);
		void Alert (string message, string title = null, string okText = "OK");
		void ShowLoading (string title = null);
		void HideLoading ();
		void Toast (string title);
	}

	public class UserDialogs : IUserDialogs
	{
		public const string PromptSignalName = "Acr.Prompt";

		public static IUserDialogs Instance { get; } = new UserDialogs ();

		/// <summary>
		/// The activity getter is ignored; Acr.UserDialogs keeps it to find the activity that shows
		/// its dialogs.
		/// </summary>
		public static void Init (Func<Activity> topActivity)
		{
		}

		public Task<PromptResult> PromptAsync (string message, string title = null, string okText = "OK", string cancelText = "Cancel", string placeholder = "", InputType inputType = InputType.Default)
		{
			var args = new PromptArguments (message, title);
			Console.WriteLine ("prompt: " + title + ": " + message);
			// With nothing subscribed to this message, the returned task never completes. The
			// library instead shows a dialog for the user to answer.
			MessagingCenter.Send (this, PromptSignalName, args);
			return args.Result.Task;
		}

		public void Alert (string message, string title = null, string okText = "OK")
		{
			Console.WriteLine ("alert: " + title + ": " + message);
		}

		public void ShowLoading (string title = null)
		{
			Console.WriteLine ("loading: " + title);
		}

		public void HideLoading ()
		{
			Console.WriteLine ("loading done");
		}

		public void Toast (string title)
		{
			Console.WriteLine ("toast: " + title);
		}
	}
}
