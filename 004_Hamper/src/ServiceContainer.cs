/*
 * Maps each registered type to a lazily built single instance: the factory runs on the first
 * Resolve, and later calls return that same object. Registering a type again replaces its entry,
 * and resolving an unregistered type throws.
 */
using System;
using System.Collections.Generic;

namespace Hamper
{
    public static class ServiceContainer
    {
        static readonly Dictionary<Type, Lazy<object>> services = new Dictionary<Type, Lazy<object>>();

        public static void Register<T>(Func<T> function)
        {
            services[typeof(T)] = new Lazy<object>(() => function());
        }

        public static T Resolve<T>()
        {
            return (T)Resolve(typeof(T));
        }

        public static object Resolve(Type type)
        {
			Lazy<object> service;
			if (services.TryGetValue (type, out service)) 
			{
				return service.Value;
			} 
			else {
				throw new Exception ("Service not found!");
			}
        }
    }
}
