/*
 * Data-access interfaces for users, workouts, categories, exercises, analytics and remote config.
 * Pages reach them through the resolver instead of through a concrete class. Most calls return
 * Tasks. The user-side LogOut and SetAskedForReview calls, and analytics Track, are plain void
 * calls, and CurrentUser is a property.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using XLabs.Platform.Services.Media;

namespace Bodyweight
{
	public interface IUserStorage
	{
		User CurrentUser { get; }
		Task<int> LogCountAsync ();
		Task UploadImage (MediaFile image);
		Task AddPremiumWorkout (Workout workout);
		Task<List<WorkoutLog>> GetRecentLogsAsync ();
		Task LogWorkoutAsync (Workout workout);
		void LogOut ();
		Task<User> SignUpAsync (string email, string password, string lang, string device);
		Task<User> SignInAsync (string email, string password);
		Task ResetPasswordAsync (string email);
		void SetAskedForReview ();
	}

	public interface IWorkoutStorage
	{
		Task RemoveAsync (string objectId);
		Task AddAsync (Workout workout);
		Task<List<Workout>> GetUserWorkoutsAsync ();
		Task<Workout> GetAsync (string id);
		Task<List<Workout>> GetByCategoryAsync (Category category);
	}

	public interface ICategoryStorage
	{
		Task<List<Category>> GetAsync ();
	}

	public interface IExerciseStorage
	{
		Task<List<Exercise>> GetAsync ();
	}

	public interface IAnalyticsStorage
	{
		void Track (string eventName);
		void Track (string eventName, IDictionary<string, string> dimensions);
	}

	public interface IConfigStorage
	{
		Task<string> HeaderImageUrl ();
	}
}
