/*
 * Picks and builds the app's first screen. With no internet it shows NetworkNotAvailablePage and
 * stops. With a saved user it checks the session in the background, logs out if the error mentions
 * an invalid session, and meanwhile shows a placeholder. Otherwise it builds the main page at
 * once. CreateMainPage watches connectivity and builds tabs on iOS and Windows Phone or a
 * master-detail root on Android. Sleep and resume set the shared static
 * WorkoutPlayerPage._isRunning flag.
 */
using System;
using System.Linq;
using Xamarin.Forms;

using XLabs.Platform.Device;
using XLabs.Platform.Services;
using XLabs.Platform.Services.Geolocation;

using XLabs.Ioc;

namespace Bodyweight
{
    public class App : Application
    {
        NavigationPage workoutNavPage;
        NavigationPage exercisesNavPage;
        NavigationPage accountNavPage;
        NavigationPage aboutNavPage;
        NavigationPage extraMaterialNavPage;
        INetwork network;

        public App()
        {
            network = Resolver.Resolve<INetwork>();

            // Returning early here means no user check and no main page are built while offline;
            // the page gets null as its previous page.
            if (network.InternetConnectionStatus() == NetworkStatus.NotReachable)
            {
                MainPage = new NetworkNotAvailablePage(this, null);
                return;
            }

            var userStorage = Resolver.Resolve<IUserStorage>();

            if (userStorage.CurrentUser != null)
            {
                // CreateMainPage runs after this call whether the call succeeds or fails; only the
                // invalid-session case also logs out.
                userStorage.LogCountAsync()
                .ContinueWith((t) =>
                {
                    if (t.Exception != null)
                    {
                        // Lower-casing makes the match case-insensitive across every inner
                        // exception of the AggregateException.
                        if (t.Exception.InnerExceptions.Any(x => x.Message.ToLower().Contains("invalid session")))
                        {
                            userStorage.LogOut();
                        }
                    }

                    // The continuation is not guaranteed to run on the UI thread, so page creation
                    // is marshalled there.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        CreateMainPage();
                    });
                });

                // Placeholder content stays until the continuation replaces MainPage.
                Device.OnPlatform(iOS: () => {
                    MainPage = new Page();
                }, Android: () => {
                    LoadingScreen();
                }, WinPhone: () => {
                    MainPage = new Page();
                });
            }
            else
            {
                CreateMainPage();
            }
        }

        public static int GetDisplayWidth()
        {
            var display = Resolver.Resolve<IDevice>().Display;
            var displayWidth = display.WidthRequestInInches(display.ScreenWidthInches());

            // The single-action overload runs only on iOS: a width above 760 becomes 320, so 800
            // gives 320 while 500 stays 500.
            Device.OnPlatform(() => {
                displayWidth = displayWidth > 760 ? 320 : displayWidth;
            });

            // The cast truncates, so 320.9 returns 320.
            return (int)displayWidth;
        }

        public void CreateMainPage()
        {
            // When connectivity drops, the page that was showing is handed to the offline page.
            network.ReachabilityChanged += (obj) => {
                if (obj == NetworkStatus.NotReachable) {
                    var currentPage = MainPage;

                    MainPage = new NetworkNotAvailablePage(this, currentPage);
                }
            };

            Device.OnPlatform(iOS: () => MakeTabPage(),
                Android: () => MakeMasterDetailPage(),
                WinPhone: () => MakeTabPage());
        }

        void MakeMasterDetailPage()
        {
            MainPage = new RootPage();
        }

        /// <summary>
        /// Each of the five tabs is its own NavigationPage, so every tab keeps a separate
        /// navigation stack seeded with one root page.
        /// </summary>
        void MakeTabPage()
        {
            workoutNavPage = new NavigationPage
            {
                Title = "Workouts",
                Icon = "document.png"
            };
            var allCategoriesPage = new AllCategoriesPage();
            workoutNavPage.PushAsync(allCategoriesPage);

            exercisesNavPage = new NavigationPage
            {
                Title = "Excercises",
                Icon = "list.png"
            };
            var exercisesPage = new ExercisesPage();
            exercisesNavPage.PushAsync(exercisesPage);

            accountNavPage = new NavigationPage
            {
                Title = "My Account",
                Icon = "user.png"
            };
            var accountPage = new AccountPage();
            accountNavPage.PushAsync(accountPage);

            extraMaterialNavPage = new NavigationPage
            {
                Title = "Extra Material",
                Icon = "video.png"
            };
            var extraMaterialPage = new ExtraMaterialPage();
            extraMaterialNavPage.PushAsync(extraMaterialPage);


            aboutNavPage = new NavigationPage
            {
                Title = "About",
                Icon = "info.png"
            };

            var aboutPage = new AboutPage();
            aboutNavPage.PushAsync(aboutPage);

            // Tabs appear in the order they are added below.
            TabbedPage tabbedPage = new TabbedPage
            {
                Title = "BodyWeight",
            };

            tabbedPage.Children.Add(workoutNavPage);
            tabbedPage.Children.Add(exercisesNavPage);
            tabbedPage.Children.Add(accountNavPage);
            tabbedPage.Children.Add(extraMaterialNavPage);
            tabbedPage.Children.Add(aboutNavPage);
            MainPage = tabbedPage;
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
            // OnSleep always leaves the flag false and OnResume always leaves it true, whatever
            // its value was before.
            if (WorkoutPlayerPage._isRunning)
            {
                WorkoutPlayerPage._isRunning = false;
            }
            
        }

        protected override void OnResume()
        {
            if (!WorkoutPlayerPage._isRunning)
            {
                WorkoutPlayerPage._isRunning = true;
            }
            
        }

        /// <summary>
        /// Android uses this placeholder while the session check runs.
        /// </summary>
        void LoadingScreen()
        {
            MainPage = new MasterDetailPage
            {
                Master = new Page()
                {
                    Title = "Loading...",
                },
                Detail = new Page()
            };
        }
    }
}
