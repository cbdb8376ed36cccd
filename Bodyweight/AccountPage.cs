/*
 * Builds the account tab of the app: a sign-up form when userStorage has no current user, or else
 * a profile header with the user's image and email above a grouped list of recent workout logs.
 * OnAppearing picks between the two views on each appearance and rebuilds everything from
 * userStorage, except on iOS once the logged-in view has already been built. The log list is
 * filled by its Refreshing handler, which loads the recent logs and the total count from
 * userStorage. Logging out, changing the profile image and creating an account all go back through
 * the same fields and through OnAppearing.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using XLabs.Platform.Services.Media;
using XLabs.Forms.Controls;
using System.Threading.Tasks;
using XLabs.Ioc;
using XLabs.Platform.Device;

namespace Bodyweight
{
	public class AccountPage : ExtendedContentPage
	{
		/// <summary>
		/// Used when the user has no ProfileImageUrl and again on log out.
		/// </summary>
		const string DefaultProfileImageUrl = "http://www.gravatar.com/avatar/00000000000000000000000000000000?f=y&d=mm&size=400";

		public bool DisplayMessage;
		User _currentUser;
		IUserStorage userStorage;
		StackLayout profileLayout;
		ListView logListView;
		CircleImage profileImage;
		Label profileName;
		/// <summary>
		/// Set true once the logged-in view is built; on iOS this makes later appearances keep the
		/// existing content. It is reset to false by the sign-up view and when no logs are found,
		/// so the next appearance rebuilds.
		/// </summary>
		bool loadedOnce;
		AbsoluteLayout profileImageLayout;

		protected override void OnAppearing ()
		{
			base.OnAppearing ();

			// Toolbar items are cleared on every appearance so the Log out item is not added
			// twice, and so the sign-up view shows none.
			ToolbarItems.Clear ();
			this.BackgroundColor = Color.White;
			userStorage = Resolver.Resolve<IUserStorage> ();

			_currentUser = userStorage.CurrentUser;

			if (_currentUser == null) {
				this.Title = "Create Account";
				this.Content = NotLoggedIn ();
				return;
			}

			ToolbarItems.Add (new ToolbarItem { 
				Text = "Log out",
				Command = new Command (async ta => {
					var resp = await DisplayAlert("Log Out", "Are you sure you want to log out?", "Yes", "No, cancel");

					// Calling OnAppearing again finds no current user after LogOut and swaps in
					// the sign-up view without leaving the page.
					if (resp) {
						profileImage.Source = DefaultProfileImageUrl;
						userStorage.LogOut ();
						OnAppearing ();
					}
				})
			});

			// This return comes after the toolbar item is added again, so the Log out item stays
			// even when iOS keeps the previously built content.
			if (Device.OS == TargetPlatform.iOS && loadedOnce) {
				return;
			}

			DisplayMessage = false;
			// The profile image is one fifth of the display width, and the camera badge is half
			// that size.
			var imageSize = App.GetDisplayWidth () * 0.2;

			// One recognizer is shared by the profile image and the camera badge, so tapping
			// either opens the same chooser.
			var tap = new TapGestureRecognizer {
				Command = new Command (async ta => {
					var action = await DisplayActionSheet(null, "Cancel", null, "Select an existing image", "Take one using your camera");

					if (action == "Cancel") {
						return;
					}

					var mediaPicker = DependencyService.Get<IMediaPicker>();

					try {
						MediaFile mediaFile;

						if (action == "Select an existing image") {
							mediaFile = await mediaPicker.SelectPhotoAsync(new CameraMediaStorageOptions {
								DefaultCamera = CameraDevice.Front
							});
						} else {
							mediaFile = await mediaPicker.TakePhotoAsync(new CameraMediaStorageOptions {
								DefaultCamera = CameraDevice.Front
							});
						}

						// The loading overlay is shown only after the picker returns. A
						// TaskCanceledException from a dismissed picker is therefore caught before
						// anything needs dismissing.
						NativeController.ShowLoading("Uploading image...");
						await userStorage.UploadImage(mediaFile);

						_currentUser = userStorage.CurrentUser;

						profileImage.ImageUrl = _currentUser.ProfileImageUrl;
						// Removing and re-adding the image places it after the badge in the
						// layout's children once its URL has changed.
						profileImageLayout.Children.Remove(profileImage);
						profileImageLayout.Children.Add(profileImage);

						NativeController.DismissLoading();
						
					} catch (TaskCanceledException) {
						//do nothing
					} catch (Exception ex) {
						NativeController.DismissLoading();
						await DisplayAlert("Problem", ex.Message, "Ok");
					}
				})
			};

            profileImage = new CircleImage {
                WidthRequest = imageSize,
                HeightRequest = imageSize,
                HorizontalOptions = LayoutOptions.Center,
				
			};
			profileImage.GestureRecognizers.Add(tap);

			var edit = new CircleImage {
				Source = ImageSource.FromFile("camera.png"),
                HeightRequest = imageSize/2,
                WidthRequest = imageSize/2,
				BorderColor = Color.FromHex("#CCCCCC"),
				BorderWidth = 2,
				Opacity = 0
			};
			edit.GestureRecognizers.Add(tap);

            profileName = new Label
			{
				Style = BodyweightStyles.SubTitleLabel,
                TextColor = Color.White,
                LineBreakMode = LineBreakMode.TailTruncation,
                HorizontalOptions = LayoutOptions.Center,
            };

			// The camera badge is fully visible only when the user has no image of their own.
			// Otherwise it is transparent but still takes taps.
			if (_currentUser.ProfileImageUrl == null) {
				profileImage.ImageUrl = DefaultProfileImageUrl;
				edit.Opacity = 1;
			} else {
				profileImage.ImageUrl = _currentUser.ProfileImageUrl;
				edit.Opacity = 0;
			}

			profileName.Text = _currentUser.Email;

            profileImageLayout = new AbsoluteLayout {
				Children = { profileImage},
				HorizontalOptions = LayoutOptions.Center
			};
			
			// The badge is placed at (-10, -10) in the absolute layout, just up and to the left of
			// the image's top-left corner.
			profileImageLayout.Children.Add (edit, new Point (-10, -10));

			// This list starts empty, so the first grouped source holds an empty "Recent workouts"
			// group until the refresh below fills it.
			var logList = new List<WorkoutLog> ();
			var totalWorkoutsLabel = new Label { 
				Text = "loading workouts...", 
				Style = BodyweightStyles.SubTitleLabel,
				TextColor = Color.White
			};

			profileLayout = new StackLayout {
				BackgroundColor = BodyweightStyles.AppColor,
				Padding = new Thickness(Device.OnPlatform (15, 16, 15), Device.OnPlatform (20, 32, 20)),
				Children = { profileImageLayout, profileName, totalWorkoutsLabel }
			};

			var groups = new List<ListGroup<WorkoutLog>>();
			var recentLogsGroup = new ListGroup<WorkoutLog>("Recent workouts");

			foreach (var workoutLog in logList) {
				recentLogsGroup.Add(workoutLog);
			}

			groups.Add (recentLogsGroup);

			logListView = new ListView { 
				ItemsSource = groups, 
				ItemTemplate = new DataTemplate(typeof(TextCell)), 
				Footer = "",
				IsPullToRefreshEnabled = true,
				SeparatorColor = Color.FromHex("#D7D7D7"),
				IsRefreshing = true,
				IsGroupingEnabled = true
			};

			var listStackLayout = new StackLayout {
				Children = {logListView},
				Padding = 0
			};

			var stackLayout = new StackLayout {
				Children =  { profileLayout, listStackLayout },
				BackgroundColor = Color.White
			};

			// Runs on pull-to-refresh and on the BeginRefresh call at the end of OnAppearing. Each
			// run builds a new groups list and assigns it to ItemsSource instead of changing the
			// old one.
			logListView.Refreshing += async (sender, e) => {
				try {
					logList = await userStorage.GetRecentLogsAsync ();
			
					groups = new List<ListGroup<WorkoutLog>>();
					recentLogsGroup = new ListGroup<WorkoutLog>("Recent workouts");

					foreach (var workoutLog in logList) {
						recentLogsGroup.Add (workoutLog);
					}

					// With no logs, the list view is swapped for a message label. loadedOnce is
					// cleared so the next appearance builds the page again.
					if (logList.Count == 0) {
						listStackLayout.Children.Remove(logListView);
						loadedOnce = false;

						listStackLayout.Children.Add (new Label {
							Text = "\nNo workouts have been logged yet",
							TextColor = Color.Gray,
							XAlign = TextAlignment.Center
						});
					}

					groups.Add (recentLogsGroup);
					var totalWorkouts = await userStorage.LogCountAsync();
					totalWorkoutsLabel.Text = String.Format("{0} workouts performed", totalWorkouts);
					logListView.ItemsSource = groups;
					logListView.IsRefreshing = false;
				} catch (Exception) {
					totalWorkoutsLabel.Text = "Couldn't load workouts";
					logListView.IsRefreshing = false;
				}
			};

			logListView.ItemTemplate.SetBinding(TextCell.TextProperty, "Workout.Name");
			logListView.ItemTemplate.SetBinding(TextCell.DetailProperty, "CreatedAtFormatted");

			logListView.ItemTemplate.SetValue(TextCell.TextColorProperty, Color.Black);
			logListView.ItemTemplate.SetValue(TextCell.DetailColorProperty, Color.Gray);

			logListView.GroupDisplayBinding = new Binding("Name");

			logListView.ItemSelected += async (sender, e) => {
				// Setting SelectedItem back to null below raises this event again with a null
				// item, which this check ignores.
				if (e.SelectedItem == null) {
					return;
				}

				var log = e.SelectedItem as WorkoutLog;

				var workoutStorage = Resolver.Resolve<IWorkoutStorage> ();
				// The log's Workout is looked up by its ObjectId through IWorkoutStorage before
				// the workout page is opened.
				var workout = await workoutStorage.GetAsync(log.Workout.ObjectId);

				var workoutPage = new WorkoutPage (workout, workout.IsUserDefined);
				Navigation.PushAsync (workoutPage);

				logListView.SelectedItem = null;
			};

			loadedOnce = true;
			Title = "Bodyweight";
			Padding = 0;
			// BeginRefresh starts the Refreshing handler, which loads the logs and the workout
			// count after the content is set.
			logListView.BeginRefresh();
			this.Content = stackLayout;
		}

		View NotLoggedIn() {
			// The left and right padding are 15 on iOS, 16 on Android and 0 on Windows Phone. The
			// top padding is 15, 16 and 15, and the bottom is always 5.
			Padding = new Thickness(Device.OnPlatform(15, 16, 0),
				Device.OnPlatform(15, 16, 15),
				Device.OnPlatform(15, 16, 0), 5);

			loadedOnce = false;

			var descLabel = new Label {
				Text = "Create an account to be able to create your own workouts and log your progress.",
				TextColor = Color.Gray
			};

			// Entry text is centered on iOS and left-aligned on the other platforms.
			var align = Device.OnPlatform(TextAlignment.Center, TextAlignment.Start, TextAlignment.Start);

			var emailEntry = new ExtendedEntry { 
				Placeholder = "Your email",
				Style = BodyweightStyles.Entry,
				HasBorder = false,
				Keyboard = Keyboard.Email,
				XAlign = align
			};

			var passwordEntry = new ExtendedEntry { 
				Placeholder = "Your password",
				IsPassword = true,
				Style = BodyweightStyles.Entry,
				HasBorder = false,
				XAlign = align
			};

			var createAccountButton = new Button {
				Text = "Create Account",
				Style = BodyweightStyles.ColorButton,
				Command = new Command(ta => {
					CreateAccount(emailEntry.Text, passwordEntry.Text);
				})
			};

			var logInButton = new Button {
				Text = "Have an account? Log in",
				Style = BodyweightStyles.GrayButton,
				Command = new Command(ta => {
					Navigation.PushAsync(new AccountLoginPage());
				})
			};

			return new ScrollView {
				Content = new StackLayout {
					Children = {
						descLabel,
						emailEntry,
						passwordEntry,
						new StackLayout {
							Children = { createAccountButton, logInButton }
						}
					},
					Spacing = 15
				},
				BackgroundColor = Color.White
			};
		}

		/// <summary>
		/// The method is async void and so is not awaited by the button command. Errors are shown
		/// here instead, as an alert with the exception message.
		/// </summary>
		async void CreateAccount(string email, string password) {
			NativeController.ShowLoading("Creating account...");
			// The device language code and the platform name are passed to SignUpAsync along with
			// the credentials.
			var locale = Resolver.Resolve<IDevice> ().LanguageCode;
			var platform = Device.OS.ToString ();

			try {
				await userStorage.SignUpAsync(email, password, locale, platform);
				Resolver.Resolve<IAnalyticsStorage> ().Track ("_newAccount");

				NativeController.DismissLoading();
				// After a successful sign-up, OnAppearing rebuilds the page from
				// userStorage.CurrentUser.
				OnAppearing();
			} catch (Exception ex) {
				NativeController.DismissLoading();
				await DisplayAlert("Problem", ex.Message, "Ok");
			}
		}
	}
}
