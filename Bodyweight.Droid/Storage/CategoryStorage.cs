/*
 * Reads Category objects from Parse. GetAsync maps them to Category models and keeps only the
 * parent's id. The unmapped lookups return the raw ParseObject, which WorkoutStorage needs as a
 * query constraint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Parse;

namespace Bodyweight.Droid
{
    public class CategoryStorage : ICategoryStorage
    {
		/// <summary>
		/// Runs the same query as GetUnmappedAsync, and both return the raw ParseObject.
		/// </summary>
		public async Task<object> GetUmappedAsync(string id)
        {
			return await ParseObject.GetQuery("Category").GetAsync(id);
        }

		public async Task<Category> GetAsync (string id)
        {
            var parseCategory = await ParseObject.GetQuery ("Category").GetAsync(id);
			return ToCategory(parseCategory);
        }

		public async Task<object> GetUnmappedAsync (string id)
        {
            return await ParseObject.GetQuery("Category").GetAsync (id);
        }

        public async Task<List<Category>> GetAsync ()
        {
            var categoryObjects = await ParseObject.GetQuery("Category").WhereEqualTo("published", true).WhereEqualTo("type", "suspension").OrderBy("name").FindAsync();
			var categories = new List<Category> ();
            foreach (var category in categoryObjects) {
				categories.Add (ToCategory(category));
            }
            return categories;
        }

		private Category ToCategory(ParseObject obj) {
			try {
				ParseObject parentCategory;
				// parentCategory is optional; when it is absent, ParentCategory stays null instead
				// of throwing.
				bool hasParent = obj.TryGetValue<ParseObject>("parentCategory", out parentCategory);
				return new Category {
					ObjectId = obj.ObjectId,
					Name = obj.Get<string>("name"),
					Type = obj.Get<string>("type"),
					Published = obj.Get<bool>("published"),
					CreatedAt = obj.CreatedAt,
					UpdatedAt = obj.UpdatedAt,
					ParentCategory = !hasParent ? null : parentCategory.ObjectId
				};
			} catch(Exception e) {
				// A missing field makes Get throw, and the result is then null, so GetAsync() can
				// add null entries to its list.
				Console.WriteLine (e.Message);
				return null;
			}
		}
    }
}
