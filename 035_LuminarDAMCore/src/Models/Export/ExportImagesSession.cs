/*
 * Keeps the list of images queued for export while a session is active, and mirrors removals into
 * the gallery's multi-selection. Start replaces the queue and marks the session active. Remove and
 * RemoveSelected act only while active: they rebuild the snapshot without the removed images,
 * unselect each one in the gallery, raise Changed and, when nothing is left, Emptied. Stop clears
 * the queue and puts the remaining images, or the current gallery image if the queue was empty,
 * back into the gallery multi-selection. Readers get the list and the membership test from one
 * snapshot object, which is swapped whole on each change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Enums.Analytics;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Logics;
using Common.Web.Helpers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;

namespace Luminar.DAM.Core.Models.Export;

public class ExportImagesSession : IExportImagesSession
{
    private readonly GalleryManager _galleryManager;

    /// <summary>
    /// Replaced whole on every change, so a reader holding the old snapshot still sees a matching
    /// list and index; volatile makes the new reference visible to other threads.
    /// </summary>
    private volatile ImagesSnapshot _snapshot = ImagesSnapshot.Empty;
    private volatile bool _isActive;


    public ExportImagesSession(GalleryManager galleryManager)
    {
        _galleryManager = galleryManager.OrThrowIfNull(nameof(galleryManager));
    }

    public event Action? Changed;
    public event Action? Emptied;

    public bool IsActive => _isActive;
    public IReadOnlyList<IDAMImageModel> Images => _snapshot.Images;

    public bool Contains(IDAMImageModel image)
    {
        // Null returns false at once; otherwise the lookup uses the snapshot's hash set instead of
        // scanning the list.
        return image != null && _snapshot.Index.Contains(image);
    }

    public void Start(IEnumerable<IDAMImageModel> images)
    {
        // Nulls are dropped, so the list and index never hold null, and a null argument gives an
        // empty but active session. Duplicates stay in the list but collapse to one entry in the
        // index.
        _snapshot = new ImagesSnapshot(images.OrEmptyIfNull().WhereNotNull().ToList());

        _isActive = true;
        Changed?.Invoke();
    }

    public void Remove(IEnumerable<IDAMImageModel> images)
    {
        Remove(images, null);
    }

    /// <summary>
    /// A null source means the call came through the public overload, so no analytics are sent.
    /// </summary>
    private void Remove(IEnumerable<IDAMImageModel> images, ExportQueueRemoveSourceEnum? source)
    {
        if (!_isActive)
        {
            return;
        }

        // Reads the snapshot once so the filter and the rebuild work on the same list.
        var snapshot = _snapshot;
        // Only images that are in the queue count, so removing images that are not queued raises
        // no events. Example: with queue A, B, C and input B, D, null, the set is {B}.
        var removedImages = new HashSet<IDAMImageModel>(images.OrEmptyIfNull().WhereNotNull()
            .Where(snapshot.Index.Contains));
        if (removedImages.Count == 0)
        {
            return;
        }

        _snapshot = new ImagesSnapshot(snapshot.Images.Where(image => !removedImages.Contains(image)).ToList());

        foreach (var image in removedImages)
        {
            image.RaiseImageUnselected();
            _galleryManager.RemoveImageFormMultiSelected(image);
        }

        if (source != null)
        {
            SendQueueRemoveAnalytics(removedImages, source.Value);
        }

        Changed?.Invoke();

        // Emptied fires after Changed, and only when this call left the queue with no images.
        if (!_snapshot.Images.HasItems())
        {
            Emptied?.Invoke();
        }
    }

    public void RemoveSelected(ExportQueueRemoveSourceEnum source)
    {
        if (!_isActive)
        {
            return;
        }

        // Removes the multi-selected images that are queued; when none qualify, the current
        // gallery image is used instead, but only if it is queued.
        var selectedImages = _galleryManager.GetMultiselectedImageModels().OrEmptyIfNull().Where(Contains).ToList();
        if (!selectedImages.HasItems())
        {
            var currentImage = _galleryManager.CurrentSelectedModel;
            if (Contains(currentImage))
            {
                selectedImages.Add(currentImage);
            }
        }

        Remove(selectedImages, source);
    }

    public void Stop()
    {
        if (!_isActive)
        {
            return;
        }

        // Captured before clearing so the selection can be restored from what the queue held.
        var currentImages = _snapshot.Images;

        _isActive = false;
        _snapshot = ImagesSnapshot.Empty;
        // An empty queue falls back to the current gallery image, or to no images if none is
        // selected, in which case the multi-selection just ends up cleared.
        var images = currentImages.HasItems() ? currentImages : GetCurrentImage();

        RestoreMultiselection(images);

        Changed?.Invoke();
    }

    private void SendQueueRemoveAnalytics(IEnumerable<IDAMImageModel> removedImages, ExportQueueRemoveSourceEnum source)
    {
        // Analytics are sent only while the export images module is the current one.
        if (!NavigationManager.Instance.IsCurrentModule(Common.Infrastructure.Enums.NavigationToViewEnum.ExportImages))
        {
            return;
        }

        // The size comes from the snapshot after removal, so removing 2 of 5 images reports 3 for
        // each removed image.
        var queueSize = _snapshot.Images.Count;
        foreach (var imageModel in removedImages)
        {
            ExportModeAnalytics.SendQueueRemove(source, queueSize, imageModel.Guid);
        }
    }

    private IReadOnlyList<IDAMImageModel> GetCurrentImage()
    {
        var currentImage = _galleryManager.CurrentSelectedModel;

        return currentImage != null ? [currentImage] : [];
    }

    private void RestoreMultiselection(IReadOnlyList<IDAMImageModel> images)
    {
        _galleryManager.ClearMultiselectedModels();
        _galleryManager.AddImagesToMultiselectedCollection(images, false);
    }

    private sealed class ImagesSnapshot
    {
        public static readonly ImagesSnapshot Empty = new(new List<IDAMImageModel>());

        public ImagesSnapshot(List<IDAMImageModel> images)
        {
            Images = images;
            Index = new HashSet<IDAMImageModel>(images);
        }

        public List<IDAMImageModel> Images { get; }
        public HashSet<IDAMImageModel> Index { get; }
    }
}
