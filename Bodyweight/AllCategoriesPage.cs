/*
 * Shows the top-level workout categories in a pull-to-refresh list. A header image sits above the
 * list, and a fixed "My workouts" entry is always placed first. The Refreshing handler loads all
 * categories from category storage and lists only those without a parent. It keeps the full list
 * so that a tapped category can open a CategoryPage that finds its children. Tapping "My workouts"
 * needs a signed-in user; without one, the app is sent to its account page by tab or by menu,
 * depending on platform. OnAppearing starts reloads, limited to one per ten seconds on iOS and
 * done on every appearance on Android.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using XLabs.Ioc;

namespace Bodyweight
{
    public class AllCategoriesPage : ExtendedContentPage
    {
        /// <summary>
        /// Cleared by every new instance of this page.
        /// </summary>
        public static bool headerSourceSet;
        /// <summary>
        /// Both the label of the inserted first row and the value the selection handler compares
        /// names against.
        /// </summary>
        private const string myWorkoutsString = "My workouts";    
        /// <summary>
        /// Static, so the ten-second limit in OnAppearing is shared by all instances of this page;
        /// MinValue makes the first check pass.
        /// </summary>
        static DateTime latestUpdate = DateTime.MinValue;  

        private Image primImage;
        /// <summary>
        /// Full category list from the last successful load, passed to CategoryPage so it can find
        /// subcategories; null until the first refresh completes.
        /// </summary>
        List<Category> categories;

        ListView _listView;
        IUserStorage _userStorage;

        public AllCategoriesPage()
        {
            Title = "Bodyweight";
            _userStorage = Resolver.Resolve<IUserStorage>();
            var currentUser = _userStorage.CurrentUser;
            headerSourceSet = false;
            // Transparent on iOS, white on Android and Windows Phone.
            BackgroundColor = Device.OnPlatform<Color>(Color.Transparent, Color.White, Color.White);

            int width = App.GetDisplayWidth();

            // Fills the display width at a 1.6:1 ratio, e.g. 320 wide gives 200 high; Fill
            // stretches the source to that box.
            primImage = new Image { 
                WidthRequest = width, 
                HeightRequest = width / 1.6, 
                Aspect = Aspect.Fill };

            var layout = new AbsoluteLayout();
            layout.Children.Add(primImage);

            // Starts empty with the refresh spinner already showing; rows arrive only through the
            // Refreshing handler.
            _listView = new ListView
            {
                ItemsSource = new List<Category>(),
                ItemTemplate = new DataTemplate(typeof(MyTextCell)),
                Header = "",
                Footer = "",
                SeparatorColor = Color.FromHex("#D7D7D7"),
                IsPullToRefreshEnabled = true,
                IsRefreshing = true,
            };

            // Replaces the empty header string set above with the image layout.
            _listView.Header = layout;
            _listView.ItemTemplate.SetBinding(TextCell.TextProperty, "Name");
            _listView.ItemTemplate.SetValue(TextCell.TextColorProperty, Color.Black);
            _listView.ItemTemplate.SetValue(MyTextCell.ShowDisclosureProperty, true);
            // Sets the avatar for every cell from the user known at construction time.
            UpdateUserImage(currentUser);

            _listView.Refreshing += async (sender, e) =>
            {
                try
                {
                    categories = await Resolver.Resolve<ICategoryStorage>().GetAsync();
                    // Roots are categories with no parent; subcategories appear only inside
                    // CategoryPage.
                    var root = categories.Where(x => x.ParentCategory == null).ToList();
                    // Inserted after filtering, so the extra row is always first and is never
                    // stored in categories.
                    root.Insert(0, new Category { Name = myWorkoutsString });
                    _listView.ItemsSource = root;
                    _listView.IsRefreshing = false;
                }
                catch (Exception)
                {
                    // Stops the spinner before the alert so the list is not left busy while the
                    // message shows.
                    _listView.IsRefreshing = false;
                    await DisplayAlert("Error", "Couldn't load the workouts. Try again later", "Ok");
                }
            };
                
            _listView.ItemSelected += (sender, e) =>
            {
                // Clearing SelectedItem at the end raises this event again with null, which this
                // check ignores.
                if (e.SelectedItem == null)
                {
                    return;
                }

                var selectionCategory = (Category)e.SelectedItem;
                if (selectionCategory.Name.Equals(myWorkoutsString))
                {
                    // Re-read on each tap, since the user may have signed in or out after the page
                    // was built.
                    currentUser = _userStorage.CurrentUser;
                    if (currentUser == null)
                    {
                        // iOS and Windows Phone switch tabs; Android navigates through the
                        // master-detail root page.
                        Device.OnPlatform(RedirectTabbedPage, RedirectMasterDetailPage, RedirectTabbedPage);
                        ((ListView)sender).SelectedItem = null;
                        return;
                    }
                    Navigation.PushAsync(new MyWorkoutsPage());
                }
                else
                {
                    Navigation.PushAsync(new CategoryPage(selectionCategory, categories));
                }


                ((ListView)sender).SelectedItem = null;
            };           
            // Loaded in the background; the continuation hands the result to the main thread
            // before setting the image source, because that is UI state.
            Resolver.Resolve<IConfigStorage>().HeaderImageUrl()
                .ContinueWith(t => Device.BeginInvokeOnMainThread(() => primImage.Source = t.Result));
    
            Content = _listView;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Device.OnPlatform(() => 
                                  {
                // Reloads at most once per ten seconds across all instances, and refreshes the
                // avatar along with it.
                if ((DateTime.Now - latestUpdate).TotalSeconds > 10)
                {
                    _listView.BeginRefresh();
                    latestUpdate = DateTime.Now;
                    UpdateUserImage(_userStorage.CurrentUser);
                }
            },
                () =>
                {
                    // Reload on android for pages after "customWorkout"
                    _listView.BeginRefresh();
                }
                , null
                );
        }

        /// <summary>
        /// Writes a single value on the item template, so every cell shows the same image; a
        /// missing user and a missing profile URL both fall back to the same fixed URL.
        /// </summary>
        void UpdateUserImage(User currentUser)
        {
            _listView.ItemTemplate.SetValue(
                    MyTextCell.ContentViewUrlProperty,
                    currentUser == null
                        ? "http://www.gravatar.com/avatar/205e460b479e2e5b48aec07710c08d50?f=y&d=mm&size=400"
                        : currentUser.ProfileImageUrl ?? "http://www.gravatar.com/avatar/205e460b479e2e5b48aec07710c08d50?f=y&d=mm&size=400");
        }

        async void RedirectTabbedPage()
        {
            // Casts the main page to a TabbedPage and takes its third child as the account page.
            var accountPage = ((TabbedPage)Application.Current.MainPage).Children[2];

            // Popping to root first makes the account tab open at its start page rather than
            // wherever it was left.
            await accountPage.Navigation.PopToRootAsync();
            ((TabbedPage)Application.Current.MainPage).CurrentPage = accountPage;
            NativeController.ShowToast("You need to create an account to use this feature");
        }

        /// <summary>
        /// Android path: asks the RootPage to open menu entry index 2.
        /// </summary>
        void RedirectMasterDetailPage()
        {
            ((RootPage)Application.Current.MainPage).NavigateTo(2);
            NativeController.ShowToast("You need to create an account to use this feature");

        }

    }

}
