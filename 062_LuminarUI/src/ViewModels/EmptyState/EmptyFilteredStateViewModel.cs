/*
 * Decides whether the gallery is empty because active filters hide every image or because a
 * smart-filter node holds no images, and exposes a command that resets the filters. Besides the
 * base class's events, it listens to the current container's gallery image collection, so any
 * change to that collection re-runs UpdateVisibility. IsFilteredOut is recomputed as a side effect
 * of each emptiness check, which lets the view tell the filtered-out case apart from an empty
 * smart filter.
 */
using System.Collections.Specialized;
using System.Linq;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces.Gallery;
using Luminar.DAM.Core.Models.Filtering;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Core.Models.Nodes.SmartFilters;
using Luminar.DAM.Infrastructure.Enums;
using Luminar.UI.Interfaces;
using Luminar.DAM.Gallery.MenuItems.GalleryHeader.Filtering;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Extensions;
using Prism.Commands;
using Prism.Events;

namespace Luminar.UI.ViewModels.EmptyState;

public class EmptyFilteredStateViewModel : BaseEmptyStateViewModel
{
    private readonly IFilterMenuItemsCollection _filterMenuItems;

    public EmptyFilteredStateViewModel(
        MainContainer mainContainer,
        IEventAggregator eventAggregator,
        IDispatcher dispatcher,
        IFilterMenuItemsCollection filterMenuItems) : base(mainContainer, eventAggregator, dispatcher)
    {
        // The filter menu collection is required here because ResetFiltersCommand acts on it.
        _filterMenuItems = filterMenuItems.OrThrowIfNull(nameof(filterMenuItems));
    }

    private DelegateCommand _resetFiltersCommand;
    public DelegateCommand ResetFiltersCommand => _resetFiltersCommand ??= new(ResetFiltersCommandExecute);

    private bool _isFilteredOut;
    public bool IsFilteredOut
    {
        get => _isFilteredOut;
        private set => SetProperty(ref _isFilteredOut, value);
    }

    protected override bool IsEmptyState(CatalogNodeModel currentNode)
    {
        // Nothing counts as empty while the gallery still lists images; for example, a count of 3
        // returns false and leaves IsFilteredOut unchanged.
        if (currentNode == null || GetGalleryImagesCount() != 0)
        {
            return false;
        }

        // Filtered out means the node does have images but a non-trivial filter hides all of them.
        IsFilteredOut = HasActiveFilters(currentNode) && currentNode.HasImages();
        return IsFilteredOut || IsEmptySmartFilterNode(currentNode);
    }

    protected override void SubscribeContainerEvents()
    {
        base.SubscribeContainerEvents();
        // Guarded because Current can be null.
        if (MainContainer.Current != null)
        {
            MainContainer.Current.GalleryImagesCollection.CollectionChanged += OnGalleryImagesCollectionChanged;
        }
    }

    protected override void UnsubscribeContainerEvents()
    {
        base.UnsubscribeContainerEvents();
        if (MainContainer.Current != null)
        {
            MainContainer.Current.GalleryImagesCollection.CollectionChanged -= OnGalleryImagesCollectionChanged;
        }
    }

    private static bool HasActiveFilters(CatalogNodeModel currentNode)
    {
        // A map whose only keys are RawJpgPair or SortType counts as having no active filter.
        var attributesFilter = currentNode.ImagesFilter?.GetFilterSettings().AttributesFilter;
        return attributesFilter.HasItems() && 
               attributesFilter.Keys.Any(key => key != FilterTypeEnum.RawJpgPair && 
                                                key != FilterTypeEnum.SortType);
    }

    /// <summary>
    /// Excludes trash and all-photos nodes, which the trash and all-photos empty states cover, as
    /// well as mobile nodes.
    /// </summary>
    private static bool IsEmptySmartFilterNode(CatalogNodeModel currentNode) =>
        currentNode is SmartFilterNodeModel { IsTrash: false } &&
        currentNode is not AllPhotosNodeModel &&
        currentNode is not LuminarMobileNodeModel &&
        !currentNode.HasImages();

    /// <summary>
    /// Treats a missing container or collection as zero images.
    /// </summary>
    private int GetGalleryImagesCount() => MainContainer.Current?.GalleryImagesCollection?.Count ?? 0;

    private void OnGalleryImagesCollectionChanged(object sender, NotifyCollectionChangedEventArgs args) => UpdateVisibility();

    private void ResetFiltersCommandExecute() => _filterMenuItems.ResetFilters();
}
