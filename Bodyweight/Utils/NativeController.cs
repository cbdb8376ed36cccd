/*
 * Static pass-through from shared code to platform features: loading indicator, toast, billing,
 * mail and video. Each call resolves the INativeControllers implementation again and forwards its
 * arguments and result unchanged.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using XLabs.Ioc;

namespace Bodyweight
{
	public interface INativeControllers
	{
		void EnablePreventSleep ();
		void DisablePreventSleep ();
		void Share (string text);
		void ShowLoading (string text);
		void DismissLoading ();
		void ShowToast (string text);
		Task<KeyValuePair<string, string>> Connect (string productId);
		Task BuyPremium (string productId);
		/// <summary>
		/// The callback is handed each restored product id and awaited as a Task.
		/// </summary>
		Task RestorePurchases (Func<string, Task> onPurchase);
		Task Disconnect ();
		void SendMail (string subject, string body);
		void ShowVideo (string url);
	}

	public static class NativeController
	{
		static INativeControllers Controllers {
			// Resolved on every access, so an implementation must be registered before the first
			// call.
			get { return Resolver.Resolve<INativeControllers> (); }
		}

		/// <summary>
		/// A null text is passed through to the platform's ShowLoading as is.
		/// </summary>
		public static void ShowLoading (string text = null)
		{
			Controllers.ShowLoading (text);
		}

		public static void DismissLoading ()
		{
			Controllers.DismissLoading ();
		}

		public static void ShowToast (string text)
		{
			Controllers.ShowToast (text);
		}

		public static Task<KeyValuePair<string, string>> Connect (string productId)
		{
			return Controllers.Connect (productId);
		}

		public static Task BuyPremium (string productId)
		{
			return Controllers.BuyPremium (productId);
		}

		public static Task RestorePurchases (Func<string, Task> onPurchase)
		{
			return Controllers.RestorePurchases (onPurchase);
		}

		public static Task Disconnect ()
		{
			return Controllers.Disconnect ();
		}

		public static void SendMail (string subject, string body)
		{
			Controllers.SendMail (subject, body);
		}

		public static void ShowVideo (string url)
		{
			Controllers.ShowVideo (url);
		}
	}
}
