/*
 * Runs a timed workout as a page: a one-second timer counts down a short get-ready phase, then
 * alternates exercise and rest intervals through the workout's exercises, repeating each exercise
 * for its set count. Each phase sets _timeout and stores in _onFinish the step to run when that
 * count reaches zero, so phases chain through this delegate rather than through a loop. A second
 * timer cross-fades the exercise's start and end images while an exercise is under way. Labels,
 * the progress bar and spoken cues are refreshed at each phase change, and both timers stop once
 * the page disappears.
 */
using Acr.UserDialogs;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using XLabs.Ioc;
using XLabs.Platform.Device;
using XLabs.Platform.Services;

namespace Bodyweight
{
    public class WorkoutPlayerPage : ContentPage
    {
        #region Fields
        /// <summary>
        /// Static, so the running state is shared by every instance of this page; while it is false
        /// the timer keeps firing but TimerTicked does nothing.
        /// </summary>
        public static bool _isRunning;

        /// <summary>
        /// Index into _workout.Exercises of the exercise on screen; drives the progress label and
        /// bar.
        /// </summary>
        private int _currentExercise;
        /// <summary>
        /// Sets still to do for the current exercise, counting the one in progress; only
        /// LoadExercise resets it, and only when NumberOfSets is above zero, so otherwise it keeps
        /// its earlier value (initially 0).
        /// </summary>
        private int setsLeftInExercise;
        /// <summary>
        /// Seconds left in the whole workout, shown as total remaining; starts from WorkoutLength,
        /// and StartCountdown adds the 10-second countdown to it.
        /// </summary>
        private int _totalWorkoutLength;
        /// <summary>
        /// Seconds left in the current phase, whether countdown, exercise or rest.
        /// </summary>
        private int _timeout;
        /// <summary>
        /// Step that TimerTicked runs once _timeout reaches zero; each phase replaces it to chain
        /// to the following phase.
        /// </summary>
        private Action _onFinish;
        private Workout _workout;
        private ITextToSpeechService _speechService;
        /// <summary>
        /// True during exercise intervals and false during the countdown and rests, so the images
        /// alternate only while exercising.
        /// </summary>
        private bool _isWorkingOut;
        /// <summary>
        /// Set once the page disappears; both timers return false on their next tick and stop.
        /// </summary>
        private bool _hasFinishedWorkout;

        private Label CurrentExerciseLabel;
        private Label NextExerciseLabel;
        private Label CurrentTimeLabel;
        private Label TotalTimeRemainingLabel;
        private Label ExerciseProgressLabel;
        private ProgressBar ProgressBar;
        private Image PrimaryImageView;
        private Image EndImageView;

        private IUserStorage _userStorage;

