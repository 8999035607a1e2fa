/*
 * A template collection: a sortable, navigable container of templates with images, descriptions, a
 * Guid string, promo and purchase data, and its own favorite order. GetIsSameDirectory and GetIs
 * match a collection against a folder or a template type.
 */
using System.IO.Abstractions;
using Luminar5.Core.Templates.Navigation;

namespace Luminar5.Core.Templates.Models;

public interface INewTemplateCollectionModel : ISuggestedItem, IChildContainer<INewTemplateModel>, ISortedItem, INavigationItem, IVisualItem
    {
        string AnalyticsName { get; }

        string Guid { get; }

        bool IsPromoVersion { get; }

        string PurchaseLink { get; }

        bool IsFavorite { get; }

        event Action<bool> IsFavoriteChanged;

        void SetFavorite(bool isChecked);

        void UpdateFavoriteOrder(double order);

        void RemoveFromDisk();

        string GetParentGuid();

        bool GetIsSameDirectory(IDirectoryInfo directory);

        bool GetIs(TemplateType templateType);
    }
