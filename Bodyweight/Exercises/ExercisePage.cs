/*
 * Shows one exercise as a 16:9 strip where its start and end images cross-fade every 1.5 seconds,
 * with a play icon on top that opens the video and the description below. FadeImages schedules its
 * own next run through a one-shot timer. While the page is hidden, it parks that run in
 * fadeOnAppearing, and OnAppearing invokes it, so the loop pauses off screen and resumes on
 * return.
 */
using System;
using Xamarin.Forms;

namespace Bodyweight
{
	public class ExercisePage : ExtendedContentPage
	{
		private bool showingPrim;
		private bool hidden;
		private Action fadeOnAppearing;
		public ExercisePage (Exercise exercise, Image preLoadedImage = null)
		{
			showingPrim = true;

			Title = exercise.Name;

			var selectedImageWidth = App.GetDisplayWidth ();
			// 1.77777 is about 16/9, so a display width of 360 gives an image height of about
			// 202.5.
			var selectedImageHeight = selectedImageWidth / 1.77777;

			var primImage = new Image { Source = exercise.PrimaryImageUrl, WidthRequest = selectedImageWidth, Aspect = Aspect.Fill };
			var endImage = new Image { Source = exercise.EndImageUrl, Opacity = 0.0, WidthRequest = selectedImageWidth, Aspect = Aspect.Fill };

			var playButtonSize = selectedImageHeight / 2.0;
			var playImage = new Image { Source = ImageSource.FromFile("play_icon.png"), Opacity = 0.5, WidthRequest = playButtonSize, HeightRequest = playButtonSize };
			playImage.GestureRecognizers.Add(new TapGestureRecognizer { 
				Command = new Command(async (ta) => { 
					NativeController.ShowVideo(exercise.VideoFile);
				})
			});

			var absLayout = new AbsoluteLayout {
				Children = { primImage, endImage },
				HeightRequest = selectedImageHeight,
			};
			// x is half the width minus half the icon. y is playButtonSize/2, a quarter of the
			// image height, which centres an icon that is half the image height tall.
			absLayout.Children.Add(playImage, new Point(selectedImageWidth / 2 - playButtonSize / 2, playButtonSize - playButtonSize / 2));

			FadeImages(primImage, endImage);

			Padding = 0.0;

            BackgroundColor = Color.White;

			// Actual contents
			var scroll = new ScrollView();
			var mainLayout = new StackLayout {
				Children = {
					absLayout,
					new StackLayout {
						Children = { new Label { Text = exercise.Description } },
						Padding = new Thickness(15, 10),
					}
				},
				Spacing = 0,
			};
			scroll.Content = mainLayout;

			Content = scroll;
		}

		void FadeImages (Image primImage, Image endImage)
		{
			if (showingPrim) {
				primImage.FadeTo (0);
				endImage.FadeTo (1);
			} else {
				primImage.FadeTo (1);
				endImage.FadeTo (0);
			}
			// The flag records which image is now visible, so the next call fades in the other
			// one.
			showingPrim = !showingPrim;

			// Returning false makes the timer fire only once, and each fade schedules the next one
			// itself.
			Device.StartTimer (TimeSpan.FromSeconds (1.5), () => {
				if (hidden)
					fadeOnAppearing = () => FadeImages(primImage, endImage);
				else
					FadeImages(primImage, endImage);
				return false;
			});
		}

		protected override void OnAppearing ()
		{
			base.OnAppearing ();
			hidden = false;
			// A fade that came due while hidden runs here and restarts the timer chain.
			fadeOnAppearing?.Invoke ();
			fadeOnAppearing = null;
		}

		protected override void OnDisappearing ()
		{
			base.OnDisappearing ();
			hidden = true;
		}
	}
}
