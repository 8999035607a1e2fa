/*
 * Tracks which dialog view is shown in a hosted ContentControl, keeps a back stack of pages and
 * caches one view per type. Initialize must be called first to attach the host; CurrentViewModel
 * reads the DataContext of whatever the host shows. Navigate and GoBack here only record the key
 * and mode. Derived classes fill the back stack and cache through _backStack, TryGetViewFromCache
 * and AddViewToCache. Closing a dialog raises Closing and cleans views but keeps history, while
 * ClearNavigationHistory also empties the cache and the stack.
 */
using Luminar.UI.Interfaces;
using Luminar.UI.Models;
using Luminar.UI.ViewModels.Dialogs;
using Luminar5.UI.ViewModels.RightPanel.Library;
using Luminar5.UI.Views.RightPanel.Library.Panorama;
using Common.Infrastructure.Extensions;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using System.Windows.Navigation;

namespace Luminar5.UI.Models.Navigation
{
    public class NavigationService : INavigationService
    {
        protected Stack<UserControl> _backStack { get; } = new Stack<UserControl>();
        protected HdrMergeSettingsViewModel _settings;
        private Dictionary<Type, NavigationView> _cachedView = new Dictionary<Type, NavigationView>();

        public event Action Closing;
        public event Action ContentInitialized;
        public event Action DataUpdated;

        public ContentControl Content { get; private set; }

        /// <summary>
        /// Null when no host is attached, the host shows no FrameworkElement, or its DataContext is
        /// not a BaseNavigationViewModel.
        /// </summary>
        public BaseNavigationViewModel CurrentViewModel
        {
            get
            {
                var currentView = Content?.Content as FrameworkElement;
                return currentView?.DataContext as BaseNavigationViewModel;
            }
        }

        public string CurrentViewKey { get; set; }

        public object Parameter { get; set; }

        public NavigationMode CurrentMode { get; private set; }

        public void Initialize(ContentControl content)
        {
            Content = content;
            this.ContentInitialized?.Invoke();
        }

        public virtual void Navigate(string key, object parameter = null)
        {
            // Asking for the current key again changes nothing, so CurrentMode keeps its old
            // value.
            if (CurrentViewKey == key) return;
            CurrentMode = NavigationMode.New;
            CurrentViewKey = key;
        }

        public virtual void GoBack()
        {
            if (!CanGoBack()) return;
            RemoveBackEntry();
            CurrentMode = NavigationMode.Back;
        }

        /// <summary>
        /// Needs at least two entries, so the first page is never popped by GoBack.
        /// </summary>
        public bool CanGoBack()
        {
            return _backStack.Count > 1;
        }

        public void ClearNavigationHistoryExceptFirstPage()
        {
            // With 4 entries this pops 3. On an empty stack it is -1, and RemoveBackEntry then
            // pops nothing because Math.Min(-1, 0) is -1.
            int itemsToRemove = _backStack.Count - 1;
            RemoveBackEntry(itemsToRemove);
        }

        public void ClearNavigationHistory()
        {
            // Views are cleaned before the cache is cleared, because after that they can no longer
            // be reached.
            this.CleanViews();
            _cachedView.Clear();
            _backStack.Clear();
        }

        public void CloseDialog()
        {
            // Handlers run before the views are cleaned, so they still see them intact.
            Closing?.Invoke();
            this.CleanViews();
        }

        public void OnDataUpdated()
        {
            DataUpdated?.Invoke();
        }

        public void OnKeyDown(KeyEventArgs args)
        {
            CurrentViewModel?.KeyDownCommand(args);
        }

        /// <summary>
        /// The settings are stored only when the shown view model is an HdrMergeBracketsViewModel.
        /// Otherwise the call is ignored.
        /// </summary>
        public void UpdateSettings(HdrMergeSettingsViewModel settings)
        {
            if (this.CurrentViewModel is HdrMergeBracketsViewModel bracketsViewModel)
            {
                bracketsViewModel.UpdateSettings(settings);
                _settings = settings;
            }
        }

        public void CleanViews()
        {
            _cachedView.ForEachNullSafe(view => view.Value.Clean());
        }

        private void RemoveBackEntry(int entries = 1)
        {
            // Limits the count to the stack size, so asking for more entries than exist empties
            // the stack without throwing.
            var actualEntries = Math.Min(entries, _backStack.Count);
            for(int i = 0; i < actualEntries; ++i)
            {
                _backStack.Pop();
            }
        }

        protected NavigationView TryGetViewFromCache(Type type)
        {
            _cachedView.TryGetValue(type, out NavigationView view);
            return view;
        }

        protected void AddViewToCache(Type type, NavigationView view)
        {
            // TryAdd keeps the first view cached for a type. A later view of the same type is not
            // stored.
            _cachedView.TryAdd(type, view);
        }
    }
}
