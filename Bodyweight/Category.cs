/*
 * Data record for a workout category; categories form a tree through ParentCategory, which holds
 * the parent's ObjectId or null for a root.
 */
using System;

namespace Bodyweight
{
	public class Category
	{
		public Category()
		{
		}

		public string ObjectId { get; set; }

		public string Name { get; set; }

        public string ParentCategory { get; set; }

        public bool Published { get; set; }

        public string Type { get; set; }

        public DateTime? CreatedAt { get; set; }
        public DateTime? UpdatedAt { get; set; }
	}
}
