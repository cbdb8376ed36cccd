using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using XLabs.Ioc;

namespace Bodyweight
{
    public class DataHelper
    {
        /// <summary>
        /// Groups exercises by tag, ignoring case. For example, tags "core", "Core" and "legs" give
        /// the groups "CORE" and "LEGS", in alphabetical order. An exercise appears once per tag it
        /// carries, and one without tags appears in no group.
        /// </summary>
        public async static Task<List<ListGroup<Exercise>>> CategorizedExercises()
        {
            var storage = Resolver.Resolve<IExerciseStorage>();

            List<Exercise> exercises = await storage.GetAsync();

            var categorized =
                (from x in exercises.SelectMany(x => x.Tags) // flatten tags from exercises
                         group x by x.ToUpper() into tag // group tags that differ only in case together
                         select new { key = tag, tag }) // map to anonymous type
                        .Select(x => x.tag.First().ToUpper()) // map to tag
                        .OrderBy(x => x); // order alphabetically

            var result = new List<ListGroup<Exercise>>();

            foreach (var group in categorized)
                result.Add(new ListGroup<Exercise>(group));

            foreach (var e in exercises)
            {
                // add exercise to the associated tag group
                foreach (var tag in e.Tags)
                    result.Single(x => x.Name == tag.ToUpper()).Add(e);
            }

            return result;
        }

        /// <summary>
        /// Same grouping as above, but each entry is a new CheckedObject, so an exercise under two
        /// tags has two separate entries.
        /// </summary>
        public async static Task<List<ListGroup<CheckedObject<Exercise>>>> CategorizedCheckExercises()
        {
            var storage = Resolver.Resolve<IExerciseStorage>();

            List<Exercise> exercises = await storage.GetAsync();

            var categorized =
                (from x in exercises.SelectMany(x => x.Tags) // flatten tags from exercises
                         group x by x.ToUpper() into tag // group tags that differ only in case together
                         select new { key = tag, tag }) // map to anonymous type
                        .Select(x => x.tag.First().ToUpper()) // map to tag
                        .OrderBy(x => x); // order alphabetically

            var result = new List<ListGroup<CheckedObject<Exercise>>>();

            foreach (var group in categorized)
                result.Add(new ListGroup<CheckedObject<Exercise>>(group));

            foreach (var e in exercises)
            {
                // add exercise to the associated tag group
                foreach (var tag in e.Tags)
                    result.Single(x => x.Name == tag.ToUpper()).Add(
                        new CheckedObject<Exercise>()
                        {
                            Object = e
                        });
            }

            return result;
        }
    }
}
