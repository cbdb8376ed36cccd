/*
 * Empty ContentPage subclass used as the base of the app's pages.
 */
using Xamarin.Forms;

namespace Bodyweight
{
	public class ExtendedContentPage : ContentPage
	{
	}
}
