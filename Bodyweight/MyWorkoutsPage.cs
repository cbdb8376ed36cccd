/*
 * Lists the user's workouts fetched from IWorkoutStorage and reloads them each time the page
 * appears. Every reload goes through BeginRefresh to the Refreshing handler, whether it comes from
 * a pull, an appearance, the create dialog closing or a deleted row. That handler replaces
 * ItemsSource and fades an empty-state hint, laid over the list, in or out.
 */
using System;
using Xamarin.Forms;
using XLabs.Ioc;
using XLabs.Platform.Device;

namespace Bodyweight
{
	public class MyWorkoutsPage : ExtendedContentPage
	{
		ListView listView;

		public MyWorkoutsPage ()
			: base ()
		{
			Title = "My workouts";

			ToolbarItems.Add (new ToolbarItem(

				"Create", null,  
				() => {
					var nav = 
						new NavigationPage(new WorkoutCreatePage (null)); 
		
					// When the modal create dialog goes away, OnAppearing is called directly so
					// the list reloads and shows any new workout.
					nav.Disappearing +=  (sender, e) => {
						this.OnAppearing();
					};
					
					Navigation.PushModalAsync (nav);
				
				}
			));

			var deleteInfo = Device.OnPlatform("just slide left on the workout.", "select the workout and press \"delete\" in the next window.", "drop dead");


			var device = Resolver.Resolve<XLabs.Platform.Device.IDevice>();
			var display = device.Display;

			// The hint is pushed down by a third of the screen height, converted through the XLabs
			// display helpers, and indented 15 or 16 depending on platform.
			var noWorkoutLayout = new StackLayout {
				Children = {
					new Label {
						Text = "It's easy to create a workout - Just tap \"create\" in the upper right corner! If you want to remove a saved workout, " + deleteInfo, TextColor = Color.Gray,
					},
				},
				Padding = 
				new Thickness (Device.OnPlatform(15, 16, 15), display.HeightRequestInInches(display.ScreenHeightInches()) / 3),

				Opacity = 0,
			};

			listView = new ListView { 
				ItemTemplate = new DataTemplate(typeof(MyContextualTextCell)),
				IsPullToRefreshEnabled = true,
				SeparatorColor = Color.FromHex("#D7D7D7"),
				Footer = "",
			};

			var layout = new AbsoluteLayout{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Children = {
					listView,
					noWorkoutLayout,
				},
			};


			// Set before the first load so the spinner shows at once; the Refreshing handler
			// clears it after the data arrives.
			listView.IsRefreshing = true;
			
			listView.ItemTemplate.SetBinding (TextCell.TextProperty, "Name");
			listView.ItemTemplate.SetBinding (TextCell.DetailProperty, "Description");
			listView.ItemTemplate.SetValue (TextCell.TextColorProperty, Color.Black);
			listView.ItemTemplate.SetValue (TextCell.DetailColorProperty, Color.Gray);
			listView.ItemTemplate.SetValue (MyTextCell.ShowDisclosureProperty, true);
			listView.ItemTemplate.SetValue (MyContextualTextCell.OnItemDeletedProperty, new Action(() => {
				listView.BeginRefresh();		
			}));

			listView.ItemSelected += (sender, e) => {
				// Clearing SelectedItem after the push fires this handler again with null, which
				// this check ignores; clearing it also lets the same row be tapped again.
				if (e.SelectedItem == null)
					return;
				var workout = (Workout)e.SelectedItem;

				Navigation.PushAsync (new WorkoutPage (workout, true));

				((ListView)sender).SelectedItem = null;
			};

			listView.Refreshing += async (sender, e) => {				
				var workouts = await Resolver.Resolve<IWorkoutStorage>().GetUserWorkoutsAsync ();

				if(workouts.Count == 0){
					noWorkoutLayout.FadeTo(1, 500);
				}else{
					noWorkoutLayout.FadeTo(0, 500);
				}

				listView.ItemsSource = workouts;
				listView.IsRefreshing = false;
			};

			Padding = 0;
			BackgroundColor = Device.OnPlatform(Color.Transparent, Color.White, Color.White);
			
			var stack = new StackLayout {
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalOptions = LayoutOptions.StartAndExpand,
				Children = {
					layout,
				}
			};

			Content = stack;
		}
		 
		protected override async void OnAppearing ()
		{	
			base.OnAppearing ();
			listView.BeginRefresh ();
		}
	}
}
