/*
 * Tracks which gallery view models are multi-selected: a hash set holds the view models, and a
 * sorted set holds the gallery indexes that the caller passes with them. Each change also sets the
 * view model's multi-selected flag, mirrors the DAM models into the gallery manager and raises
 * CollectionChanged. The indexes are not derived from the images, so callers must pass Remove the
 * same index they passed to Add.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Prism.Events;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Gallery.VIewModels;
using Luminar.DAM.Core.Models;

namespace Luminar.DAM.Gallery.Models
{
    public class MultiselectedImagesCollection : INotifyCollectionChanged
    {       
        private readonly HashSet<GalleryImageViewModel> _multiselectedImages;
        private readonly GalleryManager _galleryManager;
        private readonly SortedSet<int> _sortedSelectedImagesIndexes;
        
        public MultiselectedImagesCollection(GalleryManager galleryManager)
        {
            _galleryManager = galleryManager.OrThrowIfNull(nameof(galleryManager));
            _multiselectedImages = new HashSet<GalleryImageViewModel>();
            _sortedSelectedImagesIndexes = new SortedSet<int>();
        }
        
        public int Count => _multiselectedImages.Count;

        public void Add(GalleryImageViewModel image, int imageIndex)
        {
            if (image == null)
            {
                throw new ArgumentNullException(nameof(image));
            }

            // HashSet.Add returns false for an image that is already selected, so a duplicate
            // changes no flag, index or manager state and raises no event.
            if (_multiselectedImages.Add(image))
            {
                image.SetIsMultiSelected(true);
                _sortedSelectedImagesIndexes.Add(imageIndex);
                _galleryManager.AddImageToMultiselectedCollection(image.Model.DamModel);
                RaiseCollectionChanged(NotifyCollectionChangedAction.Add, image);
            }
        }

        public void Remove(GalleryImageViewModel image, int imageIndex)
        {
            if (image == null)
            {
                throw new ArgumentNullException(nameof(image));
            }
            if (_multiselectedImages.Contains(image))
            {
                image.SetIsMultiSelected(false);
                _multiselectedImages.Remove(image);
                _sortedSelectedImagesIndexes.Remove(imageIndex);
                _galleryManager.RemoveImageFormMultiSelected(image.Model.DamModel);
                RaiseCollectionChanged(NotifyCollectionChangedAction.Remove, image);
            }
        }

        /// <summary>
        /// Unions the images into the set, then flags every selected image, not only the new ones.
        /// It then adds every index from startIndex to endIndex inclusive: for example, 3 and 6 add
        /// 3, 4, 5 and 6, and a start above the end adds none. All listed images go to the gallery
        /// manager, and the Add event is raised even when nothing new was added.
        /// </summary>
        public void AddRange(List<GalleryImageViewModel> images, int startIndex, int endIndex)
        {
            if (images == null)
            {
                throw new ArgumentNullException(nameof(images));
            }

            _multiselectedImages.UnionWith(images);
            
            foreach (var image in _multiselectedImages)
            {
                image.SetIsMultiSelected(true);
            }
            
            FillSelectedImagesIndexes(startIndex, endIndex);
            _galleryManager.AddImagesToMultiselectedCollection(images.Select(image => image.Model.DamModel));
            RaiseCollectionChanged(NotifyCollectionChangedAction.Add);
        }

        public void Clear()
        {
            if (_multiselectedImages.Any())
            {
                foreach (var image in _multiselectedImages)
                {
                    image.SetIsMultiSelected(false);
                }
                // The images are copied before clearing so the Remove event can still list them.
                // The IList cast picks the overload that reports each image as a separate changed
                // item.
                var removedImages = _multiselectedImages.ToList();
                _multiselectedImages.Clear();
                _galleryManager.ClearMultiselectedModels();
                RaiseCollectionChanged(NotifyCollectionChangedAction.Remove, (IList)removedImages);
            }
            // The indexes are cleared even when no image was selected.
            _sortedSelectedImagesIndexes.Clear();
        }

        public bool Contains(GalleryImageViewModel image)
        {
            if (image == null)
            {
                throw new ArgumentNullException(nameof(image));
            }

            return _multiselectedImages.Contains(image);
        }
        
        /// <summary>
        /// SortedSet keeps the indexes ascending, so First is the smallest. A result of -1 means
        /// nothing is selected.
        /// </summary>
        public int GetMinSelectedImageIndex()
        {
            if (!_sortedSelectedImagesIndexes.Any())
            {
                return -1;
            }

            return _sortedSelectedImagesIndexes.First();
        }

        internal void ClearSuperSelection()
        {
            // Only the first super-selected image found in the set is reset.
            _multiselectedImages.FirstOrDefault(x => x.IsSuperSelected)?.SetSuperSelected(false);
        }
        
        private void FillSelectedImagesIndexes(int startIndex, int endIndex)
        {
            for (int imageIndex=startIndex; imageIndex<=endIndex; imageIndex ++)
            {
                _sortedSelectedImagesIndexes.Add(imageIndex);
            }
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// A HashSet is not an IList, so these args carry the whole set as one changed item rather
        /// than as a list of images.
        /// </summary>
        private void RaiseCollectionChanged(NotifyCollectionChangedAction action)
        {
            if (CollectionChanged != null)
            {
                NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs(action, _multiselectedImages);
                CollectionChanged?.Invoke(this, args);
            }
        }

        private void RaiseCollectionChanged(NotifyCollectionChangedAction action, object item)
        {
            // The null check skips building the args when nobody is listening.
            if (CollectionChanged != null)
            {
                NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs(action, item);
                CollectionChanged?.Invoke(this, args);
            }
        }

        private void RaiseCollectionChanged(NotifyCollectionChangedAction action, IList items)
        {
            if (CollectionChanged != null)
            {
                NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs(action, items);
                CollectionChanged?.Invoke(this, args);
            }
        }
    }
}
