/*
 * Shows an email and password form that signs the user in through the IUserStorage service from
 * the XLabs resolver and goes back to the root page on success, plus a password reset flow driven
 * by an Acr.UserDialogs prompt. Each remote call is wrapped in a NativeController loading
 * indicator.
 */
using Acr.UserDialogs;
using Xamarin.Forms;
using XLabs.Ioc;
using XLabs.Forms.Controls;

namespace Bodyweight
{
	public class AccountLoginPage : ExtendedContentPage
	{
		private ExtendedEntry emailInput;

		public AccountLoginPage() : base()
		{
			// Entry text is centred on iOS and left-aligned on Android and Windows Phone.
			var xalign = Device.OnPlatform (TextAlignment.Center, TextAlignment.Start, TextAlignment.Start); 

			Title = "Log In";
			emailInput = new ExtendedEntry { Placeholder = "Your email", Style = BodyweightStyles.Entry, HasBorder = false, XAlign=xalign, Keyboard = Keyboard.Email };
			var passwordInput = new ExtendedEntry { Placeholder = "Your password", IsPassword = true, Style = BodyweightStyles.Entry, HasBorder = false, XAlign=xalign } ;
			var padding = Device.OnPlatform (15, 16, 15);
			// Width is the display width minus the side padding on both sides; for example, 360 -
			// 2 * 16 = 328 on an Android display reported as 360 wide, so the button fills the
			// padded area.
			var loginButton = new Button {
				Text = "Log In",
				Style = BodyweightStyles.ColorButton,
				Command = new Command(x => Login(emailInput.Text, passwordInput.Text)),
				WidthRequest = App.GetDisplayWidth() - (padding * 2),
			};
			var forgotButton = new Button {
				Text = "Forgot your password? ",
				Style = BodyweightStyles.GrayButton,
				Command = new Command(x => ForgotLogin())
			};

			var top = Device.OnPlatform (15d, 16d, 15d);
			Padding = new Thickness (padding, top, padding, 5);
			BackgroundColor = Color.White;

			var scrollView = new ScrollView {
				Content = new StackLayout {
					Children = {
						emailInput,
						passwordInput,
						new StackLayout {
							Children = {
								loginButton,
								forgotButton,
							}
						},
					},
					Spacing = 15,
				},
			};

			Content = scrollView;

		}

		protected override void OnAppearing ()
		{
			base.OnAppearing ();

			// Runs every time the page appears, not only the first time, so the email field gets
			// focus again whenever the user returns.
			emailInput.Focus ();
		}

		private async void Login(string email, string password){
			NativeController.ShowLoading("Logging in...");
			var storage = Resolver.Resolve<IUserStorage> ();

			var user = await storage.SignInAsync (email, password);
			
			NativeController.DismissLoading();

			// SignInAsync reports a rejected login as a null user; the loading indicator is
			// already gone before the alert shows.
			if (user == null) {
				await DisplayAlert("Could not log in", "Username or password is incorrect", "Ok");
				return;
			}
			
			await Navigation.PopToRootAsync ();
		}

		private async void ForgotLogin(){
			var dlg = Resolver.Resolve<IUserDialogs>();
			var result = await dlg.PromptAsync("Enter your email address", "Reset Password", "Reset", "Cancel", "Your Email Address", InputType.Email);

			// Cancel ends the flow silently; the entered text is passed on without checks, so an
			// empty address still reaches ResetPasswordAsync.
			if(result.Ok){
				try{
					NativeController.ShowLoading();
					await Resolver.Resolve<IUserStorage>().ResetPasswordAsync (result.Text);
					NativeController.DismissLoading();
					dlg.Alert("An email has been sent to your inbox with information on how to reset your password.", "Email sent", "Ok");
				}catch (System.Exception){
					NativeController.DismissLoading();
					await DisplayAlert("Error", "Couldn't perform password-reset. Try again later", "Ok");
				}
			}
		}
	}
}
