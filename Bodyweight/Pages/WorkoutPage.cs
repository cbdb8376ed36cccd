/*
 * Shows one workout's detail screen: a summary of its length and exercise count, a start or buy
 * button, a share button and a tappable list of exercises. The constructor stores the workout and
 * resolved services, logs an analytics event when a user is signed in, and for user-defined
 * workouts adds an Edit toolbar item plus Delete on platforms other than iOS. OnAppearing rebuilds
 * the whole Content from the current _workout, so the edit and purchase flows call it again after
 * their modal pages close to refresh the screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XLabs.Ioc;
using XLabs.Platform.Device;
using Xamarin.Forms;
using XLabs.Platform.Services;

namespace Bodyweight
{
	public class WorkoutPage : ExtendedContentPage
	{
		Workout _workout;
		IUserStorage _userStorage;
		IDisplay _display;
		/// <summary>
		/// Static, so shared by all pages; each new WorkoutPage resets it to false.
		/// </summary>
		public static bool WorkoutFinished;
		bool _userDefinedWorkout;

		public WorkoutPage(Workout workout, bool userDefined = false)
		{
			_userDefinedWorkout = userDefined;
			_workout = workout;
			Title = workout.Name;
			_display = Resolver.Resolve<XLabs.Platform.Device.IDevice>().Display;
			_userStorage = Resolver.Resolve<IUserStorage>();
			WorkoutFinished = false;

			if (_userStorage.CurrentUser != null)
			{
				var analytics = Resolver.Resolve<IAnalyticsStorage>();
				analytics.Track("_workoutChecked", new Dictionary<string, string>() { { "workout", workout.ObjectId }, { "user", _userStorage.CurrentUser.ObjectId } });
			}
			if (userDefined)
			{
				ToolbarItems.Add(new ToolbarItem()
				{
					Text = "Edit",
					Command = new Command(() =>
						{
							var workoutCreatePage = new NavigationPage(new WorkoutCreatePage(_workout));
							Navigation.PushModalAsync(workoutCreatePage);

							// Attached after the push; when the edit page closes, the workout is
							// reloaded by ObjectId so the title and rebuilt layout show the edited
							// data.
							workoutCreatePage.Disappearing += async (object sender, EventArgs e) =>
							{
								NativeController.ShowLoading("Updating...");

								var storage = Resolver.Resolve<IWorkoutStorage>();
								_workout = await storage.GetAsync(_workout.ObjectId);
								Title = _workout.Name;
								// Rebuilds the layout; OnAppearing also dismisses the loading
								// indicator shown above.
								OnAppearing();

								NativeController.DismissLoading();
							};
						})

				});
				// Delete is added only when the platform is not iOS.
				if (Device.OS != TargetPlatform.iOS)
				{
					ToolbarItems.Add(new ToolbarItem()
					{
						Text = "Delete",
						Command = new Command(async () =>
							{

								var result = await DisplayAlert("Delete workout", "Are you sure you want to delete this workout?", "Delete", "Cancel");
								if (result)
								{
									NativeController.ShowLoading("Removing workout...");
									await Resolver.Resolve<IWorkoutStorage>().RemoveAsync(workout.ObjectId);
									NativeController.DismissLoading();
									// After removal the page pops itself, since the workout it
									// shows no longer exists.
									Navigation.PopAsync();
								}
							})

					});
				}
			}
	
            Padding = 0;
            BackgroundColor = Color.White;
		}

		protected async override void OnAppearing()
		{
			base.OnAppearing();

			var exerciseTable = ExercisesTable(_workout);

			// The 32 is taken off the display width, then split into two equal columns around a
			// 1-unit divider column; a 352-wide display gives columns of 160, 1 and 160.
			var width = App.GetDisplayWidth() - 32;

			var infoBox = new Grid
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				RowDefinitions =
					{
						new RowDefinition
						{
							Height = new GridLength (100)
						}
					},
				ColumnDefinitions =
					{
						new ColumnDefinition
						{ Width = new GridLength(width / 2) },
						new ColumnDefinition
						{ Width = new GridLength(1) },
						new ColumnDefinition
						{ Width = new GridLength(width / 2, GridUnitType.Absolute) }
					}
			};

			// Math.Ceiling rounds partial minutes up, so a 12.5-minute workout shows 13.
			var minutesLayout = new StackLayout()
			{
				Children = {
					new Label { Text = Math.Ceiling(_workout.WorkoutLength.TotalMinutes).ToString(), HorizontalOptions = LayoutOptions.Center, Style=BodyweightStyles.ThinLargeFont },
					new Label { Text = "minutes", HorizontalOptions = LayoutOptions.Center, TextColor = Color.Gray}
				},
				HorizontalOptions = LayoutOptions.Center
			};

			var exercisesLayout = new StackLayout()
			{
				Children = {
					new Label { Text = _workout.Exercises.Count.ToString(), HorizontalOptions = LayoutOptions.Center, Style=BodyweightStyles.ThinLargeFont },
					new Label { Text = "exercises", HorizontalOptions = LayoutOptions.Center, TextColor = Color.Gray}
				},
				HorizontalOptions = LayoutOptions.Center
			};

			var startButton = new Button()
			{
				Style = BodyweightStyles.ColorButton
			};

			// Despite its name this holds the user's purchased premium workouts; with no signed-in
			// user it is empty, so every premium workout shows the buy button.
			var isCurrentUserPremium = _userStorage.CurrentUser != null ? _userStorage.CurrentUser.PremiumWorkouts : new List<Workout>();
			// Buy is offered only when the workout is premium and its ObjectId is not among the
			// user's purchases.
			if (_workout.Premium && !isCurrentUserPremium.Any(x => x.ObjectId == _workout.ObjectId))
			{
				startButton.Text = "Buy this workout";
				startButton.Clicked += async (object sender, EventArgs e) =>
				{
					var selectPackagePage = new InAppPurchasePage(_workout);
					selectPackagePage.Disappearing += (object sender2, EventArgs e2) => 
					{
						// Rebuilding after the purchase page closes lets a just-bought workout
						// switch to Start workout.
						OnAppearing();
					};
					await Navigation.PushModalAsync(selectPackagePage);
				};
			}
			else
			{
				startButton.Text = "Start workout";
				startButton.Clicked += (sender, e) =>
				{
					// Passes this page and the user-defined flag on to the player.
					Navigation.PushModalAsync(new WorkoutPlayerPage(_workout, this, _userDefinedWorkout));
				};

			}
				
			var shareButton = new Button()
			{
				Text = "Share this workout",
				Style = BodyweightStyles.GrayButton				
			};

			shareButton.Clicked += async (sender, e) => 
			{
				Resolver.Resolve<IAnalyticsStorage>().Track("_pressedShareWorkout");
				Resolver.Resolve<INativeControllers>().Share(String.Format("{0} - http://share-host.example/share/{1}", _workout.Name, _workout.ObjectId));
			};


			var bottomLayout = new StackLayout()
			{
				Children = {
					new StackLayout()
					{
						Children = { infoBox },
						Padding = new Thickness(Device.OnPlatform<int>(10, 0, 0), 0, Device.OnPlatform<int>(10, 0, 0), 25)
					},
					startButton,
					shareButton					
				},
				Padding = new Thickness(Device.OnPlatform<int>(10, 16, 10), 8)
			};

			// Arguments are left, right, top and bottom cell edges: minutes go in column 0,
			// exercises in column 2 and the divider in column 1.
			infoBox.Children.Add(minutesLayout, 0, 1, 0, 1);
			infoBox.Children.Add(exercisesLayout, 2, 3, 0, 1);
			infoBox.Children.Add(new AbsoluteLayout()
				{
					Children =
						{
							new AbsoluteLayout()
							{
								BackgroundColor = Color.FromHex("#EDEDED"),
								WidthRequest = 1,
								HeightRequest = 80,
								Padding = 0,
							}
						},
					Padding = 0
				}, 1, 2, 0, 1);

			var scrollView = new ScrollView()
			{
				Content = new StackLayout()
				{
					Children = {
						bottomLayout,
						exerciseTable
					}
				}
			};

		    // Replaces the content wholesale, so each call discards the previous layout.
		    Content = new StackLayout
		    {
		        Children = {
		            scrollView
		        }
		    };
		    

			NativeController.DismissLoading();
		}

		TableView ExercisesTable(Workout workout)
		{
			var section = new TableSection("Exercises");
			foreach (var ex in workout.Exercises)
			{
				section.Add(new CachedImageCell
				{
					Text = ex.Name,
					Detail = ex.Description,
					ImageSource = ex.Thumbnail,
					TextColor = Color.Black,
					DetailColor = Color.Gray,
					Command = new Command((ta) =>
						{
							// The first action runs on iOS and pushes the page directly; the
							// second runs on Android and wraps it in a NavigationPage.
							Device.OnPlatform(
								() => { Navigation.PushAsync(new ExercisePage(ex, null)); },
								() => { Navigation.PushAsync(new NavigationPage(new ExercisePage(ex, null))); }
							);
						})
				});
			}

			return new TableView
			{
				Intent = TableIntent.Menu,
                BackgroundColor = Color.White,
				Root = { section },
				HeightRequest = (section.Count() * Device.OnPlatform<int>(45, 50, 45) + 55)
			};
		}
	}
}
