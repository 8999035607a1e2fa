/*
 * Internal calls that report an overlay deletion by Guid and file path, and purchased categories
 * being loaded.
 */
using Luminar5.Core.Overlays.Models;

namespace Luminar5.Core.Overlays.Notifiers;

internal interface IOverlaysReporter
{
    void DeleteOverlay(Guid guid, string filePath);

    void RaisePurchasedOverlaysLoaded(IReadOnlyCollection<IOverlayCategoryModel> overlays);
}
