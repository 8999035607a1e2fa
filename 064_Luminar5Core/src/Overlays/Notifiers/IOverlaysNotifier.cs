/*
 * Events raised when an overlay is removed and when purchased overlay categories have loaded.
 */
using Luminar5.Core.Overlays.Models;

namespace Luminar5.Core.Overlays.Notifiers;

public interface IOverlaysNotifier
    {
        event Action<Guid, string> OverlayRemoved;
        event Action<IReadOnlyCollection<IOverlayCategoryModel>> PurchasedOverlaysLoaded;
    }
