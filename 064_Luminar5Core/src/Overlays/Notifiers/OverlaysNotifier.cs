/*
 * Relays overlay removal and the loading of purchased overlays to subscribers as events, and
 * serves as both the notifier and the reporter interface.
 */
using Luminar5.Core.Overlays.Models;
using System;
using System.Collections.Generic;

namespace Luminar5.Core.Overlays.Notifiers
{
    internal class OverlaysNotifier : IOverlaysNotifier, IOverlaysReporter
    {
        public event Action<Guid, string> OverlayRemoved;
        public event Action<IReadOnlyCollection<IOverlayCategoryModel>> PurchasedOverlaysLoaded;

        /// <summary>
        /// Deletes nothing itself: it only raises OverlayRemoved with the given id and path, and
        /// does nothing when no handler is attached.
        /// </summary>
        public void DeleteOverlay(Guid guid, string filePath)
        {
            OverlayRemoved?.Invoke(guid, filePath);
        }

        public void RaisePurchasedOverlaysLoaded(IReadOnlyCollection<IOverlayCategoryModel> overlays)
        {
            PurchasedOverlaysLoaded?.Invoke(overlays);
        }
    }
}
