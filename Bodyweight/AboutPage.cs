/*
 * Builds an about screen as a one-section menu table whose rows open remote PDF documents through
 * Device.OpenUri, start a prefilled mail through NativeController, or push a new page. Each row's
 * Command holds a lambda, so nothing runs until that row is tapped. The two text rows push pages
 * built the same way: an optional bold heading and one long Label in a StackLayout inside a
 * ScrollView, with a white background and side padding chosen per platform. The brochure row
 * pushes a second menu table with one PDF per language. Every pushed page goes onto this page's
 * own navigation stack.
 */
using Xamarin.Forms;
using System;
using XLabs.Forms;
using XLabs.Ioc;
using Acr.UserDialogs;

namespace Bodyweight
{
	public class AboutPage : ExtendedContentPage
	{
		public AboutPage() : base()
		{

			Title = "About Bodyweight";
			// TableIntent.Menu styles the table as a list of tappable entries rather than a data
			// form; the language table below uses the same intent.
			var root = new TableView {
				Intent = TableIntent.Menu
			};

			// The new TableView already holds a root, so sections are added to it rather than to a
			// freshly built TableRoot.
			TableRoot table = root.Root;
			var section = new TableSection ();

			// Each row is a MyTextCell with black text and a disclosure indicator, and rows appear
			// in the order they are added here; Device.OpenUri hands the address to the platform,
			// which opens it outside the app.
			section.Add (new MyTextCell { Text = "Get Started!", Command = new Command (() =>  Device.OpenUri (new Uri ("http://files.example/instruction_setup.pdf"))), TextColor = Color.Black, ShowDisclosure = true });
			section.Add (new MyTextCell { Text = "Brochure", Command = new Command (() =>  BrochureLanguageSelection ()), TextColor = Color.Black, ShowDisclosure = true });
			section.Add (new MyTextCell { Text = "The Story", Command = new Command (() => TheStorySelected ()), TextColor = Color.Black, ShowDisclosure = true });
			section.Add (new MyTextCell { Text = "11 Good Reasons", Command = new Command (() => ElevenGoodReasons ()), TextColor = Color.Black, ShowDisclosure = true });
			section.Add (new MyTextCell { Text = "How to create your own Workout", Command = new Command (() => Device.OpenUri (new Uri ("http://files.example/tutorial.pdf"))), TextColor = Color.Black, ShowDisclosure = true });
			// This Command takes a parameter it ignores; both strings go unchanged to
			// NativeController.SendMail, and the second ends in a line break so the user's own
			// text starts on a new line.
			section.Add (new MyTextCell { Text = "Contact Us!", Command = new Command (t => NativeController.SendMail ("Hi Bodyweight!", "Hi Bodyweight!\nI was using your app and I have a question / a suggestion / a comment:\n")), TextColor = Color.Black, ShowDisclosure = true });
			table.Add (section);

			// Zero padding lets the table run edge to edge; the text pages pushed below set their
			// own side padding instead.
			Padding = 0;
			this.BackgroundColor = Color.White;	

			var stack = new StackLayout ();
			stack.Children.Add (root);
			
			Content = stack;
		}

        /// <summary>
        /// Builds a new page on every tap, so each tap pushes a fresh instance; the text is fixed
        /// in code and nothing is loaded.
        /// </summary>
        private void ElevenGoodReasons()
        {	
			var scrollView = new ScrollView ();

			var stack = new StackLayout ();
			stack.Children.Add (new Label {
				Text = 
				"11 REASONS WHY BODYWEIGHT®EXERCISES KICK BUTT", FontAttributes = FontAttributes.Bold
			});
			stack.Children.Add (new Label { Text=
				"1. Combined strength training and cardio.\u00A0\nNeed for a quickie? Not a lot of time but need to hit cardio and strength in one quick workout? Performing our Bodyweight® exercises and ”active rest” (such as jogging or jumping) in between our strength exercises will keep your heart pumping while still encouraging muscle and strength development.\n\n" +
				"2. Efficiency.\u00A0\nResearch shows that bodyweight-based exercises gains in very short workout durations. Using only one multifunctional product makes it possible to quick and easy make the transition from one exercise to the next.  It’s good to only have a short rest time between exercises, and of course ”active rest” (such as jumping or jogging). Boost the heart rate and burn even more calories. \n\n" +
				"3. Agility.\u00A0\nAs you build your strength at the same time you also enhance your flexibility and agility. The more you use your Bodyweight® training system – the more flexible you become.\n\n" +
				"4. Core\nThe core is more than just abs. In fact, twenty muscles\u00A0make up the human core, and many Bodyweight® movements can be used to engage all of them. Such exercises improve core strength for better posture and improved athletic performance.\n\n" +
				"5. Something for everyone.\u00A0\nBodyweight exercises are a great choice because they’re easily modified to challenge any fitness level. Adding extra repetitions, changing the position of your body, you can easily make even the simplest exercise more challenging. And progress is easy to measure, since Bodyweight® exercises offer endless ways to improve and do a little more in each workout.\n\n" +
				"6. Convenience.\u00A0\nAsk someone why they don’t exercise, and I guess many answers will be “no time” or “inconvenience”.  Bodyweight® training system eliminate many of these common obstacles by allowing anyone to squeeze in workouts wherever they are. \n\n" +
				"7. Varied resistance.\u00A0\nSince Bodyweight® exercises use no weights except your own body weight, increasing resistance is accomplished in other ways. Increase or decrease the angle between your body and the Bodyweight® band.\n\n" +
				"8. Balance\nWhen you exercise with\u00A0Bodyweight® you\u00A0simultaneously\u00A0improve\u00A0your\u00A0balance. As we get older\u00A0our balance impairs\u00A0–\u00A0if\u00A0we\u00A0do not exercise\u00A0 to maintain\u00A0it\n\n" +
				"9. Fun!\u00A0\nBodyweight® training systems can be used inside or outdoors, alone or with a group of friends! Do your workout together instead of watching the latest sit com on TV – I bet you will have more fun exercising. There are countless exercise variations that relieve potential workout boredom!  \n\n" +
				"10. Results.\u00A0\nLet’s talk results. Bodyweight® exercises get results partly because they involve compound movements which have been shown to be extremely effective for strength gains and performance improvements. \n\n" +
				"11. Core.\nThe results from Bodyweight® training are amplified even more because of the core strength they develop. Improved core strength translates into improved strength gains throughout the entire body and of course – keeps you away from unnecessary back pains.\n"
			});

			// The ScrollView makes the long Label readable on short screens; without it the text
			// would be cut off at the bottom of the page.
			scrollView.Content = stack;						

			var page = new ContentPage ();

			page.Title = "Eleven Good Reasons";

			page.Content = scrollView;
			// Device.OnPlatform takes its values in iOS, Android, Windows Phone order, so the side
			// inset is 15, 16 and 15; the vertical inset is 0, so the text starts at the top.
			page.Padding = new Thickness (Device.OnPlatform (15, 16, 15), 0);
			page.BackgroundColor = Color.White;

			// PushAsync is not awaited, so the method returns as soon as the push has started.
			Navigation.PushAsync (page);
        }

