/*
 * Drives the HDR merge wizard. Navigate resolves a key through HdrMergeViews.ViewsDictionary,
 * reuses or creates and caches the page, shows it in Content and pushes it on the back stack;
 * GoBack shows the page left on top of that stack. Three events relay wizard outcomes to
 * subscribers through the Raise methods.
 */
using System;
using System.Linq;
using System.Windows;
using Luminar.UI.Interfaces;
using Luminar.UI.Models;
using Luminar.UI.ViewModels.Dialogs;
using Luminar5.UI.Views.RightPanel.Library.Panorama;

namespace Luminar5.UI.Models.Navigation
{
    /// <summary>
    /// Refers to all the HDR Merge related wizards
    /// </summary>
    public class HdrMergeNavigationService : NavigationService, IHdrMergeNavigationService
    {
        public event Action NavigateToResult;
        public event Action Cancel;
        public event Action CancelWhileProcessing;

        public override void Navigate(string key, object parameter = null)
        {
            base.Navigate(key, parameter);

            if (HdrMergeViews.ViewsDictionary.ContainsKey(key))
            {
                var view = HdrMergeViews.ViewsDictionary[key];

                var navigationView = TryGetViewFromCache(view);

                if (navigationView == null)
                {
                    navigationView = (NavigationView) Activator.CreateInstance(view);
                    AddViewToCache(view, navigationView);
                }

                Parameter = parameter;
                Content.Content = navigationView;

                // Every navigation pushes, even when the same cached instance is shown again, so
                // the stack can hold one page object more than once.
                _backStack.Push(navigationView);
            }
        }

        public override void GoBack()
        {
            base.GoBack();

            var previousView = _backStack.Peek();
            // Reverse lookup by type: if no entry maps to the page's type, FirstOrDefault yields a
            // default pair and the key becomes null.
            CurrentViewKey = HdrMergeViews.ViewsDictionary.FirstOrDefault(x => x.Value == previousView.GetType()).Key;
            Content.Content = previousView;
        }

        public void RaiseNavigateToResult()
        {
            NavigateToResult?.Invoke();
        }

        public void RaiseCancel()
        {
            Cancel?.Invoke();
        }

        public void RaiseCancelProcessing()
        {
            CancelWhileProcessing?.Invoke();
        }

        public HdrMergeSettingsViewModel GetSettings()
        {
            return _settings;
        }
    }
}
