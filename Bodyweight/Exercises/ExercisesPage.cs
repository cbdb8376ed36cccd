/*
 * Lists every exercise grouped by category and opens an ExercisePage for the tapped item. Loading
 * runs through the pull-to-refresh handler. BeginRefresh at the end of the constructor fires it
 * once, and each later pull reloads the groups. The first platform slot shows headers through a
 * plain Name binding, and the second uses HeaderCell.
 */
using System;
using Xamarin.Forms;
using System.Runtime.CompilerServices;

namespace Bodyweight
{
	public class ExercisesPage : ExtendedContentPage
	{
		public ExercisesPage ()
		{
            BackgroundColor = Device.OnPlatform<Color>(Color.Transparent, Color.White, Color.White);

			Title = "Bodyweight";
			
			Padding = 0.0;

			// Actual Contents
			ListView exerciseList = new ListView {
				ItemTemplate = new DataTemplate (typeof(CachedImageCell)),
				IsGroupingEnabled = true,
				IsPullToRefreshEnabled = true,
				SeparatorColor = Color.FromHex("#D7D7D7"),
				IsRefreshing = true,
			};

			// The handler must set IsRefreshing back to false itself, or the refresh indicator
			// keeps spinning after the data arrives.
			exerciseList.Refreshing +=  async delegate(object sender, EventArgs e) {
				exerciseList.ItemsSource = await DataHelper.CategorizedExercises();
				exerciseList.IsRefreshing = false;
			};
			// With only two actions passed, the first platform gets a text header binding, the
			// second gets the HeaderCell template, and the third gets neither.
			Device.OnPlatform (
				() => {
					exerciseList.GroupDisplayBinding = new Binding ("Name");
				},
				() => {
					exerciseList.GroupHeaderTemplate = new DataTemplate(typeof(HeaderCell));
				}
			);
			// These bindings apply to each Exercise item inside a group, not to the group itself.
			exerciseList.ItemTemplate.SetBinding (TextCell.TextProperty, "Name");
			exerciseList.ItemTemplate.SetBinding (TextCell.DetailProperty, "Description");
			exerciseList.ItemTemplate.SetBinding (CachedImageCell.ImageSourceProperty, "Thumbnail");
			exerciseList.ItemTemplate.SetValue (TextCell.TextColorProperty, Color.Black);
			exerciseList.ItemTemplate.SetValue (TextCell.DetailColorProperty, Color.Gray);
			exerciseList.ItemTapped += (object sender, ItemTappedEventArgs e) => {
				var exercisePage = new ExercisePage(e.Item as Exercise);
				exerciseList.Unfocus();
				Navigation.PushAsync(exercisePage);
			};
			var layout = new StackLayout ();
			layout.Children.Add (exerciseList);

			Content = layout;

			// The list has no ItemsSource until this triggers the Refreshing handler above.
			exerciseList.BeginRefresh();
		}
	}
	/// <summary>
	/// A fixed 25-unit group header row whose label binds to the group's Name.
	/// </summary>
	public class HeaderCell : ViewCell
	{
		public HeaderCell ()
		{
			Height = 25;

			var titleLabel = new Label {
                TextColor = Color.Black,
				VerticalOptions = LayoutOptions.Center,
			};
			titleLabel.SetBinding (Label.TextProperty, new Binding ("Name"));

			var layout = new StackLayout {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HeightRequest = 25,
				MinimumHeightRequest = 25,
				BackgroundColor = Color.White,
				Padding = new Thickness (16, 5, 0, 0),
				Orientation = StackOrientation.Horizontal,
				Children = { titleLabel }
			};

			View = layout;
		}
	}
}
