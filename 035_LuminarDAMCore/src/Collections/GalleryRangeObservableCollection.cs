using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Common.Infrastructure.Extensions;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Interfaces.Gallery;

namespace Luminar.DAM.Core.Collections;

/// <summary>
/// Implements the GalleryRangeObservableCollection to preserve the view's scroll offset.
/// </summary>
public class GalleryRangeObservableCollection<T> : ObservableCollection<T>, IResetGalleryProvider
{
    private bool _suppressNotification;
    private ResetGalleryType _pendingResetType;

    /// <summary>
    /// Reading the reset kind clears it back to None, so each recorded kind is handled by one
    /// refresh only.
    /// </summary>
    ResetGalleryType IResetGalleryProvider.ConsumeResetType()
    {
        var result = _pendingResetType;
        _pendingResetType = ResetGalleryType.None;
        return result;
    }

    protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
        if (!_suppressNotification)
            base.OnCollectionChanged(e);
    }

    public void ReplaceFullPreserveOffset(IEnumerable<T> list)
    {
        Replace(list, ResetGalleryType.FullPreserveOffset);
    }

    public void ReplaceFullScrollToSelected(IEnumerable<T> list)
    {
        Replace(list, ResetGalleryType.FullScrollToSelected);
    }

    /// <summary>
    /// Clears the collection and adds the specified items,
    /// recording the <see cref="ResetGalleryType"/> for the view.
    /// </summary>
    /// <param name="list">
    /// The list of media items to be added.
    /// </param>
    /// <param name="kind">
    /// Specifies how the gallery should be reset.
    /// </param>
    /// <remarks>
    /// This method temporarily suppresses collection change notifications to perform a single,
    /// consolidated <see cref="CollectionChanged"/> event at the end of the operation.
    /// </remarks>
    public void Replace(IEnumerable<T> list, ResetGalleryType kind)
    {
        list.VerifyNotNull();

        // Clearing and refilling raise no events until the final Reset.
        _suppressNotification = true;
        ClearItems();

        // Add all provided items. When resetting to an empty view, simply skip adding.
        foreach (var item in list)
        {
            Add(item);
        }

        _suppressNotification = false;
        _pendingResetType = kind;
        // Listeners get one Reset after the whole batch, not an event per item; the reset kind is
        // set just before it so the view can read it while handling the event.
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }

    public void RemoveRange(IEnumerable<T> list)
    {
        _suppressNotification = true;
        foreach (var item in list.OrEmptyIfNull())
        {
            Remove(item);
        }
        _suppressNotification = false;

        // Removed items are reported as one Reset that keeps the scroll offset.
        _pendingResetType = ResetGalleryType.FullPreserveOffset;
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }

    /// <summary>
    /// Adds multiple items to the gallery collection.
    /// </summary>
    /// <param name="list">
    /// The collection of items to add. A null list adds nothing.
    /// </param>
    public void AddRange(IEnumerable<T> list)
    {
        foreach (var item in list.OrEmptyIfNull())
        {
            // Each Add here still raises its own Add event, and the Append kind is only recorded
            // when at least one item arrives.
            _pendingResetType = ResetGalleryType.Append;
            Add(item);
        }
    }

    public void Insert(int index, T item, int maxItemsCount)
    {
        _suppressNotification = true;
        // Items are trimmed from the end until there is room for one more, so after the insert the
        // count is at most maxItemsCount.
        var trimmed = false;
        while (Count >= maxItemsCount)
        {
            RemoveAt(Count - 1);
            trimmed = true;
        }

        _suppressNotification = false;

        // Any trimming above is reported as one Reset that keeps the scroll offset; the insert raises its own event.
        if (trimmed)
        {
            _pendingResetType = ResetGalleryType.FullPreserveOffset;
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        Insert(index > Count ? Count : index, item);
    }
}
