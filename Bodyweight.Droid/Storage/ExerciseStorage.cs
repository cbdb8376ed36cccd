/*
 * Reads Exercise objects from Parse and maps them through the static ToExercise, which
 * WorkoutStorage also uses for each exercise inside a workout. The list query returns non-private
 * suspension exercises, up to 1000 of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Parse;

namespace Bodyweight.Droid
{
    public class ExerciseStorage : IExerciseStorage
    {
        public async Task<Exercise> GetAsync (string id)
        {
            var parseObj = await ParseObject.GetQuery ("Exercise").GetAsync (id);
            return ToExercise (parseObj);
        }

        internal async Task<ParseObject> GetParseObjectAsync (string id)
        {
            return await ParseObject.GetQuery ("Exercise").GetAsync (id);
        }

        public async Task<List<Exercise>> GetAsync ()
        {
            var objectList = await ParseObject.GetQuery ("Exercise").WhereEqualTo("private", false).WhereEqualTo("type", "suspension").Limit(1000).FindAsync ();
            List<Exercise> newList = new List<Exercise> ();
            foreach (var obj in objectList) {
                newList.Add (ToExercise (obj));
            }
            return newList;
        }

        public static Exercise ToExercise(ParseObject obj) {
            // An unfetched pointer, such as an exercise in a workout queried without Include,
            // yields an Exercise holding only ObjectId.
            if (!obj.IsDataAvailable) {
                return new Exercise (){ ObjectId = obj.ObjectId };
            }

            // Every field is required. A missing key makes Get throw, a null file fails at .Url,
            // and tags must hold only strings or Cast fails; each case lands in the catch.
            try {
                return new Exercise () {
                    ObjectId = obj.ObjectId,
                    Name = obj.Get<string> ("name"),
                    Description = obj.Get<string> ("description"),
                    PrimaryImageUrl = obj.Get<ParseFile> ("primaryImage").Url.ToString (),
                    EndImageUrl = obj.Get<ParseFile> ("endImage").Url.ToString (),
                    Thumbnail = obj.Get<ParseFile> ("thumbnail").Url.ToString (),
                    VideoFile = obj.Get<ParseFile> ("videoFile").Url.ToString (),
                    Private = obj.Get<bool> ("private"),
                    Tags = obj.Get<List<object>> ("tags").Cast<string>().ToArray (),
                    Type = obj.Get<string> ("type"),
					CreatedAt = obj.CreatedAt,
					UpdatedAt = obj.UpdatedAt
                };
            } catch(Exception e) {
                // A failed mapping returns an empty Exercise with no ObjectId, not null.
                return new Exercise ();
            }
        }
    }
}
