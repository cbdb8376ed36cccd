/*
 * Plain property bag for one exercise: identifiers, text, image and video references, tags and a
 * privacy flag, with nothing computed or validated.
 */
using System;

namespace Bodyweight
{
    public class Exercise
    {
        public string ObjectId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string EndImageUrl { get; set; }

        public string PrimaryImageUrl { get; set; }

        public bool Private { get; set;}

        public string[] Tags { get; set; }

        public string Thumbnail { get; set; }

        public string Type { get; set; }

        public string VideoFile { get; set; }

        /// <summary>
        /// Nullable, so a record without timestamps keeps null here rather than a default date.
        /// </summary>
        public DateTime? CreatedAt { get; set; }
        public DateTime? UpdatedAt { get; set; }

    }
}
