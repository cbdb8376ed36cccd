/*
 * Wraps Parse account operations and per-user data: sign-up and log-in, profile image upload,
 * premium workout lists and workout logs. Many methods act on ParseUser.CurrentUser and so expect
 * someone to be signed in. The CurrentUser property maps that session to a User model via ToUser,
 * which uses WorkoutStorage.ToWorkout for premium workouts, and ToWorkoutLog does the same for log
 * entries. Failures are often swallowed, giving null, a skipped entry or no effect instead of an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.Graphics;
using Parse;
using XLabs.Platform.Services.Media;

namespace Bodyweight.Droid
{
    public class UserStorage : IUserStorage
    {
        public async Task<int> LogCountAsync()
        {
            return await ParseObject.GetQuery("WorkoutLog").WhereEqualTo("user", ParseUser.CurrentUser).CountAsync();
        }

        public async Task UploadImage(MediaFile image)
        {
            var file = System.IO.File.ReadAllBytes(image.Path);
            var bmp = BitmapFactory.DecodeByteArray(file, 0, file.Length);

            // Shrink if the image is too large
            if (Math.Max(bmp.Width, bmp.Height) > 1000)
            {
                var original = bmp;
                // Halves each side once, so 3000x2000 becomes 1500x1000, but 4000x3000 still comes
                // out at 2000x1500.
                bmp = Bitmap.CreateScaledBitmap(bmp, (int)(bmp.Width / 2f), (int)(bmp.Height / 2f), false);
                // Releases the source bitmap's pixel memory as soon as the scaled copy exists.
                original.Recycle();
            }

            byte[] imageData;
            using (var stream = new System.IO.MemoryStream())
            {
                bmp.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
                imageData = stream.ToArray();
            }
            // Recycled after compression, once the JPEG bytes sit in imageData.
            bmp.Recycle();

            var profileImage = new ParseFile("profile-thumbnail.jpg", imageData);
            // The file is saved first, so the user record stores a file that already exists on the
            // server.
            await profileImage.SaveAsync();
            ParseUser.CurrentUser["profileImage"] = profileImage;
            await ParseUser.CurrentUser.SaveAsync();
        }

        public async Task AddPremiumWorkout(Workout workout)
        {
            // Builds a pointer from the id alone; the workout itself is not fetched.
            var workoutObject = new ParseObject("Workout") { ObjectId = workout.ObjectId };
            try
            {
                // AddToList appends, so adding the same workout twice stores it twice, and any
                // error is ignored.
                ParseUser.CurrentUser.AddToList("premiumWorkouts", workoutObject);
                await ParseUser.CurrentUser.SaveAsync();
            }
            catch (Exception)
            {
            }
        }

        public async Task<List<WorkoutLog>> GetRecentLogsAsync()
        {
            // Include("workout") fetches each log's workout so ToWorkoutLog can read its fields,
            // and only the 25 newest logs are returned.
            var logObjects = await ParseObject.GetQuery("WorkoutLog").WhereEqualTo("user", ParseUser.CurrentUser).OrderByDescending("createdAt").Include("workout").Limit(25).FindAsync();
            var workouts = new List<WorkoutLog>();
            foreach (var log in logObjects)
            {
                try
                {
                    var workout = ToWorkoutLog(log);
                    // Logs that fail to map are skipped.
                    if (workout != null)
                    {
                        workouts.Add(workout);
                    }
                }
                catch (Exception)
                { }
            }
            return workouts;
        }

        public async Task LogWorkoutAsync(Workout workout)
        {
            var newLog = new ParseObject("WorkoutLog")
            {
                ["user"] = ParseUser.CurrentUser,
                ["workout"] = new ParseObject("Workout") { ObjectId = workout.ObjectId }
            };

            await newLog.SaveAsync();
        }

        public void LogOut()
        {
            ParseUser.LogOut();
        }

        public async Task<User> SignUpAsync(string email, string password, string lang, string device)
        {
            // The email doubles as the username, which is why SignInAsync passes the email to
            // LogInAsync.
            await new ParseUser
            {
                Username =email,
                Email = email,
                Password = password,
                ["lang"] = lang,
                ["device"] = device
            }.SignUpAsync();
            return CurrentUser;
        }

        public async Task<User> SignInAsync(string email, string password)
        {
            try
            {
                await ParseUser.LogInAsync(email, password);
                return CurrentUser;
            }
            catch (Exception)
            {
            }

            // Wrong credentials and network errors both end here as null.
            return null;
        }

        public async Task ResetPasswordAsync(string email)
        {
            await ParseUser.RequestPasswordResetAsync(email);
        }

		public User CurrentUser {
			get {
				if (ParseUser.CurrentUser == null) {
                    return null;
                }
                return ToUser(ParseUser.CurrentUser);
			}
		}

		public void SetAskedForReview()
		{
            ParseUser.CurrentUser["askedForReview"] = true;
            // The save is not awaited, so the flag is stored in the background and its errors go
            // unobserved.
            ParseUser.CurrentUser.SaveAsync();
		}

		private User ToUser(ParseUser user) {
			try {
				var premiumWorkouts = new List<Workout>();
				if (user.ContainsKey("premiumWorkouts"))
				{
					// Unless these pointers were already fetched, ToWorkout gives Workouts
					// carrying only their ObjectId.
					foreach (var workout in (IList<ParseObject>)user.Get<IList<ParseObject>>("premiumWorkouts"))
					{
						premiumWorkouts.Add(WorkoutStorage.ToWorkout(workout));
					}
				}

				return new User () {
                    Email = user.Email,
                    UserName = user.Username,
					ObjectId = user.ObjectId,
					AskedForReview = user.ContainsKey("askedForReview") ? user.Get<bool>("askedForReview") : false,
					ProfileImageUrl = user.ContainsKey("profileImage") ? user.Get<ParseFile>("profileImage").Url.ToString() : null,
					PremiumWorkouts = premiumWorkouts
				};
			} catch(Exception e) {
				// Any mapping error, such as a premium list of an unexpected type, makes
				// CurrentUser return null.
				return null;
			}
		}

		private WorkoutLog ToWorkoutLog(ParseObject obj) {
			try {
			    var workoutObject = obj.Get<ParseObject>("workout");
				return new WorkoutLog () {
					ObjectId = obj.ObjectId,
					User = CurrentUser,
					Workout = WorkoutStorage.ToWorkout(workoutObject),
					CreatedAt = obj.CreatedAt
				};
			} catch(Exception e) {
				return null;
			}
		}
    }
}
