/*
 * Holds the set of multi-selected image view models together with a sorted set of their positions
 * in the gallery list. Callers pass each image's index, so the two sets stay matched only when the
 * index given is the image's current position. Each change also sets the image's multi-selected
 * flag, is mirrored to GalleryManager and raises CollectionChanged. The sorted indexes support
 * first and last lookups and a wrap-around walk to the previous or next selected image.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

using System.Linq;
using Common.Infrastructure.Extensions;
using Luminar.DAM.Core.Interfaces.Gallery;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;

namespace Luminar.DAM.Core.Collections
{
    public class MultiselectedImagesCollection : INotifyCollectionChanged
    {
        #region private
        private readonly HashSet<IGalleryImageViewModel> _multiselectedImages;
        private readonly GalleryManager _galleryManager;
        /// <summary>
        /// Holds positions in the owning gallery list, not positions within the selection.
        /// </summary>
        private readonly SortedSet<int> _sortedSelectedImagesIndexes;
        #endregion

        #region properties
        public int Count => _multiselectedImages.Count;

        /// <summary>
        /// Gives 0 when nothing is selected, because LastOrDefault returns the int default;
        /// GetMinSelectedImageIndex returns -1 instead.
        /// </summary>
        public int LastSelectedIndex => _sortedSelectedImagesIndexes.LastOrDefault();

        public int FirstSelectedIndex => _sortedSelectedImagesIndexes.FirstOrDefault();
        #endregion

        #region constructor
        public MultiselectedImagesCollection(GalleryManager galleryManager)
        {
            _galleryManager = galleryManager.OrThrowIfNull(nameof(galleryManager));
            _multiselectedImages = new HashSet<IGalleryImageViewModel>();
            _sortedSelectedImagesIndexes = new SortedSet<int>();
        }
        #endregion

        #region public methods

        public void Add(IGalleryImageViewModel image, int imageIndex)
        {
            if (image == null)
            {
                throw new ArgumentNullException(nameof(image));
            }

            // HashSet.Add returns false for an image that is already present, so a duplicate sets
            // no flag, stores no index and raises no event.
            if (_multiselectedImages.Add(image))
            {
                image.SetIsMultiSelected(true);
                _sortedSelectedImagesIndexes.Add(imageIndex);
                _galleryManager.AddImageToMultiselectedCollection(image.Model.DamModel, true);

                RaiseCollectionChanged(NotifyCollectionChangedAction.Add, image);
            }
        }

        public int GetPreviousIndexInMultiselect(int imageIndex)
        {
            var returnValue = -1;

            if (_multiselectedImages.Count > 1)
            {
                // Finds the position of imageIndex in the sorted order and steps back, wrapping.
                // Example: indexes {2, 5, 9} with imageIndex 2 give position -1, which wraps to 2,
                // so the result is 9. An index not in the set gives -2 and also wraps to the last
                // entry.
                var currentIndex = _sortedSelectedImagesIndexes.ToList().IndexOf(imageIndex) - 1;

                if (currentIndex < 0)
                {
                    currentIndex = _sortedSelectedImagesIndexes.Count - 1;
                }

                returnValue = _sortedSelectedImagesIndexes.ElementAt(currentIndex);
            }

            return returnValue;
        }

        public int GetNextIndexInMultiselect(int imageIndex)
        {
            var returnValue = -1;

            if (_multiselectedImages.Count > 1)
            {
                // Same walk forward. With {2, 5, 9} and imageIndex 9, position 3 wraps to 0 and
                // the result is 2. An index not in the set gives position 0, so the result is the
                // first entry.
                var currentIndex = _sortedSelectedImagesIndexes.ToList().IndexOf(imageIndex) + 1;

                if (currentIndex >= _sortedSelectedImagesIndexes.Count)
                {
                    currentIndex = 0;
                }

                returnValue = _sortedSelectedImagesIndexes.ElementAt(currentIndex);
            }

            return returnValue;
        }

        public void Remove(IGalleryImageViewModel image, int imageIndex)
        {
            if (image == null)
            {
                throw new ArgumentNullException(nameof(image));
            }

            if (_multiselectedImages.Contains(image))
            {
                image.SetIsMultiSelected(false);
                _multiselectedImages.Remove(image);
                // Removes the index by value. Passing an index other than the stored one leaves a
                // stale entry in the sorted set.
                _sortedSelectedImagesIndexes.Remove(imageIndex);
                _galleryManager.RemoveImageFormMultiSelected(image.Model.DamModel);

                RaiseCollectionChanged(NotifyCollectionChangedAction.Remove, image);
            }
        }

        public void AddRange(List<IGalleryImageViewModel> images, int startIndex, int endIndex)
        {
            if (images == null)
            {
                throw new ArgumentNullException(nameof(images));
            }

            // Images that were already selected are flagged again. Every index from startIndex to
            // endIndex is stored, and the whole list is sent to the manager whether or not the
            // images are new.
            _multiselectedImages.UnionWith(images);

            foreach (var image in _multiselectedImages)
            {
                image.SetIsMultiSelected(true);
            }

            FillSelectedImagesIndexes(startIndex, endIndex);
            _galleryManager.AddImagesToMultiselectedCollection(images.Select(image => image.Model.DamModel), false);

            // A single Add event is raised even when the range added nothing new.
            RaiseCollectionChanged(NotifyCollectionChangedAction.Add);
        }

        public void Clear()
        {
            // The event and the manager reset happen only when something was selected. The index
            // set is cleared in every case.
            if (_multiselectedImages.Any())
            {
                foreach (var image in _multiselectedImages)
                {
                    image.SetIsMultiSelected(false);
                }

                _multiselectedImages.Clear();
                _galleryManager.ClearMultiselectedModels();

                // The event is raised after the set has already been emptied.
                RaiseCollectionChanged(NotifyCollectionChangedAction.Remove);
            }

            _sortedSelectedImagesIndexes.Clear();
        }

        public bool Contains(IGalleryImageViewModel image)
        {
            if (image == null)
            {
                throw new ArgumentNullException(nameof(image));
            }

            return _multiselectedImages.Contains(image);
        }

        public int GetMinSelectedImageIndex()
        {
            if (!_sortedSelectedImagesIndexes.Any())
            {
                return -1;
            }

            return _sortedSelectedImagesIndexes.First();
        }

        public void TryUpdateCurrentImageIndex(IGalleryImageViewModel image, int imageIndex)
        {
            // Applies only while exactly one image is selected. A moved index is fixed by clearing
            // and re-adding, which raises a Remove event followed by an Add event.
            if (_multiselectedImages.Count == 1 && image != null)
            {
                if (!_sortedSelectedImagesIndexes.Contains(imageIndex))
                {
                    Clear();
                    Add(image, imageIndex);
                }
            }
        }
        #endregion

        #region internal
        internal void ClearSuperSelection()
        {
            // Clears the flag on the first super-selected member it finds; an anchor that is
            // outside the set is left alone.
            _multiselectedImages.FirstOrDefault(x => x.IsSuperSelected)?.SetSuperSelected(false);
        }
        #endregion

        #region private methods
        private void FillSelectedImagesIndexes(int startIndex, int endIndex)
        {
            for (int i = startIndex; i <= endIndex; i++)
            {
                _sortedSelectedImagesIndexes.Add(i);
            }
        }

        #endregion

        #region INotifyCollectionChanged
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        private void RaiseCollectionChanged(NotifyCollectionChangedAction action)
        {
            if (CollectionChanged != null)
            {
                // HashSet is not an IList, so this resolves to the single-item constructor and the
                // live set object itself is passed as the changed item.
                var eventArgs = new NotifyCollectionChangedEventArgs(action, _multiselectedImages);
                CollectionChanged?.Invoke(this, eventArgs);
            }
        }
        #endregion

        public List<IDAMImageModel> GetAllModels()
        {
            // Returns a new list of the models, so later selection changes do not alter it.
            return _multiselectedImages.Select(x => x.Model.DamModel).ToList();
        }

        private void RaiseCollectionChanged(NotifyCollectionChangedAction action, object item)
        {
            if (CollectionChanged != null)
            {
                var eventArgs = new NotifyCollectionChangedEventArgs(action, item);
                CollectionChanged?.Invoke(this, eventArgs);
            }
        }
    }
}
