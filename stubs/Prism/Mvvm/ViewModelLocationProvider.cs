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

        /// <summary>
        /// Gives the view the view model registered for its type, through the callback; a view
        /// whose type has none registered gets nothing.
        /// </summary>
        public static void AutoWireViewModelChanged(object view, Action<object, object> setDataContextCallback)
        {
            if (view != null && Factories.TryGetValue(view.GetType(), out var factory))
            {
                setDataContextCallback(view, factory());
            }
        }
    }
}
