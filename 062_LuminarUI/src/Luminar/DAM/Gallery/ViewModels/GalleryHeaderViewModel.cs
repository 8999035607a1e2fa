/*
 * Runs the gallery header. It shows the current node's title, photo count, date span and selection
 * count, decides which header buttons are visible, and passes sort and filter menu changes back to
 * the current node. SetCurrentNode switches nodes: it detaches title events from the old node and
 * recomputes the trash, lost-edits and sort-only flags. For a non-null node it then aligns the
 * raw+jpg filter with the manager's option, loads the node's sort and filter settings into the
 * menus, and subscribes to title events. UpdateImagesStatistic reads those flags afterwards.
 * Selection counts arrive through the collection attached by SetGalleryImagesCollection, and
 * raw+jpg option changes arrive through a mediator subscription made at construction and released
 * in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Mediators;
using Common.Localizer.Helpers;
using Common.MVVM;
using Luminar.DAM.Core.Auxiliary.MVVM;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Models.Filtering;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Core.Models.Nodes.SmartFilters;
using Luminar.DAM.Core.Collections;
using Luminar.DAM.Core.Interfaces;
using Luminar.UI.Models;
using Luminar.DAM.Gallery.Helpers;
using Luminar.DAM.Gallery.MenuItems.GalleryHeader.Filtering;
using Luminar.DAM.Gallery.MenuItems.GalleryHeader.Sorting;
using Luminar.DAM.Gallery.Models;
using Luminar.DAM.Infrastructure.DataModels;
using Luminar.DAM.Infrastructure.Enums;
using Luminar.DAM.Infrastructure.Messages;
using Prism.Commands;
using Luminar.DAM.Core.Enums;

namespace Luminar.DAM.Gallery.ViewModels
{
    public class GalleryHeaderViewModel : ObservableItem, IDisposable
    {
        private string _currentNodeImagesCountText;
        private string _selectedNodeTitle;
        private bool _isCurrentNodeTrash;
        /// <summary>
        /// Current node, or null when none is set. The sort, filter and title handlers use ?. so
        /// that changes arriving with no node are dropped.
        /// </summary>
        private CatalogNodeModel _catalogNodeModel;
        private readonly IRawJpgPairManager _rawJpgPairManager;
        private readonly GalleryModel _model;
        /// <summary>
        /// Replaced by SetGalleryImagesCollection. Only a collection attached there gets the
        /// selection handler; the constructor's collection is stored but not subscribed.
        /// </summary>
        private GalleryImagesCollection _galleryImages;
        private readonly IDateIntervalFormatter _dateIntervalFormatter;
        private DelegateCommand _deselectCommand;
        private DelegateCommand _emptyTrashCommand;

        private string _selectedImagesCountText;

        private string _photosDateInterval;

        private SortTypeEnum _currentSortType;

        private bool _isShowSortFilters;
        private FilterTypeEnum _currentFilterType;
        private bool _isPhotosDateIntervalVisible;
        private bool _isImagesStatisticVisible;
        private bool _isSelectedImagesVisible;
        private bool _isFilteringButtonVisible;
        private bool _isEmptyTrashButtonVisible;
        /// <summary>
        /// True only for the All_Generated_Images smart filter. Together with the trash flag it
        /// decides IsHideSortFilters.
        /// </summary>
        private bool _isSortOnlyByDateAdded;
        private SortSettingsMenuItems _sortSettingsMenuItems;
        /// <summary>
        /// Kept as a field because its SortSettingsChanged event is wired here.
        /// SortSettingsMenuItems exposes the same instance.
        /// </summary>
        private DefaultSortSettingsMenuItems _defaultSortSettingsMenuItems;
        /// <summary>
        /// Has no bound property. It only feeds IsEmptyLostEditsButtonVisible in
        /// UpdateImagesStatistic.
        /// </summary>
        private bool _isCurrentNodeLostEdits;
        private bool _isEmptyLostEditsButtonVisible;
        /// <summary>
        /// Held so that Dispose can end the mediator subscription made in Init.
        /// </summary>
        private IEventSubscription _rawJpgPairDisplayOptionChangedSubscription;

        public DelegateCommand DeselectCommand
        {
            get
            {
                // Built on first read and cached, so bindings keep getting the same command
                // instance.
                return _deselectCommand ?? (_deselectCommand = new DelegateCommand(DeselectCommandExecute));
            }
        }

        public DelegateCommand EmptyTrashCommand
        {
            get
            {
                return _emptyTrashCommand ?? (_emptyTrashCommand =
                    new DelegateCommand(EmptyTrashExecute));
            }
        }

        public ICommand EmptyLostEditsCommand
        {
            // Not cached, unlike the two commands above: each read builds a new command bound to
            // EmptyLostEditsExecute.
            get => new DelegateCommand(EmptyLostEditsExecute);
        }

        public SortSettingsMenuItems SortSettingsMenuItems
        {
            get => _sortSettingsMenuItems;
            private set
            {
                // Reference comparison: notification is raised only when a different menu object
                // is assigned.
                if (_sortSettingsMenuItems != value)
                {
                    _sortSettingsMenuItems = value;
                    RaisePropertyChanged(nameof(SortSettingsMenuItems));
                }
            }
        }

        /// <summary>
        /// Assigned once, in InitFilterSettings, after its FilterSettingsChanged handler is
        /// attached.
        /// </summary>
        public IFilterMenuItemsCollection FilterSettingsMenuItems { get; private set; }

        public bool IsSelectedImagesVisible
        {
            get => _isSelectedImagesVisible;
            set
            {
                if (_isSelectedImagesVisible != value)
                {
                    _isSelectedImagesVisible = value;
                    RaisePropertyChanged(nameof(IsSelectedImagesVisible));
                }
            }
        }

        public bool IsSortOnlyByDateAdded
        {
            get => _isSortOnlyByDateAdded;
            set
            {
                if (_isSortOnlyByDateAdded != value)
                {
                    _isSortOnlyByDateAdded = value;
                    RaisePropertyChanged(nameof(IsSortOnlyByDateAdded));
                }
            }
        }

        public bool IsImagesStatisticVisible
        {
            get => _isImagesStatisticVisible;
            set
            {
                if (_isImagesStatisticVisible != value)
                {
                    _isImagesStatisticVisible = value;
                    RaisePropertyChanged(nameof(IsImagesStatisticVisible));
                }
            }
        }

        public string PhotosDateInterval
        {
            get => _photosDateInterval;
            set
            {
                if (_photosDateInterval != value)
                {
                    _photosDateInterval = value;
                    RaisePropertyChanged(nameof(PhotosDateInterval));
                }
            }
        }

        public bool IsPhotosDateIntervalVisible
        {
            get => _isPhotosDateIntervalVisible;
            set
            {
                if (_isPhotosDateIntervalVisible != value)
                {
                    _isPhotosDateIntervalVisible = value;
                    RaisePropertyChanged(nameof(IsPhotosDateIntervalVisible));
                }
            }
        }

        public string CurrentNodeImagesCountText
        {
            get => _currentNodeImagesCountText;
            set
            {
                if (_currentNodeImagesCountText != value)
                {
                    _currentNodeImagesCountText = value;
                    RaisePropertyChanged(nameof(CurrentNodeImagesCountText));
                }
            }
        }

        public string SelectedImagesCountText
        {
            get => _selectedImagesCountText;
            set
            {
                if (_selectedImagesCountText != value)
                {
                    _selectedImagesCountText = value;
                    RaisePropertyChanged(nameof(SelectedImagesCountText));
                }
            }
        }

        public string SelectedNodeTitle
        {
            get => _selectedNodeTitle;
            set
            {
                if (_selectedNodeTitle != value)
                {
                    _selectedNodeTitle = value;
                    RaisePropertyChanged(nameof(SelectedNodeTitle));
                }
            }
        }

        public SortTypeEnum CurrentSortType
        {
            get => _currentSortType;
            set
            {
                if (_currentSortType != value)
                {
                    _currentSortType = value;
                    RaisePropertyChanged(nameof(CurrentSortType));
                }
            }
        }

        public FilterTypeEnum CurrentFilterType
        {
            get => _currentFilterType;
            set
            {
                if (_currentFilterType != value)
                {
                    _currentFilterType = value;
                    RaisePropertyChanged(nameof(CurrentFilterType));
                }
            }
        }

        /// <summary>
        /// This setter and the four after it raise PropertyChanged on every assignment, even when
        /// the value is unchanged. UpdateImagesStatistic and SetCurrentNode therefore notify on
        /// every call.
        /// </summary>
        public bool IsEmptyTrashButtonVisible
        {
            get => _isEmptyTrashButtonVisible;
            set
            {
                _isEmptyTrashButtonVisible = value;
                RaisePropertyChanged(nameof(IsEmptyTrashButtonVisible));
            }
        }

        public bool IsEmptyLostEditsButtonVisible
        {
            get => _isEmptyLostEditsButtonVisible;
            set
            {
                _isEmptyLostEditsButtonVisible = value;
                RaisePropertyChanged(nameof(IsEmptyLostEditsButtonVisible));
            }
        }

        public bool IsFilteringButtonVisible
        {
            get => _isFilteringButtonVisible;
            set
            {
                _isFilteringButtonVisible = value;
                RaisePropertyChanged(nameof(IsFilteringButtonVisible));
            }
        }

        /// <summary>
        /// True for the trash or for a sort-only-by-date-added node. It is recomputed by
        /// SetIsShowSortFilters and is backed by _isShowSortFilters.
        /// </summary>
        public bool IsHideSortFilters
        {
            get => _isShowSortFilters;
            set
            {
                _isShowSortFilters = value;
                RaisePropertyChanged(nameof(IsHideSortFilters));
            }
        }

        public bool IsCurrentNodeTrash
        {
            get => _isCurrentNodeTrash;
            set
            {
                _isCurrentNodeTrash = value;
                RaisePropertyChanged(nameof(IsCurrentNodeTrash));
            }
        }

        /// <summary>
        /// Init subscribes to raw+jpg option changes and wires the sort and filter menus before any
        /// node is set.
        /// </summary>
        internal GalleryHeaderViewModel(IRawJpgPairManager rawJpgPairManager, GalleryModel model, GalleryImagesCollection galleryImages, IEventMediatorContainer mediatorContainer, IFilterMenuItemsCollection filterSettingsMenuItems, IDateIntervalFormatter dateIntervalFormatter)
        {
            _rawJpgPairManager = rawJpgPairManager;
            _model = model;
            _galleryImages = galleryImages;
            _dateIntervalFormatter = dateIntervalFormatter;
            
            Init(mediatorContainer, filterSettingsMenuItems);
        }

        /// <summary>
        /// The order matters: SetIsShowSortFilters reads IsCurrentNodeTrash and
        /// IsSortOnlyByDateAdded, so it must follow their setters. With null, all flags become
        /// false, but the title, sort and filter values keep the previous node's state and nothing
        /// is subscribed.
        /// </summary>
        public void SetCurrentNode(CatalogNodeModel nodeModel)
        {
            // Detaching before replacing the field stops the old node's rename and title events
            // from overwriting the new title.
            UnsubscribeNodeEvents(_catalogNodeModel);
            _catalogNodeModel = nodeModel;
            SetIsCurrentNodeTrash(nodeModel);
            SetIsSortOnlyByDateAdded(nodeModel);
            SetIsCurrentNodeLostEdits(nodeModel);
            SetIsShowSortFilters();
            if (nodeModel != null)
            {
                // Runs before the settings are read in the next two steps, so any change it makes
                // to the node is already made when they are read.
                UpdateNodeRawJpgFilterSettings(nodeModel);
                
                SetCurrentSortSettings(nodeModel.ImagesFilter.GetSortSettings());
                SetCurrentFilterSettings(nodeModel.ImagesFilter.GetFilterSettings());
                SetCurrentNodeTitle(nodeModel.Title);

                SubscribeNodeEvents(nodeModel);
            }
        }

        private void UpdateNodeRawJpgFilterSettings(CatalogNodeModel nodeModel)
        {
            RawJpgPairDisplayOptions rawJpgPairDisplayOption = _rawJpgPairManager.RawJpgPairDisplayOption;
            // Writes only when the node's raw+jpg filter differs from the manager's current
            // display option; otherwise the node is left untouched.
            if (nodeModel.ImagesFilter.GetFilterSettings().RawJpgFilter != rawJpgPairDisplayOption)
            {
                nodeModel.SetRawJpgFilterSettings(rawJpgPairDisplayOption);
            }
        }

        /// <summary>
        /// Call this after SetCurrentNode, because the trash and lost-edits button flags depend on
        /// that node's state. With a count of zero, the empty buttons and the date span are hidden,
        /// but the span text is still formatted.
        /// </summary>
        /// <summary>
        /// The collection of the container whose images the gallery shows.
        /// </summary>
        public void SetGalleryImagesCollection(GalleryImagesCollection galleryImages)
        {
            // Detaching from the previous collection stops its selection changes from updating
            // this header. The new galleryImages must be non-null, since the next lines
            // dereference it.
            if (_galleryImages != null)
            {
                _galleryImages.SelectedCollectionChanged -= MultiselectedImagesChanged;
            }
            _galleryImages = galleryImages;
            _galleryImages.SelectedCollectionChanged += MultiselectedImagesChanged;
        }

        /// <summary>
        /// IsImagesStatisticVisible comes from the node's HasImages rather than from imagesCount,
        /// and the date-span flag must be set after it because it reads it. Example: a trash node
        /// with 5 images shows the empty-trash button and hides the filtering button; the same node
        /// with 0 images hides both.
        /// </summary>
        public void UpdateImagesStatistic(int imagesCount, DateTime minImageDate, DateTime maxImageDate)
        {
            // The template is translated before formatting, so the placeholder must survive
            // translation. With the untranslated template, 12 gives "12 Photos".
            CurrentNodeImagesCountText = string.Format("{0} Photos".Translate(), imagesCount);

            IsEmptyTrashButtonVisible = IsCurrentNodeTrash && imagesCount > 0;
            IsImagesStatisticVisible = _catalogNodeModel?.HasImages() ?? false;
            IsEmptyLostEditsButtonVisible = _isCurrentNodeLostEdits && imagesCount > 0;
            IsFilteringButtonVisible = !IsCurrentNodeTrash;
            // A single selected image does not count as a multi-selection, so the selected-count
            // label needs at least 2.
            IsSelectedImagesVisible = _galleryImages.SelectedCount >= 2;
            IsPhotosDateIntervalVisible = IsImagesStatisticVisible && imagesCount > 0;
            PhotosDateInterval = _dateIntervalFormatter.Format(minImageDate, maxImageDate);
        }

        private void Init(IEventMediatorContainer mediatorContainer, IFilterMenuItemsCollection filterSettingsMenuItems)
        {
            RawJpgPairEventsGroup rawJpgPairEventsGroup = mediatorContainer.GetEvents<RawJpgPairEventsGroup>();
            // Every display option change published on the mediator reaches
            // OnRawJpgPairDisplayOptionChanged until Dispose ends this subscription.
            _rawJpgPairDisplayOptionChangedSubscription = rawJpgPairEventsGroup.RawJpgPairDisplayOptionChanged.Subscribe(OnRawJpgPairDisplayOptionChanged);

            InitSortSettings();
            InitFilterSettings(filterSettingsMenuItems);
        }

        private void OnRawJpgPairDisplayOptionChanged(RawJpgPairDisplayOptions rawJpgPairDisplayOptions)
        {
            // The model applies the new raw+jpg option to the current collection, and then that
            // collection's selection is cleared.
            _model.SetRawPairFilterOption(rawJpgPairDisplayOptions, _galleryImages);
            DeselectCommandExecute();
        }

        private void InitSortSettings()
        {
            _defaultSortSettingsMenuItems = new DefaultSortSettingsMenuItems();
            // The handler is attached before the menu is exposed, so every later menu change
            // reaches the current node.
            _defaultSortSettingsMenuItems.SortSettingsChanged += OnSortSettingsChanged;
            SortSettingsMenuItems = _defaultSortSettingsMenuItems;
        }

        private void InitFilterSettings(IFilterMenuItemsCollection filterSettingsMenuItems)
        {
            filterSettingsMenuItems.FilterSettingsChanged += ItemsOnAttributesFilterSettingsChanged;
            FilterSettingsMenuItems = filterSettingsMenuItems;
        }

        /// <summary>
        /// Example: 3 selected images give "3 Photos Selected" and show the label. With 1 selected,
        /// the text is still updated but the label is hidden.
        /// </summary>
        private void MultiselectedImagesChanged()
        {
            int selectedCount = _galleryImages.SelectedCount;

            SelectedImagesCountText = string.Format("{0} Photos Selected".Translate(), selectedCount);
            IsSelectedImagesVisible = selectedCount >= 2;
        }

        private void SetIsSortOnlyByDateAdded(CatalogNodeModel nodeModel)
        {
            // A null node or any node that is not a smart filter yields false.
            IsSortOnlyByDateAdded = nodeModel is SmartFilterNodeModel smartFilterNodeModel 
                                    && smartFilterNodeModel.SmartFilterType == DefaultSmartFiltersEnum.All_Generated_Images;
        }

        private void OnSortSettingsChanged(SortSettingsDataModel sortSettings)
        {
            // Forwards the menu choice to the current node. With no node set, the choice is
            // dropped.
            _catalogNodeModel?.SetSortSettings(sortSettings);
        }

        private void ItemsOnAttributesFilterSettingsChanged(KeyValuePair<FilterTypeEnum, string> attributesFilterSettings, bool isChecked)
        {
            // Passes one attribute key and its checked state to the current node. With no node
            // set, the change is dropped.
            _catalogNodeModel?.SetFilterSettings(attributesFilterSettings, isChecked);
        }

        private void SetIsCurrentNodeTrash(CatalogNodeModel nodeModel)
        {
            // Null and non-smart-filter nodes are not the trash.
            IsCurrentNodeTrash = (nodeModel as SmartFilterNodeModel)?.IsTrash ?? false;
        }
        
        private void SetIsShowSortFilters()
        {
            IsHideSortFilters = IsCurrentNodeTrash || IsSortOnlyByDateAdded;
        }

        private void SetIsCurrentNodeLostEdits(CatalogNodeModel nodeModel)
        {
            // The property pattern fails for null or for other node types, leaving the flag false.
            _isCurrentNodeLostEdits = nodeModel is SmartFilterNodeModel { SmartFilterType: DefaultSmartFiltersEnum.LostEdits };
        }

        /// <summary>
        /// Both TitleChanged and NodeRenameOperationStarted route here. The title is re-read from
        /// the current node, or becomes null if no node is set.
        /// </summary>
        private void OnNodeTitleChanged()
        {
            SetCurrentNodeTitle(_catalogNodeModel?.Title);
        }

        public void SetCurrentNodeTitle(string title)
        {
            SelectedNodeTitle = title;
        }

        private void SetCurrentSortSettings(SortSettingsDataModel sortSettings)
        {
            // The menu is updated first, then the bound CurrentSortType.
            SortSettingsMenuItems.SetSortSettings(sortSettings);
            CurrentSortType = sortSettings.SortType;
        }

        private void SetCurrentFilterSettings(FilterSettingsDataModel filterType)
        {
            FilterSettingsMenuItems.SetFilterSettings(filterType.AttributesFilter);
            // The filter keys are ORed into one flags value. For example, keys X and Y give X | Y;
            // an empty or null dictionary gives None.
            CurrentFilterType = filterType.AttributesFilter?.Keys.Aggregate(FilterTypeEnum.None, (all, filter) => all | filter) ?? FilterTypeEnum.None;
        }

        private void DeselectCommandExecute()
        {
            // Clears the selection on the collection currently attached, which is then reported
            // through SelectedCollectionChanged.
            _galleryImages.DeselectAll();
        }

        /// <summary>
        /// Empties the whole trash; the images' own menu deletes the selected ones.
        /// </summary>
        private void EmptyTrashExecute()
        {
            // Started without awaiting, so the command returns before the trash is emptied.
            _model.EmptyTrashAsync().DontAwaitLogError();
        }

        /// <summary>
        /// Empties the whole Lost Edits list, as Empty Trash empties the trash.
        /// </summary>
        private void EmptyLostEditsExecute()
        {
            _model.EmptyLostEdits();
        }

        private void UnsubscribeNodeEvents(CatalogNodeModel nodeModel)
        {
            // Null is allowed because SetCurrentNode passes the previous node, which is null on
            // first use.
            if (nodeModel != null)
            {
                nodeModel.TitleChanged -= OnNodeTitleChanged;
                nodeModel.NodeRenameOperationStarted -= OnNodeTitleChanged;
            }
        }

        private void SubscribeNodeEvents(CatalogNodeModel nodeModel)
        {
            // Callers pass only non-null nodes; SetCurrentNode checks for null first.
            nodeModel.TitleChanged += OnNodeTitleChanged;
            nodeModel.NodeRenameOperationStarted += OnNodeTitleChanged;
        }

        #region IDisposable

        /// <summary>
        /// A fallback for when Dispose was never called. It only ends the mediator subscription.
        /// </summary>
        ~GalleryHeaderViewModel()
        {
            Dispose();
        }

        private bool _disposedValue = false;

        /// <summary>
        /// The flag makes repeat calls no-ops. SuppressFinalize keeps the finalizer from running
        /// after an explicit dispose. Only the mediator subscription is released here.
        /// </summary>
        public void Dispose()
        {
            if (!_disposedValue)
            {
                _rawJpgPairDisplayOptionChangedSubscription?.Dispose();

                _disposedValue = true;
                GC.SuppressFinalize(this);
            }
        }

        #endregion
    }
}
