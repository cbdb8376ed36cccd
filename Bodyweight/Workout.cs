/*
 * Data for one workout, plus its derived length in seconds and a summary line shown in list cells.
 */
using System;
using System.Collections.Generic;

namespace Bodyweight
{
	public class Workout
	{
		public string ObjectId { get; set; }

		public string Name { get; set; }

		public Category Category { get; set; }

		public bool Published { get; set; }

		public bool Premium { get; set; }

		public bool IsUserDefined { get; set; }

		public int NumberOfSets { get; set; }

		public int RestInterval { get; set; }

		public int WorkoutInterval { get; set; }

		public List<Exercise> Exercises { get; set; }

		public DateTime? CreatedAt { get; set; }

		public DateTime? UpdatedAt { get; set; }

		public string Description 
		{
			get 
			{
				// Minutes are rounded up, so 470 seconds reads "8 min, 4 exercises".
				return string.Format("{0} min, {1} exercises", Math.Ceiling(WorkoutLength.TotalMinutes), Exercises.Count);
			}
		}

		public Workout()
		{
            // Starts empty so Description and WorkoutLength can read Exercises.Count on a new
            // instance.
            Exercises = new List<Exercise>();
		}

		/// <summary>
		/// Creates a shallow clone with a *new* exercises list
		/// </summary>
		/// <returns>The clone.</returns>
		public Workout Clone()
		{
			var o = (Workout)this.MemberwiseClone();
			// Only the list is new: the clone shares the same Exercise objects and Category, so
			// adding or removing exercises is independent but editing one is not.
			o.Exercises = new List<Exercise>(Exercises);
			return o;
		}

		public TimeSpan WorkoutLength
		{
			get
			{
				// Each exercise runs NumberOfSets intervals with rests between its sets, and rests
				// also separate exercises; e.g. 3 sets, 30 s work, 10 s rest: 3×30+2×10=110.
				var setWorkoutTime = NumberOfSets * WorkoutInterval + (NumberOfSets - 1) * RestInterval;
				var exerciseRestTime = (Exercises.Count - 1) * RestInterval;

				// Continuing the example with 4 exercises: 110×4=440, plus 3×10=30 of rest between
				// exercises, gives 470 seconds.
				return TimeSpan.FromSeconds(setWorkoutTime * Exercises.Count + exerciseRestTime);
			}
		}
	}
}
