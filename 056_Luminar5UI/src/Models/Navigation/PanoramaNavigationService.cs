/*
 * Navigation for the panorama wizard, keyed by PanoramaViews.ViewsDictionary. Navigate reuses a
 * cached page or creates one by reflection, shows it and pushes it on the back stack, and GoBack
 * displays the page on top of the stack after the base step. Keys not in the dictionary are passed
 * to the base only.
 */
using System;
using System.Linq;
using System.Windows;
using Luminar.UI.Interfaces;
using Luminar.UI.Models;
using Luminar5.UI.Views.RightPanel.Library.Panorama;

namespace Luminar5.UI.Models.Navigation
{
    /// <summary>
    /// Refers to panorama wizard
    /// </summary>
    public class PanoramaNavigationService : NavigationService, IPanoramaNavigationService
    {
        public override void Navigate(string key, object parameter = null)
        {
            base.Navigate(key, parameter);

            if (PanoramaViews.ViewsDictionary.ContainsKey(key))
            {
                var view = PanoramaViews.ViewsDictionary[key];

                var navigationView = TryGetViewFromCache(view);

                if (navigationView == null)
                {
                    navigationView = (NavigationView) Activator.CreateInstance(view);
                    AddViewToCache(view, navigationView);
                }

                Parameter = parameter;
                Content.Content = navigationView;

                _backStack.Push(navigationView);
            }
        }

        public override void GoBack()
        {
            base.GoBack();

            var previousView = _backStack.Peek();
            // A page type with no dictionary entry leaves CurrentViewKey null.
            CurrentViewKey = PanoramaViews.ViewsDictionary.FirstOrDefault(x => x.Value == previousView.GetType()).Key;
            Content.Content = previousView;
        }
    }
}
