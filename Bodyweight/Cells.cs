/*
 * Cell and view types used by lists. Most only hold values: text cells with extra bindable
 * properties, image cells with an accessory or a check state, and a round image. Two of them act
 * on input. The contextual cell deletes its bound Workout through IWorkoutStorage and then calls
 * its callback. The select cell pushes a list page and writes the tapped item back as its
 * selection.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using XLabs.Ioc;

namespace Bodyweight
{
	public enum AccessoryType { None, Disclosure, Delete, Checkmark }

	public class MyTextCell : TextCell
	{
		/// <summary>
		/// Both properties use the generic BindableProperty.Create overload keyed by a property
		/// expression, with false and null as defaults.
		/// </summary>
		public static readonly BindableProperty ShowDisclosureProperty = BindableProperty.Create<MyTextCell, bool> (p => p.ShowDisclosure, false);
		public static readonly BindableProperty ContentViewUrlProperty = BindableProperty.Create<MyTextCell, string> (p => p.ContentViewUrl, null);

		public bool ShowDisclosure {
			get { return (bool)GetValue (ShowDisclosureProperty); }
			set { SetValue (ShowDisclosureProperty, value); }
		}

		public string ContentViewUrl {
			get { return (string)GetValue (ContentViewUrlProperty); }
			set { SetValue (ContentViewUrlProperty, value); }
		}
	}

	public class MyContextualTextCell : MyTextCell
	{
		public static readonly BindableProperty OnItemDeletedProperty = BindableProperty.Create<MyContextualTextCell, Action> (p => p.OnItemDeleted, null);

		public Action OnItemDeleted {
			get { return (Action)GetValue (OnItemDeletedProperty); }
			set { SetValue (OnItemDeletedProperty, value); }
		}

		public MyContextualTextCell ()
		{
			ContextActions.Add (new MenuItem {
				Text = "Delete",
				IsDestructive = true,
				Command = new Command (async () => {
					// The BindingContext must be a Workout, or the cast throws. The removal is
					// awaited first so OnItemDeleted runs only after the delete has finished.
					await Resolver.Resolve<IWorkoutStorage> ().RemoveAsync (((Workout)BindingContext).ObjectId);
					OnItemDeleted?.Invoke ();
				})
			});
		}
	}

	public class MySelectCell : TextCell
	{
		string selectedItem;

		public event Action SelectedItemChanged;

		public List<string> Items { get; set; }

		public string SelectedItem {
			get { return selectedItem; }
			set {
				// Setting the selection also shows it as the cell's Detail text.
				selectedItem = value;
				Detail = value;
			}
		}

		/// <summary>
		/// Navigation is passed as a function so it is read at tap time, not when the cell is
		/// built.
		/// </summary>
		public MySelectCell (Func<INavigation> navigation)
		{
			Tapped += (sender, e) => {
				var list = new ListView { ItemsSource = Items, SelectedItem = SelectedItem };
				list.ItemTapped += (s, args) => {
					// A tap stores the item and raises SelectedItemChanged; the pushed picker page
					// is not popped here.
					SelectedItem = (string)args.Item;
					SelectedItemChanged?.Invoke ();
				};
				navigation ().PushAsync (new ContentPage { Title = Text, Content = list });
			};
		}
	}

	public class CachedImageCell : ImageCell
	{
		public AccessoryType Accessory { get; set; }
	}

	public class CachedCheckboxImageCell : CachedImageCell
	{
		/// <summary>
		/// TwoWay binding makes a check changed on the cell write back to the bound source.
		/// </summary>
		public static readonly BindableProperty CheckProperty = BindableProperty.Create<CachedCheckboxImageCell, bool> (p => p.Check, false, BindingMode.TwoWay);

		public bool Check {
			get { return (bool)GetValue (CheckProperty); }
			set { SetValue (CheckProperty, value); }
		}
	}

	public class CircleImage : Image
	{
		public string ImageUrl {
			// A string set here converts implicitly to an ImageSource, and the getter returns that
			// source's ToString, which need not equal the string set.
			get { return Source?.ToString (); }
			set { Source = value; }
		}

		public Color BorderColor { get; set; }
		public int BorderWidth { get; set; }
	}
}
