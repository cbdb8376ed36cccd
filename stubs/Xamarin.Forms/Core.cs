// Stands in for Xamarin.Forms (core): bindable objects, bindings, templates, messaging, dependency service, the main thread and the application.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
	public enum BindingMode { Default, TwoWay, OneWay }

	public class BindableProperty
	{
		public string PropertyName { get; private set; }
		public Type ReturnType { get; private set; }
		public object DefaultValue { get; private set; }
		public BindingMode DefaultBindingMode { get; private set; }

		public static BindableProperty Create (string propertyName, Type returnType, Type declaringType, object defaultValue = null, BindingMode defaultBindingMode = BindingMode.OneWay)
		{
			return new BindableProperty { PropertyName = propertyName, ReturnType = returnType, DefaultValue = defaultValue, DefaultBindingMode = defaultBindingMode };
		}

		public static BindableProperty Create<TDeclarer, TPropertyType> (Expression<Func<TDeclarer, TPropertyType>> getter, TPropertyType defaultValue, BindingMode defaultBindingMode = BindingMode.OneWay)
		{
			var name = ((MemberExpression)getter.Body).Member.Name;
			return Create (name, typeof(TPropertyType), typeof(TDeclarer), defaultValue, defaultBindingMode);
		}
	}

	public abstract class BindingBase
	{
		public BindingMode Mode { get; set; }
	}

	public class Binding : BindingBase
	{
		public string Path { get; set; }

		public Binding (string path, BindingMode mode = BindingMode.Default)
		{
			Path = path;
			Mode = mode;
		}

		// Reads the path from source; false where a part of it is missing (the target keeps its default).
		internal bool TryRead (object source, out object value)
		{
			value = source;
			foreach (var part in Path.Split ('.')) {
				var prop = value?.GetType ().GetProperty (part);
				if (prop == null) return false;
				value = prop.GetValue (value);
			}
			return true;
		}
	}

	public class BindableObject : INotifyPropertyChanged
	{
		readonly Dictionary<BindableProperty, object> values = new Dictionary<BindableProperty, object> ();
		readonly Dictionary<BindableProperty, Binding> bindings = new Dictionary<BindableProperty, Binding> ();
		object bindingContext;

		public event PropertyChangedEventHandler PropertyChanged;

		public object BindingContext {
			get { return bindingContext; }
			set {
				if (bindingContext is INotifyPropertyChanged old) old.PropertyChanged -= SourceChanged;
				bindingContext = value;
				if (value is INotifyPropertyChanged now) now.PropertyChanged += SourceChanged;
				foreach (var p in bindings.Keys.ToList ()) ApplyBinding (p);
				OnBindingContextChanged ();
			}
		}

		void SourceChanged (object sender, PropertyChangedEventArgs e)
		{
			// Only the first part of each path is watched. A change deeper in a path such as "A.B"
			// reapplies nothing, whereas Xamarin.Forms watches every part.
			foreach (var p in bindings.Where (b => b.Value.Path.Split ('.')[0] == e.PropertyName).Select (b => b.Key).ToList ()) ApplyBinding (p);
		}

		public object GetValue (BindableProperty property)
		{
			object value;
			return values.TryGetValue (property, out value) ? value : property.DefaultValue;
		}

		public void SetValue (BindableProperty property, object value)
		{
			value = Convert (value, property.ReturnType);
			if (Equals (GetValue (property), value) && values.ContainsKey (property)) return;
			values [property] = value;
			OnPropertyChanged (property.PropertyName);
			Binding binding;
			if (bindings.TryGetValue (property, out binding) && (binding.Mode == BindingMode.TwoWay || binding.Mode == BindingMode.Default && property.DefaultBindingMode == BindingMode.TwoWay))
				WriteBack (binding, value);
		}

		void WriteBack (Binding binding, object value)
		{
			var parts = binding.Path.Split ('.');
			var owner = parts.Length == 1 ? bindingContext : null;
			if (parts.Length > 1 && !new Binding (string.Join (".", parts.Take (parts.Length - 1))).TryRead (bindingContext, out owner)) return;
			var prop = owner?.GetType ().GetProperty (parts.Last ());
			if (prop != null && prop.CanWrite && !Equals (prop.GetValue (owner), value)) prop.SetValue (owner, value);
		}

		public void SetBinding (BindableProperty targetProperty, BindingBase binding)
		{
			bindings [targetProperty] = (Binding)binding;
			ApplyBinding (targetProperty);
		}

		void ApplyBinding (BindableProperty property)
		{
			object value;
			if (bindingContext != null && bindings [property].TryRead (bindingContext, out value)) SetValue (property, value);
		}

		internal static object Convert (object value, Type type)
		{
			if (value == null || type.IsInstanceOfType (value)) return value;
			var implicitOp = type.GetMethods (BindingFlags.Public | BindingFlags.Static)
				.FirstOrDefault (m => m.Name == "op_Implicit" && m.ReturnType == type && m.GetParameters ()[0].ParameterType.IsInstanceOfType (value));
			if (implicitOp != null) return implicitOp.Invoke (null, new [] { value });
			return type == typeof(string) ? value.ToString () : System.Convert.ChangeType (value, type);
		}

		protected virtual void OnPropertyChanged ([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke (this, new PropertyChangedEventArgs (propertyName));
		}

		protected virtual void OnBindingContextChanged ()
		{
		}
	}

	public class DataTemplate
	{
		readonly Func<object> loadTemplate;
		readonly List<Action<BindableObject>> setters = new List<Action<BindableObject>> ();

		public DataTemplate (Type type) : this (() => Activator.CreateInstance (type))
		{
		}

		public DataTemplate (Func<object> loadTemplate)
		{
			this.loadTemplate = loadTemplate;
		}

		public void SetBinding (BindableProperty property, BindingBase binding)
		{
			setters.Add (o => o.SetBinding (property, binding));
		}

		public void SetBinding (BindableProperty property, string path)
		{
			SetBinding (property, new Binding (path));
		}

		public void SetValue (BindableProperty property, object value)
		{
			setters.Add (o => o.SetValue (property, value));
		}

		public object CreateContent ()
		{
			var content = loadTemplate ();
			if (content is BindableObject bindable) setters.ForEach (s => s (bindable));
			return content;
		}
	}

	public class Element : BindableObject
	{
		public Element Parent { get; set; }

		public virtual IEnumerable<Element> LogicalChildren {
			get { return Enumerable.Empty<Element> (); }
		}

		// Makes child this element's own: its parent, and the one logical child listed by Only.
		protected T Adopt<T> (T child) where T : Element
		{
			if (child != null) child.Parent = this;
			return child;
		}

		protected static IEnumerable<Element> Only (Element child)
		{
			return child == null ? Enumerable.Empty<Element> () : new [] { child };
		}

		protected override void OnBindingContextChanged ()
		{
			// Every logical child gets this context, even one given its own. Xamarin.Forms leaves
			// a child's own context in place.
			foreach (var child in LogicalChildren) child.BindingContext = BindingContext;
		}
	}

	public class Command : ICommand
	{
		readonly Action<object> execute;

		public Command (Action<object> execute)
		{
			this.execute = execute;
		}

		public Command (Action execute) : this (o => execute ())
		{
		}

		public event EventHandler CanExecuteChanged;

		/// <summary>
		/// There is no can-execute predicate, and CanExecuteChanged is never raised, unlike
		/// Xamarin.Forms' Command.
		/// </summary>
		public bool CanExecute (object parameter)
		{
			return true;
		}

		public void Execute (object parameter)
		{
			execute (parameter);
		}
	}

	public static class MessagingCenter
	{
		/// <summary>
		/// Subscribers are held strongly and there is no Unsubscribe. Xamarin.Forms holds
		/// subscribers weakly and can remove them.
		/// </summary>
		static readonly List<Tuple<object, string, Action<object, object>>> subscriptions = new List<Tuple<object, string, Action<object, object>>> ();

		public static void Subscribe<TSender, TArgs> (object subscriber, string message, Action<TSender, TArgs> callback) where TSender : class
		{
			lock (subscriptions) subscriptions.Add (Tuple.Create<object, string, Action<object, object>> (subscriber, message, (s, a) => {
				if (s is TSender sender && a is TArgs args) callback (sender, args);
			}));
		}

		public static void Send<TSender, TArgs> (TSender sender, string message, TArgs args) where TSender : class
		{
			List<Tuple<object, string, Action<object, object>>> current;
			lock (subscriptions) current = subscriptions.Where (s => s.Item2 == message).ToList ();
			current.ForEach (s => s.Item3 (sender, args));
		}
	}

	public static class DependencyService
	{
		static readonly List<Type> types = new List<Type> ();
		static readonly Dictionary<Type, object> instances = new Dictionary<Type, object> ();

		public static void Register<T> () where T : class
		{
			// Only types registered here are found; Dependency assembly attributes are not
			// scanned. The last registered type that fits wins.
			types.Add (typeof(T));
		}

		public static T Get<T> () where T : class
		{
			var type = types.LastOrDefault (t => typeof(T).IsAssignableFrom (t));
			if (type == null) return null;
			object instance;
			if (!instances.TryGetValue (type, out instance)) instances [type] = instance = Activator.CreateInstance (type);
			return (T)instance;
		}
	}

	public enum TargetPlatform { Other, iOS, Android }

	public static class Device
	{
		static readonly BlockingCollection<Action> queue = new BlockingCollection<Action> ();

		static Device ()
		{
			// One background thread named "main" plays the part of the UI thread. An exception is
			// only printed and the loop goes on, where an app would crash.
			var mainThread = new Thread (() => {
				SynchronizationContext.SetSynchronizationContext (new MainThreadContext ());
				foreach (var action in queue.GetConsumingEnumerable ()) {
					try {
						action ();
					} catch (Exception e) {
						Console.Error.WriteLine ("unhandled: " + e);
					}
				}
			}) { IsBackground = true, Name = "main" };
			mainThread.Start ();
		}

		class MainThreadContext : SynchronizationContext
		{
			public override void Post (SendOrPostCallback d, object state)
			{
				queue.Add (() => d (state));
			}
		}

		public static TargetPlatform OS { get; set; }

		public static void OnPlatform (Action iOS = null, Action Android = null, Action WinPhone = null, Action Default = null)
		{
			var action = OS == TargetPlatform.iOS ? iOS : OS == TargetPlatform.Android ? Android : OS == TargetPlatform.Other ? null : WinPhone;
			(action ?? Default)?.Invoke ();
		}

		public static T OnPlatform<T> (T iOS, T Android, T WinPhone)
		{
			return OS == TargetPlatform.Android ? Android : OS == TargetPlatform.iOS ? iOS : WinPhone;
		}

		public static void BeginInvokeOnMainThread (Action action)
		{
			queue.Add (action);
		}

		public static Task InvokeOnMainThreadAsync (Action action)
		{
			return InvokeOnMainThreadAsync (() => { action (); return true; });
		}

		/// <summary>
		/// The function is always queued, even from the main thread, where Xamarin.Forms runs it at
		/// once. Because continuations run asynchronously, awaiters do not resume inside the queue
		/// loop.
		/// </summary>
		public static Task<T> InvokeOnMainThreadAsync<T> (Func<T> func)
		{
			var result = new TaskCompletionSource<T> (TaskCreationOptions.RunContinuationsAsynchronously);
			queue.Add (() => {
				try {
					result.SetResult (func ());
				} catch (Exception e) {
					result.SetException (e);
				}
			});
			return result.Task;
		}

		public static void StartTimer (TimeSpan interval, Func<bool> callback)
		{
			Task.Delay (interval).ContinueWith (t => BeginInvokeOnMainThread (() => {
				if (callback ()) StartTimer (interval, callback);
			}));
		}

		/// <summary>
		/// This only prints; no browser opens.
		/// </summary>
		public static void OpenUri (Uri uri)
		{
			Console.WriteLine ("open: " + uri.AbsoluteUri);
		}
	}

	public class Application : Element
	{
		Page mainPage;
		bool shown;
		internal readonly List<Page> ModalStack = new List<Page> ();

		public static Application Current { get; set; }

		public Application ()
		{
			Current = this;
		}

		public Page MainPage {
			get { return mainPage; }
			set {
				if (shown && ModalStack.Count == 0) mainPage?.SendDisappearing ();
				mainPage = value;
				value.Parent = this;
				if (shown && ModalStack.Count == 0) value.SendAppearing ();
			}
		}

		internal Page TopPage {
			get { return ModalStack.Count > 0 ? ModalStack.Last () : mainPage; }
		}

		// Called by the platform when the application is shown.
		public void SendShown ()
		{
			shown = true;
			mainPage?.SendAppearing ();
			OnStart ();
		}

		public void SendSleep ()
		{
			OnSleep ();
		}

		public void SendResume ()
		{
			OnResume ();
		}

		protected virtual void OnStart ()
		{
		}

		protected virtual void OnSleep ()
		{
		}

		protected virtual void OnResume ()
		{
		}
	}
}
