/*
 * Turns a category folder into a model in one of two ways. Free categories go through
 * CreateOverlayCategory, with every overlay read as Free. Purchased or membership packs go through
 * ReadOverlayCategory, which validates the config, names the pack from its translations and
 * returns null on any failure through ExecuteSafe. Both read config.json with ReadCategoryConfig
 * and map its Items to child folders with ReadOverlays.
 */
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using Common.Files.FileSystem;
using Common.Infrastructure.Common;
using Common.Infrastructure.Extensions;
using Luminar5.Core.Overlays.Models;
using Newtonsoft.Json;
using CategoryConfig = Luminar5.Core.Overlays.Serialization.DataModels.CategoryConfig;

namespace Luminar5.Core.Overlays.Serialization
{
    /// <summary>
    /// Reading one category folder: its config.json lists the overlay folders it holds (items).
    /// </summary>
    internal partial class OverlaysDeserializer
    {
        private IOverlayCategoryModel CreateOverlayCategory(IDirectoryInfo directory)
        {
            // Unlike the pack path, nothing here catches a failure reading or parsing config.json;
            // it reaches the caller.
            var categoryConfig = ReadCategoryConfig(directory);
            var overlays = ReadOverlays(directory, categoryConfig, OverlayType.Free);
            return CreateOverlayCategory(categoryConfig, overlays, directory);
        }

        /// <summary>
        /// A purchased or membership pack as one pack of its category; null when it can't be read,
        /// and no children when it holds no overlay.
        /// </summary>
        private OverlayPack ReadOverlayCategory(IDirectoryInfo directory, OverlayType overlayType)
        {
            return ExecuteHelper.ExecuteSafe(() =>
            {
                var categoryConfig = ReadCategoryConfig(directory);
                if (!IsOverlayCategoryConfigValid(categoryConfig))
                {
                    return null;
                }
                var overlays = ReadOverlays(directory, categoryConfig, overlayType);
                // The name stays null when the translations have no entry for the key.
                GetTranslations(directory).TryGetValue(NameLocalizationKey, out var name);
                return new OverlayPack(name, overlays.HasItems() ? overlays : null);
            });
        }

        private static CategoryConfig ReadCategoryConfig(IDirectoryInfo directory)
        {
            // Text that deserializes to null is tolerated further on, since ReadOverlays treats a
            // null config as having no items.
            return JsonConvert.DeserializeObject<CategoryConfig>(directory.GetFile(ConfigFileName).ReadAllText());
        }

        private IReadOnlyCollection<IOverlayModel> ReadOverlays(IDirectoryInfo directory, CategoryConfig categoryConfig, OverlayType overlayType)
        {
            // Item order is kept; names with no existing child folder, and overlays
            // CreateOverlaySafe cannot build, are dropped. For Items ["a", "b", "c"] with folder b
            // missing, the result holds a and c.
            return (categoryConfig?.Items ?? new List<string>())
                .Select(item => directory.GetChildDir(item))
                .Where(x => x is { Exists: true })
                .Select(x => CreateOverlaySafe(x, overlayType))
                .WhereNotNull()
                .ToArray();
        }
    }
}
