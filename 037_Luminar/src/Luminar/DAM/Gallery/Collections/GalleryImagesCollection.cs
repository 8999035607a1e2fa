/*
 * Holds the gallery's image view models and tracks one current image plus a separate
 * multiselection. The Insert, Remove and Clear overrides keep a Guid lookup and the capture-date
 * range in step with the items. Each inserted view model gets this collection as its behavior, so
 * clicks on an image come back through the interface methods and are routed into SetCurrentItem or
 * the multiselection. Multiselection changes are re-raised as SelectedCollectionChanged, and
 * current-item changes as CurrentImageChanged.
 */
using Common.Infrastructure.Common.Collections;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Gallery.Interfaces;
using Luminar.DAM.Gallery.Models;
using Luminar.DAM.Gallery.VIewModels;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Luminar.DAM.Gallery.Collections
{
    public class GalleryImagesCollection : RangeObservableCollection<GalleryImageViewModel>, IRelativeImageModelProvider, IGalleryImageViewModelBehavior<GalleryImageViewModel>
    {
        public event Action<GalleryImageViewModel> CurrentImageChanged;
        public event Action SelectedCollectionChanged;

        public int CurrentImagePosition => _currentImagePosition;

        /// <summary>
        /// Stays -1 until a current item is chosen; it comes from IndexOf, so it is also -1 for an
        /// item not in the collection.
        /// </summary>
        private int _currentImagePosition = -1;

        /// <summary>
        /// The dates start inverted, so the first insert sets both. Inserts only widen them;
        /// RemoveItem never shrinks them, and only ClearItems resets them.
        /// </summary>
        public DateTime MaxImageDate { get; private set; }
        public DateTime MinImageDate { get; private set; }

        private readonly MultiselectedImagesCollection _multiselectedImages;
        /// <summary>
        /// Keyed by model Guid; a duplicate Guid overwrites the earlier entry, and removing either
        /// item drops the key.
        /// </summary>
        private readonly Dictionary<string, GalleryImageViewModel> _cache;

        public GalleryImageViewModel CurrentSelectedImage { get; private set; }

        public int SelectedCount => _multiselectedImages.Count;

        public GalleryImagesCollection(MultiselectedImagesCollection multiselectedImages)
        {
            _cache = new Dictionary<string, GalleryImageViewModel>();

            _multiselectedImages = multiselectedImages;
            _multiselectedImages.CollectionChanged += OnMultiselectedImagesChanged;
            InitDateIntervals();
        }

        public void SelectAll()
        {
            if (Count > 0)
            {
                // Take stops at the end of the collection, so an end index of Count still covers
                // every item.
                MultiselectRange(0, Count);
            }
        }

        public void DeselectAll()
        {
            // After clearing, the current image is re-added as super-selected, so deselecting
            // leaves exactly the current image selected.
            _multiselectedImages.Clear();

            if (CurrentSelectedImage != null)
            {
                CurrentSelectedImage.SetSuperSelected(true);
                _multiselectedImages.Add(CurrentSelectedImage, _currentImagePosition);
            }
        }

        /// <summary>
        /// Finds the item by Guid and returns the model offset positions away. For example, an item
        /// at index 3 with offset -1 gives the model at index 2. An unknown Guid or an out-of-range
        /// target returns null.
        /// </summary>
        public IDAMImageModel GetImageModelRelativeTo(string modelGuid, int offset)
        {
            _cache.TryGetValue(modelGuid, out var itemVm);

            if (itemVm != null)
            {
                int pos = IndexOf(itemVm);

                if (Count > 0 && pos >= 0)
                {
                    int newPos = pos + offset;

                    if (newPos < Count && newPos >= 0)
                    {
                        return this[newPos].Model.DamModel;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Applies selectRow to every image of row between first and last inclusive, both found by
        /// their position in the row. Super-selected images are left alone; others are added when
        /// selectRow is true and removed when it is false. Missing or reversed bounds do nothing.
        /// The current item becomes first or last without touching super-selection.
        /// </summary>
        public void SetCurrentItemWithoutSuperSelection(GalleryImagesRowViewModel row,
            GalleryImageViewModel first, GalleryImageViewModel last, bool selectRow, bool setCurrentToFirst)
        {

            int itemFirstIndex = row.Images.IndexOf(first);
            int itemLastIndex = row.Images.IndexOf(last);

            if (itemFirstIndex < 0 || itemLastIndex < 0 || itemFirstIndex > itemLastIndex)
                return;

            for (int i = itemFirstIndex; i <= itemLastIndex; i++)
            {
                var image = row.Images[i];
                // After the loop, this holds the collection index of last, whichever item becomes
                // current.
                _currentImagePosition = IndexOf(image);

                bool isImageMultiselected = _multiselectedImages.Contains(image);


                if (!image.IsSuperSelected)
                {
                    if (isImageMultiselected && !selectRow)
                    {
                        _multiselectedImages.Remove(image, _currentImagePosition);
                    }
                    else if (!isImageMultiselected & selectRow)
                    {
                        _multiselectedImages.Add(image, _currentImagePosition);
                    }
                }
            }

            var currentItem = (setCurrentToFirst) ? first : last;

            if (currentItem != null)
            {
                CurrentSelectedImage = currentItem;
                CurrentImageChanged?.Invoke(CurrentSelectedImage);
            }
        }

        /// <summary>
        /// Toggles next in the multiselection while moving the current item without super-selecting
        /// it. If next is already selected, a non-super-selected current is removed first;
        /// otherwise next is removed unless it is super-selected. In any other case next is added.
        /// A null next clears the multiselection and leaves the current item as it was.
        /// </summary>
        public void SetCurrentItemWithoutSuperSelection(GalleryImageViewModel next, GalleryImageViewModel current = null)
        {
            if (next != null)
            {
                _currentImagePosition = IndexOf(next);
                bool isCurrentItemMultiselected = _multiselectedImages.Contains(next);


                if (current != null && !current.IsSuperSelected && isCurrentItemMultiselected)
                {
                    _multiselectedImages.Remove(current, IndexOf(current));
                }
                else if (isCurrentItemMultiselected && !next.IsSuperSelected)
                {
                    _multiselectedImages.Remove(next, _currentImagePosition);
                }
                else
                {
                    _multiselectedImages.Add(next, _currentImagePosition);
                }

                CurrentSelectedImage = next;
                CurrentImageChanged?.Invoke(CurrentSelectedImage);
            }
            else
            {
                _multiselectedImages.Clear();
            }
        }

        /// <summary>
        /// Makes viewModel the single super-selected current item. An existing multiselection
        /// survives only if it already contains viewModel. The previous current item loses its
        /// super flag only after the new one is added. Passing the same item does nothing, and
        /// passing null clears the multiselection.
        /// </summary>
        public void SetCurrentItem(GalleryImageViewModel viewModel)
        {
            if (viewModel != CurrentSelectedImage)
            {
                if (viewModel != null)
                {
                    if (_multiselectedImages.Count > 0)
                    {
                        _multiselectedImages.ClearSuperSelection();

                        if (!_multiselectedImages.Contains(viewModel))
                        {
                            _multiselectedImages.Clear();
                        }
                    }

                    _currentImagePosition = IndexOf(viewModel);

                    viewModel.SetSuperSelected(true);
                    _multiselectedImages.Add(viewModel, _currentImagePosition);
                }
                else
                {
                    _multiselectedImages.Clear();
                }


                CurrentSelectedImage?.SetSuperSelected(false);
                CurrentSelectedImage = viewModel;
                CurrentImageChanged?.Invoke(CurrentSelectedImage);
            }
        }

        public void SetCurrentItemByIndex(int itemIndex)
        {
            // An index equal to Count, for example 5 in a five-item collection, selects the last
            // item (index 4). Other out-of-range values fall back to SetCurrentFirstItem.
            if (itemIndex == Count && Count > 0)
            {
                int ind = itemIndex - 1;
                SetCurrentItem(this[ind]);
                return;
            }

            if (itemIndex >= 0 && itemIndex < Count)
            {
                var item = this[itemIndex];
                SetCurrentItem(item);
            }
            else
            {
                SetCurrentFirstItem();
            }
        }

        /// <summary>
        /// Prefers the item whose Guid matches the saved SelectedDocumentGuid setting, then the
        /// first item. On an empty collection SetCurrentItem(null) runs and clears the
        /// multiselection.
        /// </summary>
        public void SetCurrentFirstItem()
        {
            string selectedDocumentGuid = SettingsProvider.DAMSettings.SelectedDocumentGuid;
            var firstItem = this.FirstOrDefault(img => img.GuidEquals(selectedDocumentGuid));

            if (firstItem != null)
            {
                SetCurrentItem(firstItem);
            }
            else
            {
                var firstImage = this.FirstOrDefault();
                SetCurrentItem(firstImage);
            }
        }

        protected override void ClearItems()
        {
            // The dates and lookup are reset before the base raises its Reset notification, so
            // handlers see consistent state.
            InitDateIntervals();
            _cache.Clear();
            base.ClearItems();
        }

        protected override void RemoveItem(int index)
        {
            string guid = Items[index].Model.Guid;
            _cache.Remove(guid);

            base.RemoveItem(index);
        }

        /// <summary>
        /// Widening the dates and caching happen before the base insert notifies listeners.
        /// SetBehavior wires the view model's selection callbacks to this collection.
        /// </summary>
        protected override void InsertItem(int index, GalleryImageViewModel item)
        {
            var captureTime = item.Model.GetImageDateTime();
            SetDateIntervals(captureTime);
            string guid = item.Model.Guid;
            _cache[guid] = item;

            item.SetBehavior(this);

            base.InsertItem(index, item);
        }

        private void SetDateIntervals(DateTime captureTime)
        {
            if (MinImageDate > captureTime)
            {
                MinImageDate = captureTime;
            }

            if (MaxImageDate < captureTime)
            {
                MaxImageDate = captureTime;
            }
        }

        private void MultiselectRange(int startImageIndex, int endImageIndex)
        {
            // A negative index throws. For example, ImageMultiSelectedRange with no current item
            // passes IndexOf(null), which is -1.
            if (startImageIndex < 0 || endImageIndex < 0)
            {
                throw new ArgumentOutOfRangeException();
            }

            // The order of the two indices does not matter: current at 7 and clicked at 3 both
            // select items 3 to 7, five items.
            int minIndex = Math.Min(endImageIndex, startImageIndex);
            int maxIndex = Math.Max(endImageIndex, startImageIndex);

            var range = this.Skip(minIndex).Take(maxIndex - minIndex + 1).ToList();
            _multiselectedImages.AddRange(range, minIndex, maxIndex);
        }

        private void InitDateIntervals()
        {
            MaxImageDate = DateTime.MinValue;
            MinImageDate = DateTime.MaxValue;
        }

        private void OnMultiselectedImagesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SelectedCollectionChanged?.Invoke();
        }

        void IGalleryImageViewModelBehavior<GalleryImageViewModel>.ImageSelected(GalleryImageViewModel sender)
        {
            SetCurrentItem(sender);
        }

        void IGalleryImageViewModelBehavior<GalleryImageViewModel>.ImageMultiSelected(GalleryImageViewModel sender)
        {
            int imageIndex = IndexOf(sender);

            // An image already flagged as multiselected is not added again.
            if (!sender.IsMultiSelected)
            {
                _multiselectedImages.Add(sender, imageIndex);
            }
        }

        void IGalleryImageViewModelBehavior<GalleryImageViewModel>.ImageUnselected(GalleryImageViewModel sender)
        {
            int imageIndex = IndexOf(sender);
            _multiselectedImages.Remove(sender, imageIndex);
        }

        void IGalleryImageViewModelBehavior<GalleryImageViewModel>.ImageMultiSelectedRange(GalleryImageViewModel sender)
        {
            int curPos = IndexOf(CurrentSelectedImage);
            int newPos = IndexOf(sender);
            MultiselectRange(curPos, newPos);
        }

        void IGalleryImageViewModelBehavior<GalleryImageViewModel>.ImageMultiSelectedRightButton(GalleryImageViewModel sender)
        {
            // Right-clicking inside the existing selection keeps it; right-clicking outside makes
            // that image the sole current item.
            if (!_multiselectedImages.Contains(sender))
            {
                SetCurrentItem(sender);
            }
        }
    }
}
