// Stands in for Xamarin.Forms (views, layouts, cells, lists and tables): property bags with the host calls a platform makes when a person acts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
	public class Setter
	{
		public BindableProperty Property { get; set; }
		public object Value { get; set; }
	}

	public class Style
	{
		public Style (Type targetType)
		{
			TargetType = targetType;
		}

		public Type TargetType { get; private set; }
		public IList<Setter> Setters { get; } = new List<Setter> ();
	}

	public class VisualElement : Element
	{
		public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create ("BackgroundColor", typeof(Color), typeof(VisualElement), Color.Default);
		public static readonly BindableProperty OpacityProperty = BindableProperty.Create ("Opacity", typeof(double), typeof(VisualElement), 1.0);
		Style style;

		public Color BackgroundColor { get { return (Color)GetValue (BackgroundColorProperty); } set { SetValue (BackgroundColorProperty, value); } }
		public double Opacity { get { return (double)GetValue (OpacityProperty); } set { SetValue (OpacityProperty, value); } }
		public bool IsEnabled { get; set; } = true;
		public double WidthRequest { get; set; } = -1;
		public double HeightRequest { get; set; } = -1;
		public double MinimumHeightRequest { get; set; } = -1;

		public Style Style {
			get { return style; }
			set {
				style = value;
				foreach (var setter in value?.Setters ?? new List<Setter> ()) SetValue (setter.Property, setter.Value);
			}
		}

		/// <summary>
		/// Sets Opacity at once and returns true. Xamarin.Forms animates over length and returns
		/// true only when the animation was cancelled.
		/// </summary>
		public Task<bool> FadeTo (double opacity, uint length = 250, Easing easing = null)
		{
			Opacity = opacity;
			return Task.FromResult (true);
		}

		public bool Focus ()
		{
			// Always reports success, and Unfocus does nothing; in Xamarin.Forms both depend on
			// the platform.
			return true;
		}

		public void Unfocus ()
		{
		}
	}

	public interface IGestureRecognizer
	{
	}

	public class TapGestureRecognizer : Element, IGestureRecognizer
	{
		public ICommand Command { get; set; }

		public void SendTapped (View sender)
		{
			// Runs Command with a null parameter and raises no Tapped event; Xamarin.Forms passes
			// CommandParameter and also raises Tapped.
			Command?.Execute (null);
		}
	}

	public class View : VisualElement
	{
		public LayoutOptions HorizontalOptions { get; set; } = LayoutOptions.Fill;
		public LayoutOptions VerticalOptions { get; set; } = LayoutOptions.Fill;
		public IList<IGestureRecognizer> GestureRecognizers { get; } = new List<IGestureRecognizer> ();
	}

	public class ElementList<T> : Collection<T> where T : Element
	{
		internal Element Owner;

		protected override void InsertItem (int index, T item)
		{
			item.Parent = Owner;
			if (Owner?.BindingContext != null) item.BindingContext = Owner.BindingContext;
			base.InsertItem (index, item);
		}
	}

	public class Layout<T> : View where T : View
	{
		readonly ElementList<T> children;

		public Layout () : this (new ElementList<T> ())
		{
		}

		protected Layout (ElementList<T> children)
		{
			this.children = children;
			children.Owner = this;
		}

		public Thickness Padding { get; set; }
		public IList<T> Children { get { return children; } }

		public override IEnumerable<Element> LogicalChildren {
			get { return children; }
		}
	}

	public class StackLayout : Layout<View>
	{
		public StackOrientation Orientation { get; set; }
		public double Spacing { get; set; } = 6;
	}

	public class AbsoluteLayout : Layout<View>
	{
		public class ChildList : ElementList<View>
		{
			public void Add (View view, Point position)
			{
				// The position is ignored; Xamarin.Forms stores it as the child's layout bounds.
				Add (view);
			}
		}

		public AbsoluteLayout () : base (new ChildList ())
		{
		}

		public new ChildList Children { get { return (ChildList)base.Children; } }
	}

	public class Grid : Layout<View>
	{
		public class ChildList : ElementList<View>
		{
			public void Add (View view, int left, int right, int top, int bottom)
			{
				// The cell bounds are ignored. Xamarin.Forms sets row, column and spans from them,
				// and throws when right is not greater than left or bottom not greater than top.
				Add (view);
			}
		}

		public Grid () : base (new ChildList ())
		{
		}

		public new ChildList Children { get { return (ChildList)base.Children; } }
		public IList<RowDefinition> RowDefinitions { get; } = new List<RowDefinition> ();
		public IList<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition> ();
	}

	public class ContentView : View
	{
		View content;

		public View Content {
			get { return content; }
			set { content = Adopt (value); }
		}

		public override IEnumerable<Element> LogicalChildren {
			get { return Only (content); }
		}
	}

	public class ScrollView : ContentView
	{
	}

	public class Label : View
	{
		public static readonly BindableProperty TextProperty = BindableProperty.Create ("Text", typeof(string), typeof(Label));
		public static readonly BindableProperty TextColorProperty = BindableProperty.Create ("TextColor", typeof(Color), typeof(Label), Color.Default);
		public static readonly BindableProperty FontSizeProperty = BindableProperty.Create ("FontSize", typeof(double), typeof(Label), 14.0);
		public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create ("FontAttributes", typeof(FontAttributes), typeof(Label), FontAttributes.None);

		public string Text { get { return (string)GetValue (TextProperty); } set { SetValue (TextProperty, value); } }
		public Color TextColor { get { return (Color)GetValue (TextColorProperty); } set { SetValue (TextColorProperty, value); } }
		public double FontSize { get { return (double)GetValue (FontSizeProperty); } set { SetValue (FontSizeProperty, value); } }
		public FontAttributes FontAttributes { get { return (FontAttributes)GetValue (FontAttributesProperty); } set { SetValue (FontAttributesProperty, value); } }
		public FormattedString FormattedText { get; set; }
		public TextAlignment XAlign { get; set; }
		public LineBreakMode LineBreakMode { get; set; }
	}

	public class Button : View
	{
		public static readonly BindableProperty TextColorProperty = BindableProperty.Create ("TextColor", typeof(Color), typeof(Button), Color.Default);
		public static readonly BindableProperty FontSizeProperty = BindableProperty.Create ("FontSize", typeof(double), typeof(Button), 14.0);

		public string Text { get; set; }
		public double FontSize { get { return (double)GetValue (FontSizeProperty); } set { SetValue (FontSizeProperty, value); } }
		public ICommand Command { get; set; }
		public event EventHandler Clicked;

		public void SendClicked ()
		{
			// Command gets null, as this stub has no CommandParameter, which Xamarin.Forms passes.
			Command?.Execute (null);
			Clicked?.Invoke (this, EventArgs.Empty);
		}
	}

	public class Entry : View
	{
		public static readonly BindableProperty TextColorProperty = BindableProperty.Create ("TextColor", typeof(Color), typeof(Entry), Color.Default);

		public string Text { get; set; }
		public string Placeholder { get; set; }
		public bool IsPassword { get; set; }
		public Keyboard Keyboard { get; set; } = Keyboard.Default;
	}

	public class Image : View
	{
		public static readonly BindableProperty SourceProperty = BindableProperty.Create ("Source", typeof(ImageSource), typeof(Image));

		public ImageSource Source { get { return (ImageSource)GetValue (SourceProperty); } set { SetValue (SourceProperty, value); } }
		public Aspect Aspect { get; set; }
	}

	public class ProgressBar : View
	{
		public double Progress { get; set; }

		public Task<bool> ProgressTo (double value, uint length, Easing easing)
		{
			// Like FadeTo, jumps to the value at once and returns true, the result Xamarin.Forms
			// gives for a cancelled animation.
			Progress = value;
			return Task.FromResult (true);
		}
	}

	public class MenuItem : Element
	{
		public string Text { get; set; }
		public ICommand Command { get; set; }
		public bool IsDestructive { get; set; }
		public event EventHandler Clicked;

		public void Activate ()
		{
			Command?.Execute (null);
			Clicked?.Invoke (this, EventArgs.Empty);
		}
	}

	public class ToolbarItem : MenuItem
	{
		public ToolbarItem ()
		{
		}

		public ToolbarItem (string name, string icon, Action activated, ToolbarItemOrder order = ToolbarItemOrder.Default, int priority = 0)
		{
			// icon, order and priority are ignored; Xamarin.Forms stores them as Icon, Order and
			// Priority.
			Text = name;
			Clicked += (sender, e) => activated ();
		}
	}

	public class Cell : Element
	{
		public double Height { get; set; } = -1;
		public IList<MenuItem> ContextActions { get; } = new List<MenuItem> ();
		public event EventHandler Tapped;

		public virtual void OnTapped ()
		{
			Tapped?.Invoke (this, EventArgs.Empty);
		}
	}

	public class TextCell : Cell
	{
		public static readonly BindableProperty TextProperty = BindableProperty.Create ("Text", typeof(string), typeof(TextCell));
		public static readonly BindableProperty DetailProperty = BindableProperty.Create ("Detail", typeof(string), typeof(TextCell));
		public static readonly BindableProperty TextColorProperty = BindableProperty.Create ("TextColor", typeof(Color), typeof(TextCell), Color.Default);
		public static readonly BindableProperty DetailColorProperty = BindableProperty.Create ("DetailColor", typeof(Color), typeof(TextCell), Color.Default);

		public string Text { get { return (string)GetValue (TextProperty); } set { SetValue (TextProperty, value); } }
		public string Detail { get { return (string)GetValue (DetailProperty); } set { SetValue (DetailProperty, value); } }
		public Color TextColor { get { return (Color)GetValue (TextColorProperty); } set { SetValue (TextColorProperty, value); } }
		public Color DetailColor { get { return (Color)GetValue (DetailColorProperty); } set { SetValue (DetailColorProperty, value); } }
		public ICommand Command { get; set; }

		public override void OnTapped ()
		{
			base.OnTapped ();
			Command?.Execute (null);
		}
	}

	public class ImageCell : TextCell
	{
		public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create ("ImageSource", typeof(ImageSource), typeof(ImageCell));

		public ImageSource ImageSource { get { return (ImageSource)GetValue (ImageSourceProperty); } set { SetValue (ImageSourceProperty, value); } }
	}

	public class EntryCell : Cell
	{
		public string Text { get; set; }
		public string Placeholder { get; set; }
	}

	public class ViewCell : Cell
	{
		View view;

		public View View {
			get { return view; }
			set {
				view = Adopt (value);
				value.BindingContext = BindingContext;
			}
		}

		public override IEnumerable<Element> LogicalChildren {
			get { return Only (view); }
		}
	}

	public class ListView : View
	{
		object selectedItem;

		public IEnumerable ItemsSource { get; set; }
		public DataTemplate ItemTemplate { get; set; }
		public DataTemplate GroupHeaderTemplate { get; set; }
		public BindingBase GroupDisplayBinding { get; set; }
		public bool IsGroupingEnabled { get; set; }
		public bool IsPullToRefreshEnabled { get; set; }
		public bool IsRefreshing { get; set; }
		public object Header { get; set; }
		public object Footer { get; set; }
		public Color SeparatorColor { get; set; }

		public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
		public event EventHandler<ItemTappedEventArgs> ItemTapped;
		public event EventHandler Refreshing;

		public object SelectedItem {
			get { return selectedItem; }
			set {
				if (Equals (selectedItem, value)) return;
				selectedItem = value;
				ItemSelected?.Invoke (this, new SelectedItemChangedEventArgs (value));
			}
		}

		public void BeginRefresh ()
		{
			IsRefreshing = true;
			Refreshing?.Invoke (this, EventArgs.Empty);
		}

		// What a person taps: the row of item.
		public void NotifyRowTapped (object item)
		{
			SelectedItem = item;
			ItemTapped?.Invoke (this, new ItemTappedEventArgs (item));
		}

		Cell MakeCell (DataTemplate template, object item)
		{
			var cell = template == null ? new TextCell { Text = item?.ToString () } : (Cell)template.CreateContent ();
			cell.Parent = this;
			cell.BindingContext = item;
			return cell;
		}

		// The rows as the platform makes them: group headers (when grouped) and a cell for each item, bound to it.
		public IReadOnlyList<Cell> TemplatedItems {
			// A fresh set of cells is built on each read, so handlers or values put on one read's
			// cells are gone on the next; Xamarin.Forms keeps the cells it made.
			get {
				var cells = new List<Cell> ();
				foreach (var entry in ItemsSource ?? new object[0]) {
					if (!IsGroupingEnabled) {
						cells.Add (MakeCell (ItemTemplate, entry));
						continue;
					}
					var header = MakeCell (GroupHeaderTemplate, entry);
					if (GroupHeaderTemplate == null && GroupDisplayBinding != null) header.SetBinding (TextCell.TextProperty, GroupDisplayBinding);
					cells.Add (header);
					cells.AddRange (((IEnumerable)entry).Cast<object> ().Select (item => MakeCell (ItemTemplate, item)));
				}
				return cells;
			}
		}

		public override IEnumerable<Element> LogicalChildren {
			get { return new [] { Header, Footer }.OfType<Element> ().Concat (TemplatedItems); }
		}
	}

	public class TableSection : Collection<Cell>
	{
		public TableSection (string title = null)
		{
			Title = title;
		}

		public string Title { get; set; }

		public void Add (IEnumerable<Cell> cells)
		{
			foreach (var cell in cells) Add (cell);
		}
	}

	public class TableRoot : Collection<TableSection>
	{
	}

	public class TableView : View
	{
		public TableRoot Root { get; set; } = new TableRoot ();
		public TableIntent Intent { get; set; }

		public override IEnumerable<Element> LogicalChildren {
			get { return Root.SelectMany (section => section); }
		}
	}
}
