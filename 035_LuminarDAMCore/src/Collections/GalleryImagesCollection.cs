/*
 * Holds the gallery's image view models and tracks their selection state. That state has three
 * parts: one super-selected image (the anchor), a current image that keyboard and range moves can
 * shift without moving the anchor, and a multi-selection kept in a MultiselectedImagesCollection.
 * Selection requests come from public calls, from GalleryManager events that name a model or a
 * tutorial id, and from item callbacks through the behavior interface that InsertItem installs on
 * each item. As items are inserted it also keeps a guid-to-view-model cache for relative lookups
 * and the earliest and latest capture dates. Each change to the multi-selection is passed on as
 * SelectedCollectionChanged and as a count pushed to the gallery events group.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;

using System.Linq;
using Common.Infrastructure.Interfaces;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Gallery;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Core.Utils.Extensions;
using Luminar.DAM.Core.Models;

namespace Luminar.DAM.Core.Collections
{
	public class GalleryImagesCollection : GalleryRangeObservableCollection<IGalleryImageViewModel>, IRelativeImageModelProvider, IGalleryImageViewModelBehavior<IGalleryImageViewModel>
	{
		#region private
		private readonly MultiselectedImagesCollection _multiselectedImages;
		private readonly ContainerEventManager _containerEventManager;
		/// <summary>
		/// Maps a model guid to its view model; InsertItem fills it and RemoveItem and ClearItems
		/// prune it, so lookups never scan the list. A later item with the same guid replaces the
		/// earlier entry.
		/// </summary>
		private readonly Dictionary<string, IGalleryImageViewModel> _cache;
		private readonly GalleryEventsGroup _galleryEvents;
		/// <summary>
		/// Snapshot of the selected models, taken before the items are replaced. The next
		/// SetCurrentItem that finds a multi-selection restores it by model reference and then
		/// drops the snapshot.
		/// </summary>
		private IList<IDAMImageModel> _cachedModelsForReplaceCollection;
		/// <summary>
		/// Index of the image last moved to, or -1 before any move; the row overload leaves it at
		/// the last image it visits.
		/// </summary>
		private int _currentImagePosition = -1;
		#endregion

		#region public
		public int CurrentImagePosition => _currentImagePosition;

		public int SelectedCount => _multiselectedImages.Count;

		public IGalleryImageViewModel CurrentSelectedImage { get; private set; }

		public IGalleryImageViewModel LastSelectedImage { get; private set; }

		public IGalleryImageViewModel CurrentSuperSelectedImage { get; private set; }

		public DateTime MaxImageDate { get; private set; }

		public DateTime MinImageDate { get; private set; }

		public ContainerEventManager ContainerEventManager => _containerEventManager;

		public event Action<IGalleryImageViewModel> CurrentImageChanged;

		public event Action SelectedCollectionChanged;

		public event Action UserSelectedImage;
		#endregion

		#region constructor
		public GalleryImagesCollection(IEventMediatorContainer eventMediatorContainer, GalleryManager galleryManager, ContainerEventManager containerEventManager)
		{
			_containerEventManager = containerEventManager;
			_cache = new Dictionary<string, IGalleryImageViewModel>();
			_multiselectedImages = new MultiselectedImagesCollection(galleryManager);
			_multiselectedImages.CollectionChanged += OnMultiselectedImagesChanged;
			// The events group is optional; with no mediator container the count push in
			// OnMultiselectedImagesChanged is skipped.
			_galleryEvents = eventMediatorContainer?.GetEvents<GalleryEventsGroup>();
			galleryManager.SelectGalleryImage += OnSelectGalleryImage;
			galleryManager.SelectGalleryTutorialImage += OnSelectGalleryTutorialImage;
			// Starts the date range inverted so the first inserted item sets both bounds.
			InitDateIntervals();
		}
		#endregion

		#region public
		public void SelectAll()
		{
			if (Count > 0)
			{
				MultiselectRange(0, Count - 1);
			}
		}

		public void DeselectAll()
		{
			// The super-selected image is dropped from the selection and then re-added on its own,
			// so deselecting everything still leaves the anchor selected.
			_multiselectedImages.ClearSuperSelection();
			_multiselectedImages.Clear();

			if (CurrentSuperSelectedImage != null)
			{
				CurrentSuperSelectedImage.SetSuperSelected(state: true);
				_multiselectedImages.Add(CurrentSuperSelectedImage, IndexOf(CurrentSuperSelectedImage));
			}
		}

		public IDAMImageModel GetImageModelRelativeTo(
			string modelGuid,
			int offset)
		{
			// Looks the model up through the guid cache and returns the model offset places away
			// in list order. Example: the image sits at index 4 with offset -1, so the result is
			// the model at index 3. An unknown guid, or a target outside 0..Count-1, gives null.
			_cache.TryGetValue(modelGuid, out IGalleryImageViewModel imageViewModel);

			if (imageViewModel != null)
			{
				var viewModelIndex = IndexOf(imageViewModel);

				if (Count > 0 && viewModelIndex >= 0)
				{
					var targetIndex = viewModelIndex + offset;

					if (targetIndex < Count && targetIndex >= 0)
					{
						return this[targetIndex].Model.DamModel;
					}
				}
			}

			return null;
		}

		public void MultiselectWithoutSuperSelect(
			IGalleryImageViewModel from,
			IGalleryImageViewModel to)
		{
			if (from == null || to == null)
			{
				return;
			}

			var fromIndex = IndexOf(from);
			var toIndex = IndexOf(to);

			if (fromIndex < 0 || toIndex < 0)
			{
				return;
			}

			// Walks from fromIndex toward toIndex. Example with the anchor at 2 and a move forward
			// from 5 to 7: the anchor is at or behind the start, so the range grows; endIndex is 8
			// and images 5, 6 and 7 are added. With the anchor at 9 instead, the move heads back
			// toward it, so the range shrinks: 5 and 6 are removed and the walk stops before 7.
			var direction = fromIndex <= toIndex ? 1 : -1;
			var superselectIndex = IndexOf(CurrentSuperSelectedImage);
			var isMultiselecting = direction == 1 ? superselectIndex <= fromIndex : superselectIndex >= fromIndex;
			var endIndex = isMultiselecting ? toIndex + direction : toIndex;
			var imageToSelect = to;

			for (var index = fromIndex; index != endIndex; index += direction)
			{
				var image = this[index];
				var actualIndex = index;
				// Only a selected image other than the anchor counts as already present; the
				// anchor itself still goes through Add, which ignores duplicates.
				var isCurrent = _multiselectedImages.Contains(image) && !image.IsSuperSelected;

				if (isMultiselecting)
				{
					if (!isCurrent)
					{
						_multiselectedImages.Add(image, actualIndex);
					}
				}
				else
				{
					// While shrinking, the walk never passes the anchor; the anchor becomes the
					// current image instead.
					if (image.IsSuperSelected)
					{
						imageToSelect = image;
						break;
					}

					_multiselectedImages.Remove(image, actualIndex);
				}
			}

			// If the target ended up unselected, the current image falls back to the nearest end
			// of what is still selected, and to the anchor when nothing is.
			if (imageToSelect.IsMultiSelected == false && imageToSelect.IsSuperSelected == false)
			{
				imageToSelect = direction > 0
					? GetFirstMultiselectedImage()
					: GetLastMultiselectedImage();
			}

			CurrentSelectedImage = imageToSelect ?? CurrentSuperSelectedImage;
		}

		public void SelectPrevious()
		{
			if (CurrentSuperSelectedImage != null)
			{
				var currentIndex = IndexOf(CurrentSuperSelectedImage);
				// Moves the anchor to the previous selected index, wrapping from first to last;
				// the selection itself does not change. Fewer than two selected images give -1,
				// which SuperSelectByImageIndex ignores.
				var previousIndex = _multiselectedImages.GetPreviousIndexInMultiselect(currentIndex);

				SuperSelectByImageIndex(previousIndex);
			}
		}

		public IGalleryImageViewModel GetLastMultiselectedImage()
		{
			// The stored index is checked against Count before indexing, so an out-of-range index
			// gives null rather than throwing.
			var index = _multiselectedImages?.LastSelectedIndex;
			var isIndexValid = index >= 0 && index < Count;

			return isIndexValid ? this[index.Value] : null;
		}

		public IGalleryImageViewModel GetFirstMultiselectedImage()
		{
			var index = _multiselectedImages?.FirstSelectedIndex;
			var isIndexValid = index >= 0 && index < Count;

			return isIndexValid ? this[index.Value] : null;
		}

		public void SelectNext()
		{
			if (CurrentSuperSelectedImage != null)
			{
				var currentIndex = IndexOf(CurrentSuperSelectedImage);
				var nextIndex = _multiselectedImages.GetNextIndexInMultiselect(currentIndex);

				SuperSelectByImageIndex(nextIndex);
			}
		}

		private void OnSelectGalleryImage(IDAMImageModel model)
		{
			// Matches by model reference, so a model that is not loaded in this collection is
			// ignored.
			var viewModel = this.FirstOrDefault(x => x.Model.DamModel == model);

			if (viewModel != null)
			{
				SetCurrentItem(viewModel);
			}
		}

		private void OnSelectGalleryTutorialImage(int tutorialId)
		{
			var viewModel = this.FirstOrDefault(x => x.Model.DamModel?.TutorialId == tutorialId);

			if (viewModel != null)
			{
				SetCurrentItem(viewModel);
			}
		}

		public void SetCurrentItem(IGalleryImageViewModel viewModel)
		{
			var newIndex = IndexOf(viewModel);

			// A new anchor clears the old selection unless it already belongs to it. Clicking
			// inside a multi-selection therefore keeps the selection and only moves the anchor.
			if (viewModel != CurrentSuperSelectedImage)
			{
				if (viewModel != null)
				{
					var wasMultiselected = _multiselectedImages.Count > 0;

					if (wasMultiselected)
					{
						_multiselectedImages.ClearSuperSelection();

						if (!_multiselectedImages.Contains(viewModel))
						{
							_multiselectedImages.Clear();
						}
					}

					_currentImagePosition = newIndex;

					// The new anchor is flagged before the old one is unflagged; the two are
					// always different objects at this point.
					viewModel.SetSuperSelected(state: true);
					// After a replace, the snapshot is restored in place of adding the new anchor
					// alone. The anchor is selected only if its model was in the snapshot.
					if (wasMultiselected && _cachedModelsForReplaceCollection != null && _cachedModelsForReplaceCollection.Any())
					{
						MultiSelectCachedModels();
						ClearCachedModels();
					}
					else
					{
						_multiselectedImages.Add(viewModel, _currentImagePosition);
					}
				}
				else
				{
					// Null clears the whole selection, and the anchor and current image both
					// become null.
					_multiselectedImages.Clear();
				}

				CurrentSuperSelectedImage?.SetSuperSelected(state: false);
				SetCurrentSelectedImage(viewModel);
			}
			else
			{
				// Re-selecting the anchor only resyncs its stored index, for example after items
				// were inserted before it.
				_multiselectedImages.TryUpdateCurrentImageIndex(viewModel, newIndex);
			}
		}

		/// <summary>
		/// Moves the current image without moving the super-selection (a keyboard move with Shift):
		/// the new image joins the selection, or leaves it when it was in it; the image left
		/// leaves instead when it is not super-selected. Null clears the selection.
		/// </summary>
		public void SetCurrentItemWithoutSuperSelection(IGalleryImageViewModel next, IGalleryImageViewModel current = null)
		{
			if (next != null)
			{
				// Only CurrentSelectedImage moves here; CurrentSuperSelectedImage, and with it the
				// anchor, stays where it was.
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
		/// Selects (or unselects) the images of a row from first to last, the super-selected one
		/// aside, and makes first or last the current image.
		/// </summary>
		public void SetCurrentItemWithoutSuperSelection(IGalleryImagesRowViewModel row,
			IGalleryImageViewModel first, IGalleryImageViewModel last, bool selectRow, bool setCurrentToFirst)
		{
			int itemFirstIndex = row.Images.IndexOf(first);
			int itemLastIndex = row.Images.IndexOf(last);

			// first must not come after last within the row; otherwise nothing changes.
			if (itemFirstIndex < 0 || itemLastIndex < 0 || itemFirstIndex > itemLastIndex)
				return;

			for (int i = itemFirstIndex; i <= itemLastIndex; i++)
			{
				var image = row.Images[i];
				_currentImagePosition = IndexOf(image);

				bool isImageMultiselected = _multiselectedImages.Contains(image);

				// The anchor is never added or removed by a row toggle.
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

			var currentItem = setCurrentToFirst ? first : last;

			if (currentItem != null)
			{
				CurrentSelectedImage = currentItem;
				CurrentImageChanged?.Invoke(CurrentSelectedImage);
			}
		}

		public void MultiSelect(IEnumerable<IGalleryImageViewModel> galleryImages)
		{
			// Items not found in this collection, or already selected, are skipped. One change
			// event is raised per image that is added.
			if (galleryImages == null || !galleryImages.Any())
			{
				return;
			}

			foreach (var image in galleryImages)
			{
				var index = IndexOf(image);

				if (index >= 0 && !_multiselectedImages.Contains(image))
				{
					_multiselectedImages.Add(image, index);
				}
			}
		}

		public void SetCurrentItemByIndex(int itemIndex)
		{
			// An index equal to a non-zero Count maps to the last item. Other out-of-range values
			// fall back to SetCurrentFirstItem.
			if (itemIndex == Count && Count > 0)
			{
				var lastIndex = itemIndex - 1;
				SetCurrentItem(this[lastIndex]);
			}
			else if (itemIndex >= 0 && itemIndex < Count)
			{
				var viewModel = this[itemIndex];
				SetCurrentItem(viewModel);
			}
			else
			{
				SetCurrentFirstItem();
			}
		}

		public void SetCurrentFirstItem()
		{
			var selectedDocumentGuid = SettingsProvider.DAMSettings.SelectedDocumentGuid;
			// Prefers the document guid saved in settings. On an empty collection the fallback
			// passes null, which clears the selection.
			var viewModel = !string.IsNullOrEmpty(selectedDocumentGuid)
				? this.FirstOrDefault(img => img.GuidEquals(selectedDocumentGuid))
				: null;

			if (viewModel != null)
			{
				SetCurrentItem(viewModel);
			}
			else
			{
				var firstViewModel = this.FirstOrDefault();
				SetCurrentItem(firstViewModel);
			}
		}

		public void CachedModelsForReplaceCollection()
		{
			// Call this before replacing the items. The snapshot holds models, not view models,
			// because the view models are rebuilt.
			_cachedModelsForReplaceCollection = _multiselectedImages.GetAllModels();
		}

		public void ClearCachedModels()
		{
			_cachedModelsForReplaceCollection = null;
		}

		private void MultiSelectCachedModels()
		{
			if (_cachedModelsForReplaceCollection != null)
			{
				// Each snapshot model is matched by reference to a new view model. Models with no
				// match become null entries, which MultiSelect skips once IndexOf gives a negative
				// index.
				var imageViewModels = _cachedModelsForReplaceCollection.Select(imageModel =>
					this.FirstOrDefault(x => x.Model.DamModel == imageModel)).ToList();

				MultiSelect(imageViewModels);
			}
		}
		#endregion

		#region protected
		protected override void ClearItems()
		{
			InitDateIntervals();
			_cache.Clear();
			base.ClearItems();
		}

		protected override void RemoveItem(int index)
		{
			// The cache entry goes before the base removal, while Items[index] still points to the
			// item being removed.
			var guid = Items[index].Model.Guid;
			_cache.Remove(guid);
			base.RemoveItem(index);
		}

		protected override void InsertItem(int index, IGalleryImageViewModel item)
		{
			var captureTime = item.Model.GetImageDateTime();
			SetDateIntervals(captureTime);

			var guid = item.Model.Guid;

			if (!string.IsNullOrEmpty(guid))
			{
				_cache[guid] = item;
			}

			// Installs this collection as the item's behavior, so the item's click and selection
			// callbacks come back to the interface methods below.
			item.SetBehavior(this);
			base.InsertItem(index, item);
		}
		#endregion

		#region private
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
			if (startImageIndex < 0 || endImageIndex < 0)
			{
				throw new ArgumentOutOfRangeException();
			}

			var minInd = Math.Min(endImageIndex, startImageIndex);
			var maxInd = Math.Max(endImageIndex, startImageIndex);
			// The arguments can come in either order. Example: (7, 3) gives minInd 3 and maxInd 7,
			// so Skip(3).Take(5) yields items 3 through 7.
			var range = this.Skip(minInd).Take(maxInd - minInd + 1).ToList();

			_multiselectedImages.AddRange(range, minInd, maxInd);
		}
		
		private void InitDateIntervals()
		{
			// Deliberately inverted, max at the calendar minimum and min at the calendar maximum,
			// so any real capture time replaces both.
			MaxImageDate = CultureInfo.CurrentCulture.Calendar.MinSupportedDateTime;
			MinImageDate = CultureInfo.CurrentCulture.Calendar.MaxSupportedDateTime;
		}

		private void OnMultiselectedImagesChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			SelectedCollectionChanged?.Invoke();
			_galleryEvents?.MultiSelectCountChanged.Push(SelectedCount);
		}
		#endregion

		#region IGalleryImageViewModelBehavior
		void IGalleryImageViewModelBehavior<IGalleryImageViewModel>.ImageSelected(
			IGalleryImageViewModel sender)
		{
			UserSelectedImage?.Invoke();
			SetCurrentItem(sender);
		}

		void IGalleryImageViewModelBehavior<IGalleryImageViewModel>.ImageMultiSelected(
			IGalleryImageViewModel sender)
		{
			var index = IndexOf(sender);

			// An image that is already flagged as selected is left as it is. A newly added one
			// becomes the current image but not the anchor.
			if (!sender.IsMultiSelected)
			{
				_multiselectedImages.Add(sender, index);
				CurrentSelectedImage = sender;
			}
		}

		void IGalleryImageViewModelBehavior<IGalleryImageViewModel>.ImageUnselected(
			IGalleryImageViewModel sender)
		{
			var index = IndexOf(sender);
			// The next selected index is read before the removal, so the current image moves to
			// the following selected image, wrapping around. With one image or none selected the
			// result is -1 and the current image stays.
			var nextItemIndex = _multiselectedImages.GetNextIndexInMultiselect(index);

			if (nextItemIndex >= 0 && nextItemIndex < Count)
			{
				CurrentSelectedImage = this[nextItemIndex];
			}

			_multiselectedImages.Remove(sender, index);
		}

		void IGalleryImageViewModelBehavior<IGalleryImageViewModel>.ImageMultiSelectedRange(
			IGalleryImageViewModel sender)
		{
			// Extends the selection from the anchor to the sender in either direction; images
			// already in the range stay selected.
			var fromIndex = IndexOf(CurrentSuperSelectedImage);
			var toIndex = IndexOf(sender);

			MultiselectRange(fromIndex, toIndex);
		}

		void IGalleryImageViewModelBehavior<IGalleryImageViewModel>.ImageMultiSelectedRightButton(
			IGalleryImageViewModel sender)
		{
			// A right-click outside the selection selects that image alone; inside the selection
			// it keeps everything, so a context action applies to the whole set.
			if (!_multiselectedImages.Contains(sender))
			{
				SetCurrentItem(sender);
			}
		}

		private void SuperSelectByImageIndex(int imageIndex)
		{
			// Indexes outside 0..Count-1, such as the -1 from the wrap helpers, are ignored.
			if (imageIndex >= 0 && imageIndex < Count)
			{
				var image = this[imageIndex];
				if (image != null)
				{
					image.SetSuperSelected(state: true);
				}

				CurrentSuperSelectedImage?.SetSuperSelected(state: false);
				SetCurrentSelectedImage(image);
			}
		}

		/// <summary>
		/// Moves the current image and the anchor together and raises CurrentImageChanged once.
		/// </summary>
		private void SetCurrentSelectedImage(IGalleryImageViewModel image)
		{
			CurrentSelectedImage = image;
			CurrentSuperSelectedImage = image;
			CurrentImageChanged?.Invoke(CurrentSuperSelectedImage);
		}
		#endregion
	}
}
