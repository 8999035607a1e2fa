/*
 * Read-only access to all loaded overlays and categories, plus the user category and the user
 * overlay that matches a given file.
 */
using System.IO;
using Luminar5.Core.Overlays.Models;

namespace Luminar5.Core.Overlays.Factories;

public interface IOverlaysStorage
{
    IReadOnlyCollection<IOverlayModel> GetAllOverlays();

    IReadOnlyCollection<IOverlayCategoryModel> GetAllOverlayCategories();

    IOverlayCategoryModel GetUserCategory();

    IOverlayModel GetUserOverlay(FileInfo file);
}
