/*
 * Shared view-model logic for a library panel. It collects a set of gallery images as items of
 * type T and runs an extension over them, with settings toggles, an amount picker and freemium
 * attempt counts. Subclasses supply the image names, the apply step and each command body, and the
 * base class wires lazily created commands to those abstract methods. Assigning Items hooks its
 * CollectionChanged event. From then on, every change flows through OnItemsCollectionChanged,
 * which refreshes HasItems, command availability, the name list with its middle selection, and
 * whether settings are enabled. Images are added by filtering the gallery multiselection through
 * CheckFiles. The freemium helper's events keep RemainingAttemptsCount in step for this view
 * model's FreemiumType.
 */
using Analytics = Common.Web.Helpers.Analytics;
using System;
using System.Windows;
using System.Windows.Media;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Extensions.Interfaces;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.Luminosity.ViewModels;
using Common.MVVM;
using Common.MVVM.Commands;
using Luminar.DAM.Core.Enums;
using Common.Settings.FeaturesDiscoverability;
using Common.Settings.Freemium;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Prism.Commands;

namespace Luminar5.UI.ViewModels.RightPanel.Library
{
    /// <summary>
    /// T must be a reference type implementing IExtensionItem; the code reads each item's
    /// ImageModel to map it back to gallery images and their Guids.
    /// </summary>
    public abstract class BaseExtensionsViewModel<T>: ObservableItem where T:class, IExtensionItem
    {
        private readonly MainContainer _mainContainer;
        private readonly IPreviewGetter _previewGetter;
        protected readonly GalleryManager _galleryManager;
        private readonly IFeaturesDiscoverabilityHelper _featuresDiscoverabilityHelper;
        protected readonly IFreemiumFeatureHelper _freemiumFeatureHelper;
        private ObservableCollection<string> _amountList;
        private ObservableCollection<T> _items;

        private ObservableCollection<string> _imagesNameList;
        /// <summary>
        /// Untranslated enum names, kept in the same order as AmountList so that an index into one
        /// list addresses the matching entry in the other.
        /// </summary>
        private List<string> _amountListNotTranslated;
        /// <summary>
        /// Starts true, so Apply and Remove-all are not blocked by this flag until something sets
        /// it to false.
        /// </summary>
        private bool _operationsAllowed = true;
        private bool _operationInProgress;
        private bool _isSettingsEnabled;
        private string _selectedAmount;
        private string _selectedImage;
        private bool _isReflecting;
        private bool _chromaticAberrationReductiontion;
        private bool _ghostReduction;
        private bool _autoAlignment;
        private bool _isApplying;
        /// <summary>
        /// Null means CheckFiles collects images without a size limit.
        /// </summary>
        protected int? _maxCount;
        /// <summary>
        /// Key passed to the discoverability helper when checking whether the feature is new and
        /// when marking it as seen.
        /// </summary>
        protected DiscoverableFeatures _type;
        private int _remainingAttemptsCount;

        private DelegateCommand _removeAllImagesCommand;
        private AsyncCommand _mergeCommand;
        private DelegateCommand _settingCommand;
        private DelegateCommand _chromaticAberrationReductionCommand;
        private DelegateCommand _autoAlignmentCommmand;
        private DelegateCommand _ghostReductionCommand;
        private DelegateCommand _amountChangedCommand;
        private bool _isSettingsChecked;
        private bool _lensCorrection;

        protected abstract FreemiumFeatures FreemiumType { get; }
        
        protected abstract bool ApplyExtensionCanExecute();

        protected abstract Task ApplyExtensionCommandExecute();

        protected abstract IEnumerable<string> GetImagesNames();

        protected abstract void SettingCommandExecute();

        protected abstract void AutoAlignmentCommandExecute();

        protected abstract void GhostReductionCommandExecute();

        protected abstract void ChromaticAberrationReductionCommandExecute();

        protected abstract void AmountChangedCommandExecute();

        protected abstract void RemoveAllImagesExecute();

        /// <summary>
        /// Each command is created on first access and then reused, so RaiseCanExecuteChanged calls
        /// reach the same instance the view binds to.
        /// </summary>
        public DelegateCommand RemoveAllImagesCommand => _removeAllImagesCommand ??= 
            new DelegateCommand(RemoveAllImagesExecute, RemoveAllImagesCanExecute);
        
