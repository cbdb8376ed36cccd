/*
 * Holds a user's account fields, a profile image URL, whether a review was asked for, and the
 * user's premium workouts.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace Bodyweight
{
    public class User
    {
        public string ObjectId { get; set; }
        public string Email { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string ProfileImageUrl { get; set; }
        public bool AskedForReview { get; set; }
        public List<Workout> PremiumWorkouts { get; set; }
    }
}
