/*
 * Caches one filter view per FilterType name, so a view is built once and reused across rounds.
 * Within one round, started by Reset, the first request for a name takes the cached view (or
 * builds and stores one). Any later request in the same round builds a fresh view that is not
 * cached.
 */
using System;
using System.Collections.Generic;
using Common.Infrastructure.Enums;
using Luminar.Filters.Interfaces;
using Luminar4.Filters.ViewModels;

namespace Luminar4.Filters.Factories
{
    public class FiltersViewCache
    {
        #region Fields

        private readonly Dictionary<string, IFilterView> _viewsCache = new Dictionary<string, IFilterView>();
        private readonly HashSet<string> _usedItems = new HashSet<string>();

        #endregion

        public IFilterView GetOrAdd(FilterType key, Func<FilterType, IFilterView> factoryMethod)
        {
            return GetOrAdd(key, () => factoryMethod(key));
        }

        public IFilterView GetOrAdd(FilterType key, Func<IFilterView> factoryMethod, bool isCopy = false)
        {
            IFilterView view;

            // Copies use a separate key, for example "Sky_copy", and are always rebuilt on their
            // first request in a round, even when cached.
            string name = isCopy ? $"{key}_copy" : key.ToString();
            if (!_usedItems.Contains(name))
            {
                if (!_viewsCache.TryGetValue(name, out view) || isCopy)
                {
                    view = factoryMethod();
                    // A null result is not stored, so the next round calls the factory again.
                    if (view != null)
                        _viewsCache[name] = view;
                }
                _usedItems.Add(name);
            }
            else
            {
                // The name is already in use this round, so a separate, uncached instance is
                // built.
                view = factoryMethod();
            }

            return view;
        }

        public void ReplaceFilterView(FilterType key, IFilterView view)
        {
            var name = key.ToString();
            // Adds or overwrites the plain key without touching the used marks.
            if (_viewsCache.TryGetValue(name, out _))
                _viewsCache[name] = view;
            else
                _viewsCache.Add(name, view);
        }

        public void Remove(FilterType filterType)
        {
            _viewsCache.Remove(filterType.ToString());
        }

        public void Reset()
        {
            // Only the used marks are cleared; cached views stay for reuse.
            _usedItems.Clear();
        }
    }
}
