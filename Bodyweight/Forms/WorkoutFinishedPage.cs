/*
 * Shows the end-of-workout summary with the elapsed time, a close button and, once per user, a
 * review prompt for user-defined workouts. The whole layout is rebuilt in OnAppearing from the
 * workout passed to the constructor. After that, the finished workout is logged for the signed-in
 * user and an analytics event is tracked. The review prompt either opens the store listing or
 * offers to send a feedback mail.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using XLabs.Ioc;
using XLabs.Platform.Device;

namespace Bodyweight
{
	public class WorkoutFinishedPage : ExtendedContentPage
	{
		Workout _workout;
		IUserStorage userStorage;
		bool userDefinedWorkout;

		public WorkoutFinishedPage(Workout workout, bool userDefinedWorkout)
		{
			this.userDefinedWorkout = userDefinedWorkout;

			// Resets the shared WorkoutPage.WorkoutFinished flag as soon as this page is created.
			WorkoutPage.WorkoutFinished = false;
			_workout = workout;
			Title = "Workout finished";

			userStorage = Resolver.Resolve<IUserStorage> ();
			// Transparent on iOS, white on Android and Windows Phone.
			BackgroundColor = Device.OnPlatform (Color.Transparent, Color.White, Color.White);
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing ();

			NativeController.ShowLoading ();
			var user = userStorage.CurrentUser;

			var screenWidth = App.GetDisplayWidth();
			// Each review button takes 40% of the screen width, so a 320-wide screen gives two
			// 128-wide buttons.
			var reviewButtonWidth = screenWidth * 0.4;
			// Shows total minutes and the leftover seconds, so a length of 3725 seconds reads as
			// 62:05.
			var workoutLengthLabel = new Label
			{ 
				HorizontalOptions = LayoutOptions.Center, 
				Text = string.Format("{0:00}:{1:00}", (int)_workout.WorkoutLength.TotalMinutes, _workout.WorkoutLength.Seconds),
				TextColor = Color.Gray,
				FontSize = 30
			};
			// Android subtracts 32 from the screen width; iOS and Windows Phone subtract 30.
			var closeButton = new Button 
			{ 
				Text = "Close", 
				HorizontalOptions = LayoutOptions.Center,
				WidthRequest = screenWidth - Device.OnPlatform(30,32,30),
				Style = BodyweightStyles.GrayButton,
				Command = new Command(() => 
					{
						this.Navigation.PopModalAsync ();
					})
			};
			var reviewText = new Label
			{
				FormattedText = new FormattedString
				{
					Spans = 
					{  
						new Span()
						{
							Text = "Great job!\n",
							FontAttributes = FontAttributes.Bold
						},
						new Span()
						{
							Text = "How do you like this app so far?"
						}
					}
				}, 
				XAlign = TextAlignment.Center
			};
			StackLayout reviewLayout = CreateReviewLayout(reviewButtonWidth, reviewText);

			var layout = CreatePageLayout(workoutLengthLabel, closeButton, reviewLayout);

			// The review prompt is removed unless the workout is user-defined, a user is signed in
			// and that user has not been asked yet.
			if(!userDefinedWorkout || user == null || user.AskedForReview) 
			{
				layout.Children.Remove(reviewLayout);
			}

			// This is the exact opposite case: it marks the user as asked, so the prompt appears
			// only once, and lets the layout fill the page.
			if (userDefinedWorkout && user != null && !user.AskedForReview)
			{
				userStorage.SetAskedForReview ();
				layout.VerticalOptions = LayoutOptions.Fill;
			}

			Content = layout;

			NativeController.DismissLoading ();

			// Logging runs after the content is shown and the loading indicator is dismissed.
			// Nothing is logged without a user, and a failure in logging or tracking shows an
			// alert.
			try 
			{
				if(user != null) 
				{
					await userStorage.LogWorkoutAsync (_workout);

					var analyticsStorage = Resolver.Resolve<IAnalyticsStorage>();
					analyticsStorage.Track("_workoutFinished", new Dictionary<string, string> 
						{
							{ "workout", _workout.ObjectId },
							{ "user", user.ObjectId }
						});
				}
			}
			catch(Exception) 
			{
				await DisplayAlert("Error", "Couldn't log your workout", "Ok");
			}
		}

		/// <summary>
		/// Stacks the title, the length caption and value, the review layout and the close button,
		/// in that order.
		/// </summary>
		private static StackLayout CreatePageLayout (Label workoutLengthLabel, Button closeButton, StackLayout reviewLayout) 
		{
			var layout = new StackLayout 
			{ 
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Children = 
				{
					new Label
					{
						HorizontalOptions = LayoutOptions.Center, 
						Text = "Finished!",
						Style = BodyweightStyles.ThinLargeFont,
						FontSize = 70
					},
					new Label 
					{ 
						HorizontalOptions = LayoutOptions.Center, 
						Text = "Workout length", 
						TextColor = Color.Gray, 
						FontSize = 20
					},
					workoutLengthLabel,
					reviewLayout,
					closeButton
				},
				Padding = 16
			};

			return layout;
		}

		/// <summary>
		/// Builds the review question above a horizontal row of two equally wide buttons.
		/// </summary>
		StackLayout CreateReviewLayout (double reviewButtonWidth, Label reviewText)
		{
			var layout = new StackLayout 
			{ 
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Children = {
					reviewText,
					new StackLayout 
					{
						Children = 
						{
							new Button { 
								Text = "Love it!", 
								Style = BodyweightStyles.ColorButton,
								WidthRequest = reviewButtonWidth,
								Command = new Command(async() => 
									{
										var review = await DisplayAlert ("Review", "Would you like to leave a review?", "Yes!", "No, thanks");

										if(review)
										{
											// Picks the App Store or Google Play link by the
											// running OS. The tracking call happens only when the
											// user agrees.
											var url = Device.OS == TargetPlatform.iOS 
												? "itms-apps://itunes.apple.com/app/idAPP_STORE_ID"
												: "http://play.google.com/store/apps/details?id=ANDROID_PACKAGE_ID";

											Resolver.Resolve<IAnalyticsStorage>().Track("_pressedReview");
											Device.OpenUri(new Uri(url));
										}
									})
							},
							new Button { 
								Text = "Needs work", 
								Style = BodyweightStyles.OffsetButton,
								WidthRequest = reviewButtonWidth,
								Command = new Command(async(t) =>
								{
									var noThanks = "No, thanks";
									var offerSuggestions = "Offer suggestions";
									var offerFeedback = await DisplayAlert ("Feedback", "If you'd like we would appreciate feedback on how to improve the app", offerSuggestions, noThanks);

									if(!offerFeedback)
										return;

									// Only the mail subject varies by platform; declining the
									// dialog sends nothing.
									var device = Device.OS == TargetPlatform.iOS ? "iPhone" : "android";
									NativeController.SendMail("Suggestions for Bodyweight on " + device, "Hi Bodyweight! I was using your app and i have a question/a suggestion/ a comment:");
								})
							}
						}, Orientation = StackOrientation.Horizontal 
					},
				},
				Spacing = 25
			};

			return layout;
		}
	}
}
