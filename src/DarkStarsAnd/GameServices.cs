using System;
using System.Collections.Generic;

namespace DarkStarsAnd
{
    // The registry that Game1 fills before the first state is made.
    static class GameServices
    {
        private static Dictionary<Type, object> services = new Dictionary<Type, object>();

        public static void AddService<T>(T service)
        {
            services[typeof(T)] = service;
        }

        public static T GetService<T>()
        {
            return (T)services[typeof(T)];
        }
    }
}
