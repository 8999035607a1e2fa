/*
 * Reads overlay categories. DeserializeAsync loads them all, and TryDeserializeOverlays parses one
 * collections directory. OverlaysChanged passes a changed category together with its type.
 */
using System.IO.Abstractions;
using Luminar5.Core.Overlays.Models;

namespace Luminar5.Core.Overlays.Serialization;

public interface IOverlaysDeserializer
{
    event Action<IOverlayCategoryModel, OverlayType> OverlaysChanged;

    Task DeserializeAsync();

    bool TryDeserializeOverlays(IDirectoryInfo collectionsDirectory, out IReadOnlyCollection<IOverlayCategoryModel> overlays);
}
