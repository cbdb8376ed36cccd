/*
 * Shows one category's direct children, sorted by name, taken from the full list passed in. If the
 * category has children, tapping one opens another CategoryPage with the same full list, so the
 * tree is walked without reloading. If it has none, the page instead becomes a pull-to-refresh
 * list of that category's workouts from workout storage, and tapping one opens a WorkoutPage.
 * OnAppearing reloads that workout list when more than an hour has passed since the last load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using XLabs.Ioc;

namespace Bodyweight
{
	public class CategoryPage : ExtendedContentPage
	{
	    /// <summary>
	    /// True only when the page lists workouts; OnAppearing uses it to skip reloading on
	    /// subcategory pages.
	    /// </summary>
	    private bool loadWorkouts;
		private Category Category;
		private ListView categoryList;
	    private DateTime latestUpdate;
	    private TimeSpan refreshInterval;
		
		public CategoryPage(Category category, List<Category> allCats)
        {
			// Children are matched by a ParentCategory equal to this category's ObjectId.
			var subCategories = (from c in allCats
			                                 where c.ParentCategory == category.ObjectId
			                                 orderby c.Name
			                                 select c).ToList();
			Title = category.Name;

		    // Starts the one-hour window at construction, so the first OnAppearing does not start
		    // a second load on top of the one begun below.
		    if (latestUpdate == default(DateTime))
		    {
		        latestUpdate = DateTime.Now;
		        refreshInterval = new TimeSpan(1, 0, 0);
		    }
            
            categoryList = new ListView
            {
                ItemsSource = subCategories,
                ItemTemplate = new DataTemplate(typeof(MyTextCell)),
                Footer = "",
                SeparatorColor = Color.FromHex("#D7D7D7"),
            };

            categoryList.ItemTemplate.SetBinding(TextCell.TextProperty, "Name");
            // The Description binding only has a source on Workout items; Category has no such
            // property, so subcategory rows show no detail.
            categoryList.ItemTemplate.SetBinding(TextCell.DetailProperty, "Description");
            categoryList.ItemTemplate.SetValue(TextCell.TextColorProperty, Color.Black);
            categoryList.ItemTemplate.SetValue(TextCell.DetailColorProperty, Color.Gray);
            categoryList.ItemTemplate.SetValue(MyTextCell.ShowDisclosureProperty, true);
		
			// Only subcategory pages get this handler, which casts the tapped item to Category.
			if (subCategories.Count > 0)
			{
				categoryList.ItemSelected += (sender, e) =>
				{
					if (e.SelectedItem == null)
					{
						return;
					}

					Navigation.PushAsync(new CategoryPage((Category)e.SelectedItem, allCats));
					((ListView) sender).SelectedItem = null;
				};
			}

			// Isn't technically set, but looks better on android
			BackgroundColor = Color.White;
            Content = categoryList;
            Padding = 0;

		    // On a leaf category the same ListView is reused to list workouts.
		    if (subCategories.Count == 0)
		    {
		        Category = category;
                loadWorkouts = true;
                categoryList.IsPullToRefreshEnabled = true;
                categoryList.IsRefreshing = true;

                categoryList.ItemSelected += (sender, e) =>
                {
                    if (e.SelectedItem == null)
                    {
                        return;
                    }

                    // Valid because on this branch ItemsSource only ever holds what the workout
                    // storage returns.
                    Navigation.PushAsync(new WorkoutPage((Workout)e.SelectedItem, false));
                    ((ListView)sender).SelectedItem = null;
                };

                categoryList.Refreshing += async (sender, e) =>
                 {
                     // Replaces the empty subcategory list with the workouts filed under this
                     // category.
                     categoryList.ItemsSource = await Resolver.Resolve<IWorkoutStorage>().GetByCategoryAsync(Category);
                     categoryList.IsRefreshing = false;
                 };

                // Starts the first load at once instead of waiting for the user to pull.
                categoryList.BeginRefresh();
            }
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            if (loadWorkouts)
            {
                try
                {
                    // E.g. after a load at 9:00, only an appearance after 10:00 reloads;
                    // pull-to-refresh stays available in between.
                    if (latestUpdate + refreshInterval < DateTime.Now)
                    {
                        categoryList.BeginRefresh();
                        latestUpdate = DateTime.Now;
                    }
                }
                catch (Exception)
                {
                }
            }
        }
	}
}
