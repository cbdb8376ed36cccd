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
        NavigationPage excercisesNavPage;
        NavigationPage accountNavPage;
        NavigationPage aboutNavPage;
        NavigationPage extraMaterialNavPage;
        INetwork network;

        public App()
        {
            network = Resolver.Resolve<INetwork>();

            if (network.InternetConnectionStatus() == NetworkStatus.NotReachable)
            {
                MainPage = new NetworkNotAvailablePage(this, null);
                return;
            }

            var userStorage = Resolver.Resolve<IUserStorage>();

            if (userStorage.CurrentUser != null)
            {
                userStorage.LogCountAsync()
                .ContinueWith((t) =>
                {
                    if (t.Exception != null)
                    {
                        if (t.Exception.InnerExceptions.Any(x => x.Message.ToLower().Contains("invalid session")))
                        {
                            userStorage.LogOut();
                        }
                    }

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        CreateMainPage();
                    });
                });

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

            Device.OnPlatform(() => {
                displayWidth = displayWidth > 760 ? 320 : displayWidth;
            });

            return (int)displayWidth;
        }

        public void CreateMainPage()
        {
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

        void MakeTabPage()
        {
            workoutNavPage = new NavigationPage
            {
                Title = "Workouts",
                Icon = new FileImageSource().File = "document.png"
            };
            var docPage = new AllCategoriesPage();
            workoutNavPage.PushAsync(docPage);

            excercisesNavPage = new NavigationPage
            {
                Title = "Excercises",
                Icon = new FileImageSource().File = "list.png"
            };
            var docPage1 = new ExercisesPage();
            excercisesNavPage.PushAsync(docPage1);

            accountNavPage = new NavigationPage
            {
                Title = "My Account",
                Icon = new FileImageSource().File = "user.png"
            };
            var docPage2 = new AccountPage();
            accountNavPage.PushAsync(docPage2);

            extraMaterialNavPage = new NavigationPage
            {
                Title = "Extra Material",
                Icon = new FileImageSource().File = "video.png"
            };
            var docPage3 = new ExtraMaterialPage();
            extraMaterialNavPage.PushAsync(docPage3);


            aboutNavPage = new NavigationPage
            {
                Title = "About",
                Icon = new FileImageSource().File = "info.png"
            };

            var docPage4 = new AboutPage();
            aboutNavPage.PushAsync(docPage4);

            TabbedPage tabbedPage = new TabbedPage
            {
                Title = "BodyWeight",
            };

            tabbedPage.Children.Add(workoutNavPage);
            tabbedPage.Children.Add(excercisesNavPage);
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