        #endregion
        #region Constructors
        /// <summary>
        /// Kept so FinishWorkout can push the finished page after this modal page has been popped.
        /// </summary>
        private WorkoutPage _workoutPage;
        private bool _userDefinedWorkout;
        /// <summary>
        /// Builds the layout and resolves services; the timers and the countdown start only in
        /// OnAppearing.
        /// </summary>
        public WorkoutPlayerPage(Workout workout, WorkoutPage workoutPage, bool userDefinedWorkout)
        {
            var display = Resolver.Resolve<IDevice>().Display;
            var displayWidth = App.GetDisplayWidth();
            _userDefinedWorkout = userDefinedWorkout;

            _workoutPage = workoutPage;
            _isRunning = false;
            _speechService = DependencyService.Get<ITextToSpeechService>();
            _workout = workout;
            // Whole seconds; the cast drops any fractional part.
            _totalWorkoutLength = (int)workout.WorkoutLength.TotalSeconds;
            _userStorage = Resolver.Resolve<IUserStorage>();
            _hasFinishedWorkout = false;

            // Keeps the screen awake for the workout; OnDisappearing turns this off again.
            Resolver.Resolve<INativeControllers>().EnablePreventSleep();

            // The event carries the user's ObjectId, so it is sent only when CurrentUser is set.
            if (_userStorage.CurrentUser != null)
            {
                Resolver.Resolve<IAnalyticsStorage>().Track("_workoutStarted", new Dictionary<string, string>() { { "workout", workout.ObjectId }, { "user", _userStorage.CurrentUser.ObjectId } });
            }

            PrimaryImageView = new Image { Aspect = Aspect.AspectFit };
            // Starts transparent while the primary image is opaque, so the image timer's opposite
            // fades make the two alternate.
            EndImageView = new Image { Aspect = Aspect.AspectFit, Opacity = 0 };

            var padding = 15;
            // Image area height derived from the screen width, e.g. a width of 360 gives about
            // 202.5.
            var imageHeight = displayWidth / 1.7777;

            // Fills the screen height left under the image, less 50. The rows hold, in order: the
            // current exercise and time; the next exercise; a 50-high row with the total time on
            // the left and the exercise count in the right column; and the progress bar.
            var gridLayout = new Grid
            {
                HeightRequest = (display.HeightRequestInInches(display.ScreenHeightInches()) - imageHeight) - 50,
                RowDefinitions =
                {
                    new RowDefinition{Height = GridLength.Auto },
                    new RowDefinition{Height = GridLength.Auto },
                    new RowDefinition{Height = new GridLength(50) },
                    new RowDefinition{Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition{Width = GridLength.Auto },
                    new ColumnDefinition{Width = new GridLength(50)}
                },
                Padding = new Thickness(padding, 10, padding, 5),
            };

            CurrentExerciseLabel = new Label { HorizontalOptions = LayoutOptions.Center, FontSize = 20 };
            NextExerciseLabel = new Label { HorizontalOptions = LayoutOptions.Center, FontSize = 16 };
            // Uses a smaller countdown font on screens 3 inches tall or less.
            CurrentTimeLabel = new Label { HorizontalOptions = LayoutOptions.Center, FontSize = display.ScreenHeightInches() > 3 ? 100 : 80, Style = BodyweightStyles.ThinLargeFont };
            TotalTimeRemainingLabel = new Label { FontSize = 16, FontAttributes = FontAttributes.Bold };
            ExerciseProgressLabel = new Label { HorizontalOptions = LayoutOptions.End, FontSize = 16, FontAttributes = FontAttributes.Bold };
            // Width matches the screen minus the grid's side padding.
            ProgressBar = new ProgressBar { Progress = 0, HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.End, WidthRequest = displayWidth - padding * 2 };

            var pauseButton = new Button
            {
                Text = " Pause",
                Style = BodyweightStyles.LinkButton,
                FontSize = 21,
                Command = new Command(() => { PauseButtonPressed(); })
            };

            var imageView = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Fill,
                HeightRequest = imageHeight,
                Children =
                {
                    PrimaryImageView,
                    EndImageView,
                    pauseButton
                }
            };

            var player = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Children = { CurrentExerciseLabel, CurrentTimeLabel }
            };

            var nextExercise = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Children = { new Label { Text = "Next exercise", HorizontalOptions = LayoutOptions.Center, FontSize = 12, TextColor = Color.Gray }, NextExerciseLabel }
            };

