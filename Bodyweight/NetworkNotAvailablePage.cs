/*
 * Page shown while offline. "Try again" checks reachability and, once the network is back, either
 * puts back the page that was showing or has the app build its main page anew.
 */
using Xamarin.Forms;
using XLabs.Ioc;
using XLabs.Platform.Services;

namespace Bodyweight
{
	public class NetworkNotAvailablePage : ExtendedContentPage
	{
		public NetworkNotAvailablePage (App app, Page previous)
		{
			Title = "No internet connection";
			BackgroundColor = Color.White;
			Padding = 16;

			var tryAgainButton = new Button {
				Text = "Try again",
				Style = BodyweightStyles.ColorButton,
				Command = new Command (() => {
					// While still unreachable, the tap does nothing and this page stays.
					if (Resolver.Resolve<INetwork> ().InternetConnectionStatus () == NetworkStatus.NotReachable) {
						return;
					}
					// A previous page is restored as the same instance; without one, for example
					// when offline at start, the main page is built from scratch.
					if (previous != null) {
						app.MainPage = previous;
					} else {
						app.CreateMainPage ();
					}
				})
			};

			Content = new StackLayout {
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Spacing = 25,
				Children = {
					new Label { Text = "No internet connection", Style = BodyweightStyles.TitleLabel, XAlign = TextAlignment.Center },
					new Label { Text = "Bodyweight needs an internet connection. Connect and try again.", TextColor = Color.Gray, XAlign = TextAlignment.Center },
					tryAgainButton
				}
			};
		}
	}
}
