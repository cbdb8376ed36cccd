/*
 * Checks workout rules: the length and description arithmetic of a Workout, and how DataHelper
 * groups checkable exercises by tag.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using static Bodyweight.Tests.AppHost;

namespace Bodyweight.Tests
{
	public class RulesTests
	{
		[Fact]
		public void WorkoutLengthCountsSetsRestsBetweenSetsAndBetweenExercises ()
		{
			var workout = new Workout { NumberOfSets = 3, WorkoutInterval = 20, RestInterval = 10, Exercises = new List<Exercise> { new Exercise (), new Exercise () } };

			// each exercise: 3 x 20 s with 2 rests of 10 s; one rest of 10 s between the two exercises
			Assert.Equal (170, workout.WorkoutLength.TotalSeconds);
			// 170 s is shown as "3 min", so the description does not truncate to whole minutes.
			Assert.Equal ("3 min, 2 exercises", workout.Description);
		}

		[Fact]
		public async Task CheckableExercisesAreGroupedLikeTheCatalogue ()
		{
			var tag = Unique ("tag");
			var exercise = await Exercise (Unique ("Checkable"), tag, Unique ("other"));
			var upper = await Exercise (Unique ("Upper"), tag.ToUpper ());
			await Start ();

			// The double await unwraps the Task that On returns from the UI thread.
			var groups = await await On (DataHelper.CategorizedCheckExercises);
			// The tag and its upper-case form end up in one group named in upper case.
			var group = groups.Single (g => g.Name == tag.ToUpper ());
			Assert.Equal (new [] { exercise.ObjectId, upper.ObjectId }.OrderBy (id => id), group.Select (c => c.Object.ObjectId).OrderBy (id => id));
			Assert.DoesNotContain (group, c => c.Checked);
			// An exercise with two tags is listed in two groups.
			Assert.Equal (2, groups.Count (g => g.Any (c => c.Object.ObjectId == exercise.ObjectId)));
		}
	}
}
