/*
 * Side-menu shell. The master lists five section names, and selecting one builds a fresh page for
 * that section and shows it inside a NavigationPage as the detail.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Bodyweight
{
	public class RootPage : MasterDetailPage
	{
		/// <summary>
		/// Entries are matched to the menu names by position, so both lists must keep the same
		/// order.
		/// </summary>
		readonly List<Func<Page>> sections = new List<Func<Page>> {
			() => new AllCategoriesPage (),
			() => new ExercisesPage (),
			() => new AccountPage (),
			() => new ExtraMaterialPage (),
			() => new AboutPage ()
		};

		public RootPage ()
		{
			var names = new [] { "Workouts", "Exercises", "My Account", "Extra Material", "About" };
			var links = new List<ActionLink> ();
			for (var i = 0; i < names.Length; i++) {
				// The loop variable is shared across iterations, so each lambda captures its own
				// copy of the index.
				var index = i;
				links.Add (new ActionLink { Name = names [i], WhenSelected = () => NavigateTo (index) });
			}

			var menu = new ListView { ItemsSource = links, ItemTemplate = new DataTemplate (typeof(TextCell)) };
			menu.ItemTemplate.SetBinding (TextCell.TextProperty, "Name");
			menu.ItemSelected += (sender, e) => {
				if (e.SelectedItem == null) {
					return;
				}
				((ActionLink)e.SelectedItem).WhenSelected ();
				// Clearing the selection lets the same entry be picked again; the null check above
				// skips the event this raises.
				menu.SelectedItem = null;
			};

			Master = new ContentPage { Title = "Bodyweight", Content = menu, BackgroundColor = Color.White };
			NavigateTo (0);
		}

		public void NavigateTo (int index)
		{
			// A new page is built on every call, so a section keeps no state between visits.
			// IsPresented false closes the menu.
			Detail = new NavigationPage (sections [index] ());
			IsPresented = false;
		}
	}
}
