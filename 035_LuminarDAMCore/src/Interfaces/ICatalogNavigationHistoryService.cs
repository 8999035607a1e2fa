/*
 * Defines back and forward catalog navigation, with an event that fires when either direction's
 * availability changes.
 */
using System;

namespace Luminar.DAM.Core.Interfaces
{
    public interface ICatalogNavigationHistoryService
    {
        event EventHandler CanNavigateChanged;

        bool CanGoBack { get; }

        bool CanGoForward { get; }

        void GoBack();

        void GoForward();
    }
}
