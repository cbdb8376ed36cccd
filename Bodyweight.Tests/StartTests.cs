using System.Linq;
using System.Threading.Tasks;
using Parse;
using Xamarin.Forms;
using Xunit;
using static Bodyweight.Tests.AppHost;

namespace Bodyweight.Tests
{
	public class StartTests
	{
		[Fact]
		public async Task LoggedOutShowsWorkoutsWithMyWorkoutsAboveRootCategories ()
		{
			var root = await Category (Unique ("Root"));
			await Category (Unique ("Child"), root);
			await Start ();

			var page = await Shown<AllCategoriesPage> ();
			var rows = await WaitFor (() => ((ListView)page.Content).IsRefreshing ? null : ((ListView)page.Content).TemplatedItems.OfType<TextCell> ().Select (c => c.Text).ToList (), "the categories");
			Assert.Equal ("My workouts", rows [0]);
			Assert.Contains (root.Get<string> ("name"), rows);
			Assert.DoesNotContain (rows, r => r.StartsWith ("Child"));
			Assert.IsType<RootPage> (Application.Current.MainPage);
		}
	}
}