        /// <summary>
        /// The async apply command; its can-execute state comes entirely from the subclass's
        /// ApplyExtensionCanExecute.
        /// </summary>
        public AsyncCommand ApplyExtension => _mergeCommand ??=
            new AsyncCommand(ApplyExtensionCommandExecute, ApplyExtensionCanExecute);

        public DelegateCommand SettingCommand => _settingCommand ??=
            new DelegateCommand(SettingCommandExecute);

        public DelegateCommand ChromaticAberrationReductionCommand => _chromaticAberrationReductionCommand ??= 
            new DelegateCommand(ChromaticAberrationReductionCommandExecute);

        public DelegateCommand AutoAlignmentCommand => _autoAlignmentCommmand ??=
            new DelegateCommand(AutoAlignmentCommandExecute);

        public DelegateCommand GhostReductionCommand => _ghostReductionCommand ??= 
            new DelegateCommand(GhostReductionCommandExecute);

        public DelegateCommand AmountChangedCommand => _amountChangedCommand ??=
            new DelegateCommand(AmountChangedCommandExecute);

        /// <summary>
        /// Items для объединения
        /// </summary>
        public virtual ObservableCollection<T> Items
        {
            get => _items;
            // Moves the CollectionChanged subscription from the old collection to the new one, so
            // a replaced collection stops driving this view model. It then calls the handler once
            // with null event args to refresh derived state for the new contents. Overrides of
            // OnItemsCollectionChanged must therefore accept a null argument and a null Items.
            set
            {
                if (_items != null)
                {
                    _items.CollectionChanged -= OnItemsCollectionChanged;
                }

                if (value != null)
                {
                    value.CollectionChanged += OnItemsCollectionChanged;
                }

                _items = value;
                RaisePropertyChanged(nameof(Items));
                OnItemsCollectionChanged(_items, null);
            }
        }
        
        public ObservableCollection<string> ImagesNameList
        {
            get => _imagesNameList;
            set => SetProperty(ref _imagesNameList, value);
        }
        
        public string SelectedImage
        {
            get => _selectedImage;
            set => SetProperty(ref _selectedImage, value);
        }         
        
        public bool OperationsAllowed
        {
            get => _operationsAllowed;
            // Always raises, even when the value is unchanged. Setting true also clears
            // OperationInProgress. Both commands then re-query their can-execute state, because
            // each depends on this flag.
            set
            {
                _operationsAllowed = value;
                RaisePropertyChanged(nameof(OperationsAllowed));

                if (value)
                {
                    OperationInProgress = false;
                }

                ApplyExtension.RaiseCanExecuteChanged();
                RemoveAllImagesCommand.RaiseCanExecuteChanged();
            }
        }
        
        public bool OperationInProgress
        {
            get => _operationInProgress;
            set => SetProperty(ref _operationInProgress, value);
        }          
        

        public bool IsSettingsEnabled
        {
            get => _isSettingsEnabled;
            set => SetProperty(ref _isSettingsEnabled,value);
        }

        
        public ObservableCollection<string> AmountList
        {
            get => _amountList;
            set => SetProperty(ref _amountList, value);
        }

        public string SelectedAmount
        {
            get => _selectedAmount;
            set => SetProperty(ref _selectedAmount, value);
        }

        public bool IsApplying
        {
            get => _isApplying;
            set => SetProperty(ref _isApplying, value);
        }

        public bool AutoAlignment
        {
            get => _autoAlignment;
            set => SetProperty(ref _autoAlignment, value);
        }        
        
        public bool LensCorrection
        {
            get => _lensCorrection;
            set => SetProperty(ref _lensCorrection, value);
        }

        public bool GhostReduction
        {
            get => _ghostReduction;
            set => SetProperty(ref _ghostReduction, value);
        }

        public bool ChromaticAberrationReduction
        {
            get => _chromaticAberrationReductiontion;
            set => SetProperty(ref _chromaticAberrationReductiontion, value);
        }

        public bool IsReflecting
        {
            get => _isReflecting;
            set => SetProperty(ref _isReflecting, value);
        }

        public bool IsSettingsChecked
        {
            get => _isSettingsChecked;
            set => SetProperty(ref _isSettingsChecked, value);
        }
        
        /// <summary>
        /// Plain auto-property without change notification; SetIsDiscovered and UpdateIsDiscovered
        /// raise PropertyChanged for it themselves.
        /// </summary>
        public bool IsDiscovered { get; set; }
        
        public virtual bool IsInstalled => false;

        protected virtual PreviewSizeEnum PreviewSize => PreviewSizeEnum.Preview250;

