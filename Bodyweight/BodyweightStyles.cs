/*
 * Shared Style objects for labels, entries and buttons, created once as static fields and assigned
 * by pages through their Style property. Every button style comes from one helper that sets only
 * background and text colour.
 */
using Xamarin.Forms;

namespace Bodyweight
{
	public static class BodyweightStyles
	{
		public static readonly Color AppColor = Color.FromRgb (235, 105, 9);

		public static readonly Style TitleLabel = new Style (typeof(Label)) {
			Setters = {
				new Setter { Property = Label.FontSizeProperty, Value = 24.0 },
				new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold }
			}
		};

		public static readonly Style SubTitleLabel = new Style (typeof(Label)) {
			Setters = { new Setter { Property = Label.FontSizeProperty, Value = 18.0 } }
		};

		public static readonly Style ThinLargeFont = new Style (typeof(Label)) {
			Setters = { new Setter { Property = Label.FontSizeProperty, Value = 40.0 } }
		};

		/// <summary>
		/// The field named Entry hides the type inside this class, so the property is reached
		/// through the full Xamarin.Forms.Entry name.
		/// </summary>
		public static readonly Style Entry = new Style (typeof(Entry)) {
			Setters = { new Setter { Property = Xamarin.Forms.Entry.TextColorProperty, Value = Color.Black } }
		};

		/// <summary>
		/// Each field below calls ButtonStyle, so every button style is its own Style instance.
		/// </summary>
		public static readonly Style ColorButton = ButtonStyle (AppColor, Color.White);
		public static readonly Style GrayButton = ButtonStyle (Color.FromHex ("#EDEDED"), Color.Gray);
		public static readonly Style LinkButton = ButtonStyle (Color.Transparent, AppColor);
		public static readonly Style OffsetButton = ButtonStyle (Color.White, AppColor);
		public static readonly Style RemoveButton = ButtonStyle (Color.Transparent, Color.Gray);

		/// <summary>
		/// Builds a new Style for Button each call with just two setters; other button properties
		/// keep their defaults.
		/// </summary>
		static Style ButtonStyle (Color background, Color text)
		{
			return new Style (typeof(Button)) {
				Setters = {
					new Setter { Property = VisualElement.BackgroundColorProperty, Value = background },
					new Setter { Property = Button.TextColorProperty, Value = text }
				}
			};
		}
	}
}