		/// <summary>
		/// Builds and pushes the story page the same way as ElevenGoodReasons but without a heading
		/// label; its paragraphs are separated by \r\n\r\n.
		/// </summary>
		private void TheStorySelected()
		{	
			var scrollView = new ScrollView ();

			var stack = new StackLayout ();
			stack.Children.Add (new Label { Text=
				"\nThe story of Bodyweight® started by an event that could have ended quite differently than it did. On February the 17th, 2013 we were on a trip to Santa Monica, CA, and were involved a car accident. We were hit by a taxi at the intersection of 4th Street and Broadway. Our car stood still, waiting to turn left, when a taxi drove straight into the right side of our car. We were lucky to be able to get out of our wrecked car without a scratch.\r\n\r\nBecause of the accident, we have both suffered from whiplash injuries which initially limited us both in our daily lives. We therefore, immediately after our return home from our trip in the USA, contacted a naprapath. The naprapath directly started our treatments using band training, also called suspension training. Bandtraining involved static straps that hung from the ceiling and was used during both the treatment, rehabilitation and regular exercise. We previously had practiced everything from weight lifting, gymnastics and tennis, but from now on we just focused on practicing with these bands.\r\n\r\nDuring our treatment and training, we used the bands all the time and soon discovered that there were improvements to be made, we simply saw an opportunity of product development for the bands.\r\n\r\nWe are both self-employed and just like most other couples we have a limited time to spend on our own training. We were pleasantly surprised to discover that this new form of exercise was so effective. Both in terms of how little time it consumes but of course the results we got.\r\n\r\nTogether we have experience in running profitable companies, business development and effective marketing and we used our collective knowledge and experience here. Thus began the development of our own product Bodyweight ® training system. We have developed the technology and performance of older band training equipment, improved the technology to a new level and created Bodyweight ® training system.\r\n\r\nWe are confident that Bodyweight ® training system is a concept for everyone. Whether you’re physically fit or a beginner when it comes to training, whether you are young or old – everyone can use Bodyweight ® training system. Simple, fast and secure.\r\n\r\nAlex & Sam Doe\r\nEXAMPLE AB\n"
			});

			scrollView.Content = stack;						

			var page = new ContentPage ();

			page.Title = "The Story";

			page.Content = scrollView;
			page.Padding = new Thickness (Device.OnPlatform (15, 16, 15), 0);
			page.BackgroundColor = Color.White;

			Navigation.PushAsync (page);
		}

		/// <summary>
		/// Shows a second menu table, so the brochure row leads to a choice of language before any
		/// document opens.
		/// </summary>
		private void BrochureLanguageSelection()
		{
			var root = new TableView {
				Intent = TableIntent.Menu
			};

			TableRoot table = root.Root;
			// Unlike the main menu, this section has a header, so the rows appear under a
			// Languages title.
			var section = new TableSection ("Languages");

			// Each language row opens its own PDF; adding a language means adding one more row
			// like these.
			section.Add(new MyTextCell {Text = "In English", Command = new Command(() => Device.OpenUri(new Uri("http://files.example/brochure_en.pdf"))), TextColor = Color.Black, ShowDisclosure = true });
			section.Add(new MyTextCell {Text = "In Swedish", Command = new Command(() => Device.OpenUri(new Uri("http://files.example/brochure_sv.pdf"))), TextColor = Color.Black, ShowDisclosure = true });

			table.Add (section);

			var page = new ContentPage ();

			page.Title = "Choose Language";
			page.Content = new StackLayout { 
				Children = { root },
			};
			page.Padding = 0;
			page.BackgroundColor = Color.White;

			Navigation.PushAsync (page);
		}
	}
}