        /// <summary>
        /// False when Items is null, because the lifted comparison of a null count with 0 yields
        /// false.
        /// </summary>
        public bool HasItems => Items?.Count > 0;

        public bool IsFreemium => _freemiumFeatureHelper.IsFreemium;

        public int RemainingAttemptsCount
        {
            get => _remainingAttemptsCount;
            set => SetProperty(ref _remainingAttemptsCount, value);
        }

        /// <summary>
        /// Subscribes to the freemium helper's events and fills the amount list, so SelectedAmount
        /// already holds a value before any binding reads it.
        /// </summary>
        public BaseExtensionsViewModel(IPreviewGetter previewGetter, GalleryManager galleryManage, MainContainer mainContainer,
            IFeaturesDiscoverabilityHelper featuresDiscoverabilityHelper, IFreemiumFeatureHelper freemiumFeatureHelper)
        {
            _mainContainer = mainContainer;
            _previewGetter = previewGetter;
            _galleryManager = galleryManage;
            _featuresDiscoverabilityHelper = featuresDiscoverabilityHelper;
            _freemiumFeatureHelper = freemiumFeatureHelper;
            
            _freemiumFeatureHelper.AttemptsCountChanged += OnAttemptsCountChanged;
            _freemiumFeatureHelper.UpdateFreemiumInfoForUser += OnUpdateFreemiumInfoForUser;
            
            InitAmountList();
        }