            var totalTime = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.End,
                Children = { TotalTimeRemainingLabel, new Label { Text = "total remaining", FontSize = 12, TextColor = Color.Gray } }
            };

            var exercise = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.End,
                Children =
                {
                    ExerciseProgressLabel,
                    new Label
                    {
                        Text = "exercise",
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        FontSize = 12,
                        TextColor = Color.Gray
                    }
                }
            };

            // Add(view, left, right, top, bottom) takes end-exclusive spans, so 0, 2 covers both
            // columns.
            gridLayout.Children.Add(player, 0, 2, 0, 1);
            gridLayout.Children.Add(nextExercise, 0, 2, 1, 2);
            gridLayout.Children.Add(totalTime, 0, 1, 2, 3);
            gridLayout.Children.Add(exercise, 1, 2, 2, 3);
            gridLayout.Children.Add(ProgressBar, 0, 2, 3, 4);

            BackgroundColor = Color.White;
            // Device.OnPlatform(iOS, Android, WinPhone) gives a top padding of 20 on iOS only.
            Content = new StackLayout
            {
                Children =
                {
                    imageView,
                    gridLayout
                },
                Spacing = 0,
                Padding = new Thickness(0, Device.OnPlatform(20, 0, 0), 0, 0)
            };
        }
        #endregion

        /// <summary>
        /// Starts both one-second timers and then the countdown; every call starts a new pair of
        /// timers.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Background timer
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                // Returning false stops this timer for good once the page has disappeared.
                if (_hasFinishedWorkout)
                    return false;

                TimerTicked();

                return true;
            });

            // Image switching timer
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                if (_hasFinishedWorkout)
                    return false;

                if (_isWorkingOut)
                {
                    // Flips each image between opacity 0 and 1; because one starts at 1 and the
                    // other at 0, they cross-fade every second.
                    PrimaryImageView.FadeTo(PrimaryImageView.Opacity == 1 ? 0 : 1);
                    EndImageView.FadeTo(EndImageView.Opacity == 1 ? 0 : 1);
                }

                return true;
            });

            StartCountdown();
        }

        #region Workout stuff
        /// <summary>
        /// Clearing _isRunning freezes the countdown while the alert is open. Stop pops the page,
        /// whose OnDisappearing ends the timers, and Resume sets the flag again.
        /// </summary>
        private async void PauseButtonPressed()
        {
            _isRunning = false;

            var stop = await DisplayAlert("Paused", "Your workout has been paused, would you like to resume or stop it?", "Stop workout", "Resume workout");

            if (stop)
            {
                await Navigation.PopModalAsync();
            }
            else
            {
                _isRunning = true;
            }
        }
        /// <summary>
        /// Sets up a 10-second get-ready phase on the first exercise, showing its images early, and
        /// chains to LoadExercise for that exercise.
        /// </summary>
        private void StartCountdown()
        {
            _currentExercise = 0;
            _timeout = 10;

            // Counts the countdown in the total remaining time shown.
            _totalWorkoutLength += _timeout;

            CurrentExerciseLabel.Text = "Get ready!";
            NextExerciseLabel.Text = _workout.Exercises[_currentExercise].Name;

            LoadExerciseImages(_workout.Exercises[_currentExercise]);
            UpdateUI();

            _onFinish = new Action(() => { LoadExercise(_workout.Exercises[_currentExercise]); });
            _isRunning = true;

            // A failing speech call is ignored here so that the countdown still starts.
            try
            {
                _speechService.Speak(CurrentExerciseLabel.Text, "en-US");
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Runs every second. A positive _timeout is shown first and then decremented, so a
        /// 10-second phase shows 10 down to 1, and on the next tick, at 0, _onFinish runs.
        /// _isRunning is cleared before that call, so ticks pause until a phase sets it again;
        /// FinishWorkout never does, so the ticks stop there.
        /// </summary>
        private void TimerTicked()
        {
            if (!_isRunning)
                return;

            if (_timeout <= 0)
            {
                _isRunning = false;
                _onFinish();

                return;
            }

            UpdateUI();
            --_timeout;
            --_totalWorkoutLength;
        }
        private void LoadExerciseImages(Exercise exercise)
        {
            PrimaryImageView.Source = exercise.PrimaryImageUrl;
            EndImageView.Source = exercise.EndImageUrl;
        }
        /// <summary>
        /// Phase time uses Minutes, which wraps at the hour, while the total uses whole
        /// TotalMinutes, so 4500 seconds shows 75:00. Progress is the 1-based exercise position
        /// over the count: the third of five gives 0.6, animated over 350 ms.
        /// </summary>
        private void UpdateUI()
        {
            var time = TimeSpan.FromSeconds(_timeout);
            CurrentTimeLabel.Text = String.Format("{0:00}:{1:00}", time.Minutes, time.Seconds);

            time = TimeSpan.FromSeconds(_totalWorkoutLength);
            TotalTimeRemainingLabel.Text = String.Format("{0:00}:{1:00}", (int)time.TotalMinutes, time.Seconds);

            ExerciseProgressLabel.Text = (_currentExercise + 1) + " of " + _workout.Exercises.Count;

            var progress = (float)(_currentExercise + 1) / _workout.Exercises.Count;
            ProgressBar.ProgressTo(progress, 350, Easing.Linear);
        }
        /// <summary>
        /// Starts an exercise interval of WorkoutInterval seconds. It resets the set count, labels
        /// the first set when sets are used, and chains to a rest that leads to the next exercise,
        /// or passes null after the last exercise.
        /// </summary>
        private void LoadExercise(Exercise exercise)
        {
            _isWorkingOut = true;
            // IndexOf finds the first entry equal to exercise, and that position is the one used
            // for progress.
            _currentExercise = _workout.Exercises.IndexOf(exercise);
            _timeout = _workout.WorkoutInterval;

            LoadExerciseImages(exercise);

            CurrentExerciseLabel.Text = exercise.Name;

            if (_workout.NumberOfSets > 0)
            {
                setsLeftInExercise = _workout.NumberOfSets;
                // Always reads set 1 here, since setsLeftInExercise was just set to NumberOfSets.
                CurrentExerciseLabel.Text += String.Format(" (set {0})", _workout.NumberOfSets - setsLeftInExercise + 1);
            }

            var index = _workout.Exercises.IndexOf(exercise);
            if (index < _workout.Exercises.Count - 1)
            {
                var nextExercise = _workout.Exercises[index + 1];
                NextExerciseLabel.Text = nextExercise.Name;
                _onFinish = new Action(() => { PauseAndLoadExercise(nextExercise); });
            }
            else
            {
                _onFinish = new Action(() => { PauseAndLoadExercise(null); });
            }

            _speechService.Speak(CurrentExerciseLabel.Text, "en-US");
            _isRunning = true;
            UpdateUI();
        }
        /// <summary>
        /// Rest phase after each interval. With no next exercise and at most one set left, the
        /// workout ends at once with no final rest. Otherwise, after RestInterval seconds, it runs
        /// another set of the same exercise while more than one set is left, or else the next
        /// exercise. With 3 sets, LoadExercise sets 3, the rests lead to LoadNextSet at 2 and then
        /// at 1, and the rest after that moves on.
        /// </summary>
        private void PauseAndLoadExercise(Exercise nextExercise)
        {
            _isWorkingOut = false;

            _timeout = _workout.RestInterval;
            CurrentExerciseLabel.Text = "Rest";
            NextExerciseLabel.Text = nextExercise == null ? "This is the last exercise!" : nextExercise.Name;

            if (setsLeftInExercise <= 1 && nextExercise == null)
            {
                FinishWorkout();
                return;
            }

            _onFinish = new Action(() =>
            {
                if (setsLeftInExercise > 1)
                {
                    LoadNextSet(nextExercise);
                }
                else
                {
                    LoadExercise(nextExercise);
                }
            });

            _isRunning = true;
            UpdateUI();

            // Only when moving to a new exercise are its images shown during the rest and its name
            // spoken. When NumberOfSets is 0, setsLeftInExercise stays 0 and the plain cue is
            // used.
            if (setsLeftInExercise == 1)
            {
                if (nextExercise != null)
                {
                    LoadExerciseImages(nextExercise);
                }

                _speechService.Speak("Rest for " + _workout.RestInterval + " seconds, and get ready for " + NextExerciseLabel.Text + "!", "en-US");
            }
            else
            {
                _speechService.Speak("Rest for " + _workout.RestInterval + " seconds", "en-US");
            }
        }
        /// <summary>
        /// Popping this page raises OnDisappearing, which stops the timers; the finished page is
        /// then pushed on _workoutPage's navigation, because this page is no longer shown.
        /// </summary>
        private async void FinishWorkout()
        {
            _speechService.Speak("Great job! Workout finished!", "en-US");

            await Navigation.PopModalAsync();

            await _workoutPage.Navigation.PushModalAsync(new WorkoutFinishedPage(_workout, _userDefinedWorkout));
        }

        /// <summary>
        /// Another work interval for the current exercise. It counts one set off before labelling,
        /// so GetCurrentSet reports the set now starting, then chains back to a rest toward
        /// nextExercise.
        /// </summary>
        private void LoadNextSet(Exercise nextExercise)
        {
            setsLeftInExercise--;

            CurrentExerciseLabel.Text = String.Format("{0} ({1})", _workout.Exercises[_currentExercise].Name, GetCurrentSet());
            _speechService.Speak(CurrentExerciseLabel.Text, "en-US");
            _timeout = _workout.WorkoutInterval;
            _isRunning = true;
            _isWorkingOut = true;
            UpdateUI();

            _onFinish = new Action(() => { PauseAndLoadExercise(nextExercise); });
        }

        /// <summary>
        /// Gives the 1-based set number from the sets left: with 4 sets and 3 left it returns set
        /// 2, and the final set reads last set.
        /// </summary>
        private string GetCurrentSet()
        {
            if (setsLeftInExercise == 1)
                return "last set";

            return "set " + (_workout.NumberOfSets - setsLeftInExercise + 1);
        }
        #endregion

        /// <summary>
        /// Also reached when the page is popped on stop or finish; setting _hasFinishedWorkout and
        /// clearing _isRunning ends both timers.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            Resolver.Resolve<INativeControllers>().DisablePreventSleep();

            _hasFinishedWorkout = true;
            _isRunning = false;
        }
    }
}
