/*
 * Edits a workout that is either cloned from the one passed in or new, with 3 sets, 20 s work and
 * 10 s rest, and saves it through IWorkoutStorage. Each picker cell writes its choice straight
 * into _newWorkout and pops the picker page. The exercise list is handed by reference to
 * AddExercisesToWorkoutPage, which appends to it. OnAppearing rebuilds the whole table on each
 * showing, and removing an exercise calls it to redraw. SaveNewWorkout checks the name and
 * exercises before storing.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections.Generic;

using Xamarin.Forms;
using XLabs.Ioc;

namespace Bodyweight
{
	public class WorkoutCreatePage : ExtendedContentPage
	{
		MySelectCell _setsCell;
		MySelectCell _workoutCell;
		MySelectCell _restCell;
		Workout _newWorkout;
		TextCell _addExercise;
		EntryCell _nameCell;
		TableView _settingsTable;

		public WorkoutCreatePage (Workout oldWorkout = null)
		{
			// The default values match entries in the picker lists below ("3", "20 s", "10 s"), so
			// the pickers can show them as selected.
			_newWorkout = oldWorkout == null ? new Workout () { NumberOfSets = 3, RestInterval = 10, WorkoutInterval = 20 } : oldWorkout.Clone ();

			Title = "Create workout";

			// The first platform argument is null, so that platform gets no Save toolbar item.
			Device.OnPlatform (null, () => {
				ToolbarItems.Add (new ToolbarItem {
					Text = "Save",
					Command = new Command((ta) => {
						SaveNewWorkout();
					})
				});
			}, () => {
				ToolbarItems.Add (new ToolbarItem {
					Text = "Save",
					Command = new Command((ta) => {
						SaveNewWorkout();
					})
				});
			}, null);

			// The name is read from this cell only in SaveNewWorkout, and typing does not update
			// _newWorkout before then.
			_nameCell = new EntryCell () {
				Placeholder = "Enter a name for your workout...",
				Text = _newWorkout.Name
			};

			_addExercise = new TextCell {
				Text = "Add exercises...",
			};
			_addExercise.Tapped += (object sender, EventArgs e) => {
				Navigation.PushAsync(new AddExercisesToWorkoutPage (_newWorkout.Exercises));
			};

			// Pickers!
			_setsCell = new MySelectCell(() => { return Navigation; }) {
				Text = "Number of sets",
				Items = new List<string>(){ "1", "2", "3", "4" },
				SelectedItem = _newWorkout.NumberOfSets.ToString()
			};
			_setsCell.SelectedItemChanged += () => {
				// The items are bare digits, so "3" parses straight to 3.
				_newWorkout.NumberOfSets = Int32.Parse(_setsCell.SelectedItem);
				Navigation.PopAsync ();
			};

			_workoutCell = new MySelectCell(() => { return Navigation; }) {
				Text = "Workout time",
				Items = new List<string>(){ "10 s", "20 s", "30 s", "40 s", "50 s", "60 s" },
				SelectedItem = _newWorkout.WorkoutInterval + " s"
			};
			_workoutCell.SelectedItemChanged += () => {
				Navigation.PopAsync();
				// Every non-digit is stripped before parsing, so "30 s" becomes "30" and then 30.
				_newWorkout.WorkoutInterval = Int32.Parse(Regex.Replace(_workoutCell.SelectedItem, "[^0-9]", ""));
			};

			_restCell = new MySelectCell(() => { return Navigation; }) {
				Text = "Rest time",
				Items = new List<string>(){ "5 s", "10 s", "15 s", "20 s", "25 s", "30 s", "40 s", "50 s", "60 s", "70 s", "80 s", "90 s", "100 s", "110 s", "120 s", "130 s", "140 s", "150 s", "160 s", "170 s", "180 s" },
				SelectedItem = _newWorkout.RestInterval + " s"
			};
			_restCell.SelectedItemChanged += () => {
				_newWorkout.RestInterval = Int32.Parse(Regex.Replace(_restCell.SelectedItem, "[^0-9]", ""));
				Navigation.PopAsync ();
			};

			_settingsTable = new TableView {
				Intent = TableIntent.Settings,
				Root = SettingsTableRoot()
			};

			Padding = 0.0;
            BackgroundColor = Device.OnPlatform<Color>(Color.Transparent, Color.White, Color.White);

			// Actual Contents
			var mainLayout = new StackLayout {
				Children = {
					_settingsTable
				}
			};

			Content = mainLayout;
		}

		protected override void OnAppearing ()
		{
			base.OnAppearing ();
			// The table is rebuilt on every appearance, so exercises added on
			// AddExercisesToWorkoutPage appear when this page returns.
			_settingsTable.Root = SettingsTableRoot ();
		}

		TableRoot SettingsTableRoot ()
		{
			var exerciseCells = new List<CachedImageCell>();
			foreach (var ex in _newWorkout.Exercises) {
				var exerciseCell = new CachedImageCell { ImageSource = ex.PrimaryImageUrl, Text = ex.Name, Detail = ex.Description, DetailColor = Color.Gray, Accessory = AccessoryType.Delete };
				// foreach gives each iteration its own ex, so every handler removes the exercise
				// of its own row.
				exerciseCell.Tapped += async delegate(object sender, EventArgs e) {
					if(await DisplayAlert("Remove Exercise", "Remove " + ex.Name + "?", "Yes", "No, cancel")) {
						_newWorkout.Exercises.Remove(ex);
						// Calling OnAppearing rebuilds the table root, so the removed row
						// disappears.
						OnAppearing();
					}
				};
				exerciseCells.Add(exerciseCell);
			}
			
			return new TableRoot {
				new TableSection ("WORKOUTNAME") {
					_nameCell,
				},
				new TableSection ("SETTINGS") {
					_setsCell,
					_workoutCell,
					_restCell,
				},
				new TableSection ("EXERCISES " + (exerciseCells.Any() ? "(Tap to remove)" : "")) {
					// The exercise cells go in first as a batch, so the "Add exercises..." row
					// always stays last.
					exerciseCells,
					_addExercise
				}
			};
		}

		Xamarin.Forms.ViewCell ExerciseCell(Exercise ex) {
			var exName = new Label { Text = ex.Name };
			var exSets = new Label { Text = _newWorkout.NumberOfSets + " sets" };
			var exImage = new Image { Source = ex.PrimaryImageUrl };

			// Column 0 holds the image across both rows, column 1 stacks the name over the set
			// count, and column 2 is a fixed 50 units for the remove button.
			var layout = new Grid {
				RowDefinitions = { new RowDefinition { Height = GridLength.Auto }, new RowDefinition { Height = GridLength.Auto } },
				ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Auto }, new ColumnDefinition { Width = new GridLength(100, GridUnitType.Star) }, new ColumnDefinition { Width = new GridLength(50, GridUnitType.Absolute) } }
			};
			var removeButton = new Button {
				Text = "X",
				Style = BodyweightStyles.RemoveButton,
			};
			removeButton.Clicked += (object sender, EventArgs e) => {
				// Removing an exercise changes _newWorkout directly, and OnAppearing then rebuilds
				// the table to match.
				_newWorkout.Exercises.Remove (ex);
				OnAppearing ();
			};
			layout.Children.Add(new StackLayout {
				Children = { exImage },
				WidthRequest = 80,
				Padding = new Thickness(Device.OnPlatform(10, 8, 10), 0)
			}, 0, 1, 0, 2);
			layout.Children.Add (exName, 1, 2, 0, 1);
			layout.Children.Add (exSets, 1, 2, 1, 2);
			layout.Children.Add (new StackLayout { 
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center,
				Children = { removeButton }, 
				Padding = new Thickness(10, 0)
			}, 2, 3, 0, 2);
			return new ViewCell () { View = layout };
		}

		public async void SaveNewWorkout() {
			// Each failed check shows an alert and returns without changing the workout.
			if (string.IsNullOrWhiteSpace(_nameCell.Text)) {
				await DisplayAlert("Enter Name", "Enter a name for your workout", "Ok");
				return;
			}
			if (_newWorkout.Exercises.Count == 0) {
				await DisplayAlert("Choose Exercises", "Select at least one exercise for your workout", "Ok");
				return;
			}

			NativeController.ShowLoading ("Saving workout...");
			try {
				// The name is copied in only after both checks pass.
				_newWorkout.Name = _nameCell.Text;
				var workoutStorage = Resolver.Resolve<IWorkoutStorage> ();
				await workoutStorage.AddAsync (_newWorkout);
				// The loading overlay is dismissed on both the success and failure paths before
				// any further navigation or alert.
				NativeController.DismissLoading ();
				await Navigation.PopModalAsync ();
			} catch (Exception ex) {
				NativeController.DismissLoading ();
				await DisplayAlert ("Problem", ex.Message, "Ok");
			}
		}
	}
}