        /// <summary>
        /// Runs for every change to Items, and once more with null arguments whenever Items is
        /// replaced.
        /// </summary>
        protected virtual void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(HasItems));
            ApplyExtension.RaiseCanExecuteChanged();
            RemoveAllImagesCommand.RaiseCanExecuteChanged();
            UpdatesEnabling();
        }

        /// <summary>
        /// Rebuilds the image-name list from the subclass's GetImagesNames and then recomputes
        /// whether settings are available.
        /// </summary>
        protected virtual void UpdatesEnabling()
        {
            InitFilesList(GetImagesNames());
            CheckEnabling();
        }

        protected virtual void CheckEnabling()
        {
            // Settings need at least two items; a null Items, an empty one or a single item
            // disables them.
            IsSettingsEnabled = Items?.Count > 1;
        }

        /// <summary>
        /// The names are materialised once, so the source is enumerated a single time. When there
        /// are entries, the middle name is preselected: 5 names give Ceiling(2.5) - 1 = 2, the
        /// third, and 4 names give Ceiling(2) - 1 = 1, the second. An empty list leaves
        /// SelectedImage unchanged.
        /// </summary>
        protected void InitFilesList(IEnumerable<string> list)
        {
            var items = list.ToList();
            ImagesNameList = new ObservableCollection<string>(items);
            if (items.Any())
            {
                var selectedIndex = (int)Math.Ceiling(ImagesNameList.Count / 2d) - 1;
                if (selectedIndex > -1 && selectedIndex < ImagesNameList.Count)
                {
                    SelectedImage = ImagesNameList[selectedIndex];
                }
            }

        }

        /// <summary>
        /// Builds display strings from the GhostReductionAmount names through the translator and
        /// keeps the raw names alongside in the same order. Index 1 is selected by default, so the
        /// enum must define at least two names or this throws.
        /// </summary>
        private void InitAmountList()
        {
            _amountListNotTranslated = new List<string>(Enum.GetNames(typeof(GhostReductionAmount)));
            var convertedList = _amountListNotTranslated.ConvertAll(amount => TranslatorExtension.Translate(amount));
            AmountList = new ObservableCollection<string>(convertedList);
            SelectedAmount = AmountList[1];
        }

        /// <summary>
        /// Always requests the subclass's PreviewSize with no cancellation; originalState is passed
        /// through unchanged.
        /// </summary>
        protected ImageSource GetImagePreview(IDAMImageModel imageModel, bool originalState = true)
        {
            return _previewGetter.GetImagePreview(imageModel, PreviewSize, CancellationToken.None, originalState);
        }

        protected void CheckImageMetadata(IDAMImageModel imageModel)
        {
            _mainContainer.Current.ImageUpdatingManager.UpdateImageMetadataIfNeeded(imageModel);
        }

        /// <summary>
        /// Like TryGetNewItems, but keeps only non-video images, sorted by file extension and then
        /// capture time, before merging them with the current items.
        /// </summary>
        protected List<IDAMImageModel> TryGetNewImages()
        {
            return CheckFiles(TryGetNewItemsForCheck());
        }

        protected IEnumerable<IDAMImageModel> TryGetNewItemsForCheck()
        {
            return _galleryManager.GetMultiselectedImageModels().
                Where(x => !x.IsVideo).OrderBy(x => x.GetFileExtension()).ThenBy(x => x.CaptureTime);
        }

        protected List<IDAMImageModel> TryGetNewItems()
        {
            // Takes the multiselection as it is, videos included and in its own order.
            var _multiSelectionList = _galleryManager.GetMultiselectedImageModels();
            return CheckFiles(_multiSelectionList);
        }

        /// <summary>
        /// Collects the Guid of each item's image model from a copy of Items, then clears Items.
        /// Clearing raises CollectionChanged, which refreshes the dependent state. Returns the
        /// collected Guids.
        /// </summary>
        protected List<string> RemoveImages()
        {
            var imageGuids = new List<string>();
            Items.ToList().ForEach(image =>
            {
                imageGuids.Add(image.ImageModel.Guid);
                return;
            });
            
            Items.Clear();
            return imageGuids;
        }

        private bool RemoveAllImagesCanExecute()
        {
            // All three must hold: there is something to remove, operations are allowed, and none
            // is running.
            return HasItems && OperationsAllowed && !OperationInProgress;
        }

        /// <summary>
        /// Maps the translated selection back to its untranslated enum name by index, since the two
        /// lists share order. Returns an empty string when the selection is not in AmountList.
        /// </summary>
        protected string GetSelectAmountForAnalytics()
        {
            var index = AmountList.IndexOf(SelectedAmount);
            if (index < 0 || index >= _amountListNotTranslated.Count)
            {
                return string.Empty;
            }
            
            return _amountListNotTranslated[index];
        }
        
        /// <summary>
        /// Returns the current items' image models followed by new models from the input. An input
        /// model already held in Items, compared by reference, is skipped. Each added model gets
        /// its metadata refreshed first. The limit is checked after each add, and the loop stops
        /// once the list holds more than _maxCount models.
        /// </summary>
        protected virtual List<IDAMImageModel> CheckFiles(IEnumerable<IDAMImageModel> items)
        {
            var imagesEnumerable = Items ?? Enumerable.Empty<T>();
            var imagesModels = imagesEnumerable.Select(image => image.ImageModel).ToList();
            foreach (var item in items)
            {
                if (imagesEnumerable.FirstOrDefault(x => x.ImageModel == item) != null) continue;

                CheckImageMetadata(item);
                imagesModels.Add(item);
                
                if (_maxCount.HasValue && imagesModels.Count > _maxCount)
                {
                    break;
                }
            }

            return imagesModels;
        }
        
        /// <summary>
        /// Marks the feature as seen with the helper only the first time; later calls do nothing.
        /// </summary>
        public void SetIsDiscovered()
        {
            if (!IsDiscovered)
            {
                IsDiscovered = true;
                _featuresDiscoverabilityHelper.MarkAsSeen(_type);
                RaisePropertyChanged(nameof(IsDiscovered));
            }
        }
        
        /// <summary>
        /// Syncs IsDiscovered with the helper. A feature that is no longer new is marked discovered
        /// through SetIsDiscovered. A new one resets IsDiscovered to false and notifies the view.
        /// </summary>
        public void UpdateIsDiscovered()
        {
            var isNew = _featuresDiscoverabilityHelper.IsNew(_type);
            if (!isNew)
            {
                SetIsDiscovered();
            }
            else
            {
                IsDiscovered = !isNew;
                RaisePropertyChanged(nameof(IsDiscovered));   
            }
        }

        /// <summary>
        /// After the user's freemium info changes, refreshes the freemium flag and this feature's
        /// attempt count.
        /// </summary>
        private void OnUpdateFreemiumInfoForUser()
        {
            RaisePropertyChanged(nameof(IsFreemium));
            RemainingAttemptsCount = _freemiumFeatureHelper.GetRemainingAttemptsCount(FreemiumType);
        }
        
        /// <summary>
        /// The helper reports changes for every feature; only changes for this view model's
        /// FreemiumType update the count.
        /// </summary>
        private void OnAttemptsCountChanged(FreemiumFeatures feature)
        {
            if (feature != FreemiumType)
            {
                return;
            }
            
            RemainingAttemptsCount = _freemiumFeatureHelper.GetRemainingAttemptsCount(FreemiumType);
        }
    }
}
