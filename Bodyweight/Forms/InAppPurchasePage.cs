/*
 * Shows a modal page that sells one premium workout through the platform store and can restore
 * earlier purchases. The store is connected when the page appears, which fills in the price and
 * enables the buy button, and disconnected when it disappears. Buying and restoring both need a
 * signed-in user; without one the modal closes and the app switches to its account tab. Purchased
 * and restored workouts are added to the user's storage before the modal closes.
 */
using System;
using Xamarin.Forms;
using XLabs.Ioc;
using System.Threading.Tasks;

namespace Bodyweight
{
	public class InAppPurchasePage : ExtendedContentPage
	{
		private Button shopButton;
		private Workout workout;

		/// <summary>
		/// Closes this modal and selects the tab at index 2. On iOS the main page is a TabbedPage
		/// whose third child is popped to its root; on Android the RootPage navigates to entry 2.
		/// </summary>
		private async void  RedirectToLoginScreen ()
		{
			Navigation.PopModalAsync ();

			Device.OnPlatform (async () => 
				{
					var accountPage = ((TabbedPage)Application.Current.MainPage).Children [2];

					await accountPage.Navigation.PopToRootAsync ();
					((TabbedPage)Application.Current.MainPage).CurrentPage = accountPage;
				}, 
				() => 
				{
					((RootPage)Application.Current.MainPage).NavigateTo(2);
				});

			// The toast waits one second, so it appears after the tab switch above.
			await Task.Delay (1000);
			NativeController.ShowToast ("You need to create an account to to be able to buy premium workouts");
		}

		public InAppPurchasePage(Workout workout)
		{
			BackgroundColor = Color.White;
			this.workout = workout;

			Title = "Premium workout";

			var userStorage = Resolver.Resolve<IUserStorage> ();

			var overlayText = new Label { Text = "Unlock Premium Workout", HorizontalOptions = LayoutOptions.Center, Style = BodyweightStyles.TitleLabel, XAlign = TextAlignment.Center };
			var workoutNameLabel = new Label { Text = workout.Name, XAlign = TextAlignment.Center };
			
			// Disabled with placeholder text until OnAppearing gets a price from Connect.
			shopButton = new Button { Text = "Loading...", Style = BodyweightStyles.ColorButton, WidthRequest = App.GetDisplayWidth() - 20, IsEnabled = false };
			var cancelButton = new Button { Text = "Cancel", Style = BodyweightStyles.LinkButton };
			cancelButton.Clicked += (sender, e) =>
			{
				this.Navigation.PopModalAsync ();
			};

			shopButton.Clicked += async (sender, e) =>
			{
				if(userStorage.CurrentUser == null)
				{
					RedirectToLoginScreen ();
					return;
				}

				// On failure the loading indicator is dismissed and an alert is shown, but the
				// modal stays open.
				try 
				{
					NativeController.ShowLoading ();
					await NativeController.BuyPremium (workout.ObjectId);
					await userStorage.AddPremiumWorkout (workout);
					NativeController.DismissLoading ();

					await Navigation.PopModalAsync ();
				}
				catch(Exception exception) 
				{
					NativeController.DismissLoading ();

					await DisplayAlert ("Purchase failed", "Could not buy workout", "Ok");
				}
			};
			var mainLayout = new StackLayout 
			{ 
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Children = 
				{
					new StackLayout {
						Children = 
						{
							overlayText,
							workoutNameLabel
						}
					},
					shopButton, 
					cancelButton,
					new StackLayout { Padding = new Thickness(40) }
				},
				Spacing = 25
			};

			var restorePurchaseButton = new Button {
				Text = "Restore",
				Style = BodyweightStyles.LinkButton,
				Command = new Command (async () => {
					if (userStorage.CurrentUser == null) {
						RedirectToLoginScreen ();
						return;
					}

					NativeController.ShowLoading ("Restoring purchases...");
					try {
						await NativeController.RestorePurchases (async (id) => {
							// Each restored product id is split on underscores and its third part
							// is taken as the workout id, so "a_b_c" gives "c".
							var workoutId = id.Split (new [] { '_' })[2];
							var purchasedWorkout = await Resolver.Resolve<IWorkoutStorage> ().GetAsync (workoutId);

							await userStorage.AddPremiumWorkout (purchasedWorkout);
						});
					} catch (Exception ex) {
						NativeController.DismissLoading ();
						await Task.Delay (500);
						NativeController.ShowToast ("Could not restore purchase");
						await Navigation.PopModalAsync ();
						return;
					}

					// After a successful restore the loading indicator stays up for three more
					// seconds before the modal closes.
					await Task.Delay (3000);
					NativeController.DismissLoading ();

					await Navigation.PopModalAsync ();
				})
			};

			// On iOS the Restore button sits in an end-aligned row above the main layout; on
			// Android only the main layout is shown.
			Device.OnPlatform (() => {
				var android = new StackLayout {
					Children = {
						new StackLayout {
							Children = { restorePurchaseButton },
							HorizontalOptions = LayoutOptions.End,
							Padding = 16,
						},
						mainLayout	
					}
				};

				Content = android;
			}, 
			() => {
				Content = mainLayout;
			});
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing ();
			try
			{
				var price = await NativeController.Connect (workout.ObjectId);
				shopButton.IsEnabled = true;
				// iOS and Android put the price in the button text; Windows Phone gets an empty
				// label.
				shopButton.Text = Device.OnPlatform (string.Format ("Buy workout ({0})", price.Value), string.Format ("Buy workout ({0})", price.Value), "");
			}
			catch(Exception e){}
		}

		protected override async void OnDisappearing()
		{
			base.OnDisappearing ();
			await NativeController.Disconnect ();
		}
	}
}
