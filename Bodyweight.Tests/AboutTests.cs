/*
 * Drives the About page as a user would, tapping each entry in turn. Links and the contact mail
 * are checked as recorded "open:" output lines. The story pages are checked by the top page's
 * title and then popped so the next entry can be tapped.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;
using static Bodyweight.Tests.AppHost;

namespace Bodyweight.Tests
{
	public class AboutTests
	{
		/// <summary>
		/// Pops whatever page is on top, on the main thread, so the About page is shown again.
		/// </summary>
		static async Task Back ()
		{
			await On (() => Top ().Navigation.PopAsync ());
		}

		[Fact]
		public async Task AboutOpensItsLinksPagesAndMail ()
		{
			await Start ();
			await Menu ("About");
			await Shown<AboutPage> ();

			await Tap ("Get Started!");
			await Line ("open: http://files.example/instruction_setup.pdf");
			await Tap ("How to create your own Workout");
			await Line ("open: http://files.example/tutorial.pdf");
			await Tap ("Contact Us!");
			await Line ("open: mailto:?subject=Hi%20Bodyweight%21&body=Hi%20Bodyweight%21%0AI%20was%20using%20your%20app");
			await Tap ("The Story");
			await WaitFor (() => Top ().Title == "The Story" ? "shown" : null, "The Story");
			await Back ();
			await Tap ("11 Good Reasons");
			await WaitFor (() => Top ().Title == "Eleven Good Reasons" ? "shown" : null, "Eleven Good Reasons");
			await Back ();
			await Tap ("Brochure");
			await Tap ("In English");
			await Line ("open: http://files.example/brochure_en.pdf");
			await Tap ("In Swedish");
			await Line ("open: http://files.example/brochure_sv.pdf");
		}
	}
}
