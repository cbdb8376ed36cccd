/*
 * Holds one workout logged by a user; a missing creation time formats as DateTime.MinValue.
 */
using System;
using Bodyweight;

namespace Bodyweight
{
	public class WorkoutLog
	{
		public string ObjectId { get; set; }
		public DateTime? CreatedAt { get; set; }
		public User User { get; set; }
		public Workout Workout { get; set; }
		public string CreatedAtFormatted { get { return CreatedAt.GetValueOrDefault().ToString("f"); } }
	}
}
