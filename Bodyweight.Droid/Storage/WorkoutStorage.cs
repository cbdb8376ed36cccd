/*
 * Reads and writes Workout objects in Parse and maps them with the static ToWorkout, which
 * converts each exercise through ExerciseStorage.ToExercise and is also used by UserStorage. Saved
 * user workouts are linked to the current user through belongsTo and stored unpublished. Queries
 * that Include exercises give ToWorkout full exercise data. GetAsync() has no Include, so its
 * exercises carry only ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Parse;

namespace Bodyweight.Droid
{
    public class WorkoutStorage : IWorkoutStorage
    {
        public async Task RemoveAsync (string objectId)
        {
			// Fetches the object first, so an unknown id throws from GetParseObjectAsync and
			// nothing is deleted.
			var workoutToRemove = await GetParseObjectAsync(objectId);
            await workoutToRemove.DeleteAsync();
        }

        public async Task AddAsync(Workout workout) {
			var parseExercises = new List<ParseObject>();

			foreach (var exercise in workout.Exercises) {
				// Stores exercises as pointers built from their ids alone.
				parseExercises.Add(new ParseObject("Exercise") { ObjectId = exercise.ObjectId });
            }

			// A null ObjectId creates a new workout; otherwise the existing one is fetched and
			// every field below is overwritten.
			var newWorkout = workout.ObjectId == null ? new ParseObject("Workout") : await this.GetParseObjectAsync(workout.ObjectId);

			newWorkout["name"] = workout.Name;
			// Every save, including an update, sets the owner to whoever is signed in at that
			// moment.
			newWorkout["belongsTo"] = ParseUser.CurrentUser;
			newWorkout["numberOfSets"] = workout.NumberOfSets;
			newWorkout["restInterval"] = workout.RestInterval;
			newWorkout["workoutInterval"] = workout.WorkoutInterval;
			newWorkout["exercises"] = parseExercises;
			newWorkout["published"] = false;
			newWorkout["premium"] = false;
			await newWorkout.SaveAsync();
        }

        public async Task<List<Workout>> GetUserWorkoutsAsync()
        {
			var workoutObjects = await ParseObject.GetQuery("Workout").WhereEqualTo("belongsTo", ParseUser.CurrentUser).OrderBy("name").Include("exercises").FindAsync();
			var workouts = new List<Workout>();
			foreach(var workout in workoutObjects) {
				workouts.Add (ToWorkout(workout));
            }
			return workouts;
        }

        public async Task<Workout> GetAsync (string id)
        {
            try {
				var workoutObject = await ParseObject.GetQuery("Workout").Include ("exercises").GetAsync (id);
				return ToWorkout (workoutObject);
            } catch(Exception) {
                return null;
            }
        }

        internal async Task<ParseObject> GetParseObjectAsync(string id)
        {
            return await ParseObject.GetQuery ("Workout").GetAsync (id);
        }

        public async Task<List<Workout>> GetByCategoryAsync (Category category)
        {
            try {
                // Loads the category as a raw ParseObject because WhereEqualTo on the category
                // pointer field compares against an object.
                var parseCategory = (ParseObject)await new CategoryStorage ().GetUnmappedAsync (category.ObjectId);

                var workoutObjects = await ParseObject.GetQuery ("Workout").WhereEqualTo ("published", true).WhereEqualTo ("category", parseCategory).OrderBy ("name").Include ("exercises").FindAsync ();
                var workouts = new List<Workout> ();
                foreach (var workout in workoutObjects) {
                    // ToWorkout reads no category from the object, so the caller's category is
                    // attached to each Workout.
                    workouts.Add (ToWorkout (workout, category));
                }
                return workouts;
            } catch (Exception) {
                // Any failure returns null, which callers can tell apart from an empty list.
                return null;
            }
        }

        public async Task<List<Workout>> GetAsync ()
        {
			var workoutObjects = await ParseObject.GetQuery("Workout").WhereEqualTo("published", true).WhereEqualTo("type", "suspension").OrderBy("name").FindAsync();
			var workouts = new List<Workout>();
			foreach(var workout in workoutObjects) {
				workouts.Add (ToWorkout(workout));
            }
			return workouts;
        }

        public static Workout ToWorkout(ParseObject obj, Category cat = null) {
            try
            {
                if (!obj.IsDataAvailable)
                {
                    // An unfetched pointer yields a Workout holding only ObjectId.
                    return new Workout() { ObjectId = obj.ObjectId };
                }

                var exercises = new List<Exercise>();
                // A missing exercises key throws and ends in the empty Workout below.
                foreach (var exercise in obj.Get<IList<ParseObject>>("exercises"))
                {
                    exercises.Add(ExerciseStorage.ToExercise(exercise));
                }

                // IsUserDefined is true whenever belongsTo exists, and Premium defaults to false
                // when its key is absent.
                return new Workout()
                {
                    ObjectId = obj.ObjectId,
                    Name = obj.Get<string>("name"),
                    NumberOfSets = obj.Get<int>("numberOfSets"),
                    Published = obj.Get<bool>("published"),
                    RestInterval = obj.Get<int>("restInterval"),
                    IsUserDefined = obj.ContainsKey("belongsTo"),
                    WorkoutInterval = obj.Get<int>("workoutInterval"),
                    CreatedAt = obj.CreatedAt,
                    UpdatedAt = obj.UpdatedAt,
                    Category = cat,
                    Exercises = exercises,
                    Premium = obj.ContainsKey("premium") ? obj.Get<bool>("premium") : false,
                };
            } catch(Exception e) {
                // A failed mapping returns an empty Workout with no ObjectId, not null.
                return new Workout();
            }
        }
    }
}
