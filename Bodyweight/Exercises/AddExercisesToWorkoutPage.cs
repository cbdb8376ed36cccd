/*
 * Shows every exercise grouped by category with a checkbox, and the Add toolbar item appends the
 * checked ones to the list the page was given, then pops back. OnAppearing loads the groups again
 * each time the page shows. Tapping a row flips its Checked flag, and AddExercises reads those
 * flags. The caller sees the result only because the list it passed in is changed in place.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Bodyweight
{
	/// <summary>
	/// A grouped list source: the ListView shows Name as the group header through
	/// GroupDisplayBinding, and the items below it.
	/// </summary>
	public class ListGroup<T>:ObservableCollection<T>
	{
		public string Name {
			get;
			private set;
		}
		public ListGroup (string name)
		{
			Name = name;
		}
	}

	public class AddExercisesToWorkoutPage : ExtendedContentPage
	{
		/// <summary>
		/// This is the caller's own list, held by reference, so additions show up on the page that
		/// opened this one.
		/// </summary>
		List<Exercise> _workoutExercises;
		List<ListGroup<CheckedObject<Exercise>>> _checkableExercises;

		public AddExercisesToWorkoutPage(List<Exercise> workoutExercises)
		{
			_workoutExercises = workoutExercises;
			Title = "Exercises";

			ToolbarItems.Add (new ToolbarItem {
				Text = "Add",
				Command = new Command((ta) => {
					AddExercises();
				})
			});
		
			Padding = 0.0;
            BackgroundColor = Color.White;
		}

		protected override async void OnAppearing ()
		{
			base.OnAppearing ();
			NativeController.ShowLoading (null);
			_checkableExercises = await DataHelper.CategorizedCheckExercises ();

			var exerciseList = new ListView {
				ItemsSource = _checkableExercises,
				ItemTemplate = new DataTemplate(typeof(CachedCheckboxImageCell)),
				IsGroupingEnabled = true,
				GroupDisplayBinding = new Binding ("Name"),
				SeparatorColor = Color.FromHex("#D7D7D7"),
			};
			exerciseList.ItemTemplate.SetBinding (CachedCheckboxImageCell.CheckProperty, "Checked");
			exerciseList.ItemTemplate.SetBinding (CachedImageCell.ImageSourceProperty, "Object.Thumbnail");
			exerciseList.ItemTemplate.SetBinding (TextCell.TextProperty, "Object.Name");
			exerciseList.ItemTemplate.SetBinding (TextCell.DetailProperty, "Object.Description");
			exerciseList.ItemTemplate.SetValue (TextCell.TextColorProperty, Color.Black);
			exerciseList.ItemTemplate.SetValue (TextCell.DetailColorProperty, Color.Gray);
			exerciseList.ItemSelected += (object sender, SelectedItemChangedEventArgs e) => {
				var list = (ListView)sender;
				// Setting SelectedItem to null below raises ItemSelected again with a null item,
				// and this guard ends that second call before it toggles anything.
				if (e.SelectedItem == null) {
					return;
				}
				var item = (CheckedObject<Exercise>)e.SelectedItem;
				item.Checked = !item.Checked;
				list.SelectedItem = null;
			};

			Content = exerciseList;
			NativeController.DismissLoading ();
		}

		public void AddExercises() {
			foreach (var exerciseGroup in _checkableExercises) {
				foreach (var checkedExercise in exerciseGroup) {
					// Exercises already in the workout are skipped by ObjectId, so checking one
					// that is already present does not add a duplicate.
					if(checkedExercise.Checked && !_workoutExercises.Exists(x => x.ObjectId == checkedExercise.Object.ObjectId)) {
						_workoutExercises.Add(checkedExercise.Object);
					}
				}
			}
			Navigation.PopAsync ();
		}
	}
}
