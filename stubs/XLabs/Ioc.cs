// Stands in for XLabs.Ioc: a small working IoC container and the static resolver.
using System;
using System.Collections.Generic;

namespace XLabs.Ioc
{
	public interface IResolver
	{
		T Resolve<T> () where T : class;
	}

	public class SimpleContainer : IResolver
	{
		readonly Dictionary<Type, Func<IResolver, object>> factories = new Dictionary<Type, Func<IResolver, object>> ();

		public SimpleContainer Register<T> (Func<IResolver, T> factory) where T : class
		{
			factories [typeof(T)] = factory;
			return this;
		}

		public SimpleContainer Register<TInterface, TImplementation> () where TInterface : class where TImplementation : class, TInterface, new()
		{
			return Register<TInterface> (r => new TImplementation ());
		}

		public T Resolve<T> () where T : class
		{
			Func<IResolver, object> factory;
			return factories.TryGetValue (typeof(T), out factory) ? (T)factory (this) : null;
		}

		public IResolver GetResolver ()
		{
			return this;
		}
	}

	public static class Resolver
	{
		static IResolver current;

		public static bool IsSet {
			get { return current != null; }
		}

		public static void SetResolver (IResolver resolver)
		{
			current = resolver;
		}

		public static T Resolve<T> () where T : class
		{
			return current.Resolve<T> ();
		}
	}
}
