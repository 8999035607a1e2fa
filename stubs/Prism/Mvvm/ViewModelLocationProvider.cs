// Stand-in for Prism.Mvvm (not served by any registry here): the factories that give each view type its view model.
using System;
using System.Collections.Concurrent;

namespace Prism.Mvvm
{
    public static class ViewModelLocationProvider
    {
        private static readonly ConcurrentDictionary<Type, Func<object>> Factories = new ConcurrentDictionary<Type, Func<object>>();

        public static void Register<T>(Func<object> factory)
        {
            Factories[typeof(T)] = factory;
        }
    }
}
