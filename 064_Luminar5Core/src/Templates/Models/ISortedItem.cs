/*
 * Values that template items are sorted by: an integer order, name, creation and add-to-favorites
 * dates, and separate double orders for favorites and presets.
 */
using Common.Infrastructure.Presets;
using Common.Infrastructure.Presets.Serializing.DataModels;

namespace Luminar5.Core.Templates.Models;

    public interface ISortedItem
    {
        int Order { get; }

        string Name { get; }

        DateTime CreationDate { get; }

        DateTime AddToFavoritesDate { get; }

        double FavoritesOrder { get; }

        double PresetOrder { get; }
    }
