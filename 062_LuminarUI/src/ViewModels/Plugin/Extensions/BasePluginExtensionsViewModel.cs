/*
 * Base view model for a plugin extension dialog that shows a collection of selectable image items
 * and runs one operation on them. The apply command delegates to subclasses. The cancel command
 * closes through the common command mediator, and the open-link command opens the description
 * link. Freemium state is read once in the constructor and again on every
 * `UpdateFreemiumInfoForUser` event, which refreshes `IsFreemium`, `RemainingAttemptsCount` and
 * `IsExtensionAvailable`. Option flags and a translated ghost-reduction amount list feed subclass
 * settings. Protected helpers turn file paths into image models through the EXIF loader, load
 * fixed-size previews and choose the middle selected item as `SelectedImage`.
 */
using Common.Core.Interfaces;
using Common.Infrastructure.Enums.Plugin;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Mediators;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.MVVM.Commands;
using Common.Settings.Freemium;
using Common.Web.Interfaces;
using DBCoreWinWrapper;
using Luminar.DAM.Core.Converters;
using Luminar.DAM.Core.Extensions.Modules;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;
using MiplWrapper;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.MVVM.Helper;
using Luminar.DAM.Core.Extensions.Interfaces;
using Luminar.UI.Interfaces;

namespace Luminar.UI.ViewModels.Plugin.Extensions
{
    /// <summary>
    /// `T` is the item type; each item carries an `IsSelected` flag that drives
    /// `IsSettingsEnabled`, `UpdateFilesList` and subclass can-execute checks.
    /// </summary>
    public abstract class BasePluginExtensionsViewModel<T> : ObservableItem where T : IExtensionItemBase
    {
        private readonly IPreviewGetter _previewGetter;
        private readonly IExifLoader _exifLoader;
        /// <summary>
        /// Every preview from `GetBitmap` is requested with this fixed 600 by 600 size.
        /// </summary>
        private readonly IntSize _previewSize = new IntSize(600, 600);
        private IDescriptionInfo _descriptionInfo;
        private ObservableCollection<string> _amountList;
        private ObservableCollection<T> _items;
        /// <summary>
        /// Holds the raw `GhostReductionAmount` names in the same order as the translated
        /// `AmountList`, so a position in one matches the other.
        /// </summary>
        private List<string> _amountListNotTranslated;
        private bool _operationInProgress;
        private string _selectedAmount;
        private T _selectedImage;
        private bool _chromaticAberrationReduction;
        private bool _ghostReduction;
        private bool _autoAlignment;
        private bool _lensCorrection;
        private bool _isApplying;
        private double _width;
        private double _height;
        
        /// <summary>
        /// Protected so subclasses can check and consume freemium attempts when they apply.
        /// </summary>
        protected readonly IFreemiumFeatureHelper _freemiumFeatureHelper;

        protected readonly IDescriptionInfoProvider _descriptionInfoProvider;
        protected abstract FreemiumFeatures FreemiumType { get; }

        /// <summary>
        /// Item limit that subclasses set (focus stacking sets 100); this class never reads it.
        /// </summary>
        protected int _maxCount;
        private bool _isShowLearnMore;
        private AsyncCommand _mergeCommand;
        private DelegateCommand _cancelCommand;
        private DelegateCommand _openLinkCommand;
        private int? _remainingAttemptsCount;

        protected BasePluginExtensionsViewModel(
            IPreviewGetter previewGetter, 
            IExifLoader exifLoader, 
            IFreemiumFeatureHelper freemiumFeatureHelper, 
            IApplicationInfo applicationInfo,
            IDescriptionInfoProvider descriptionInfoProvider)
        {
            _previewGetter = previewGetter;
            _exifLoader = exifLoader;
            // Initial `Width` and `Height` values for the dialog; both can be reassigned through
            // their properties.
            _width = 1100;
            _height = 632;

            _freemiumFeatureHelper = freemiumFeatureHelper;
            _descriptionInfoProvider = descriptionInfoProvider;
            // The learn-more link is shown for every application version except the Chinese one.
            IsShowLearnMore = !applicationInfo.IsChineseVersion;

            // Runs once before subscribing so the initial state is set. It reads the abstract
            // `FreemiumType` during base construction, so overrides must not rely on fields a
            // subclass constructor assigns.
            OnUpdateFreemiumInfoForUser();
            _freemiumFeatureHelper.UpdateFreemiumInfoForUser += OnUpdateFreemiumInfoForUser;

            // Fills `AmountList` and picks its default entry before any subclass code runs.
            InitAmountList();
        }

        /// <summary>
        /// Looked up on first access and cached; the virtual `ExtensionType` is read at that point,
        /// not during construction.
        /// </summary>
        public IDescriptionInfo DescriptionInfo => _descriptionInfo ?? (_descriptionInfo = GetDescriptionInfo());
        /// <summary>
        /// Created once on first access; `ApplyExtensionCanExecute` is re-evaluated only when
        /// `RaiseCanExecuteChanged` is called.
        /// </summary>
        public AsyncCommand ApplyExtension => 
                _mergeCommand ?? (_mergeCommand = new AsyncCommand(ApplyExtensionCommandExecute, ApplyExtensionCanExecute));

        public DelegateCommand CancelCommand => 
            _cancelCommand ?? (_cancelCommand = new DelegateCommand(CancelCommandExecute));

        public DelegateCommand OpenLinkCommand => 
            _openLinkCommand ?? (_openLinkCommand = new DelegateCommand(OpenLinkCommandExecute));
        
        public virtual ObservableCollection<T> Items
        {
            get { return _items; }
            set { SetProperty(ref _items, value); }
        }

        /// <summary>
        /// True only when at least two items are selected, and false when `Items` is null. No
        /// change notification is raised for it here.
        /// </summary>
        public bool IsSettingsEnabled
        {
            get
            {
                var items = Items;
                if (items == null)
                {
                    return false;
                }

                return items.Where(x => x.IsSelected).Count() > 1;
            }
        }

        /// <summary>
        /// Recomputed on every read from the cached `DescriptionInfo`.
        /// </summary>
        public bool HasInfo => GetHasInfo();

        /// <summary>
        /// Returns false unless a subclass overrides it.
        /// </summary>
        public virtual bool IsExtensionAvailable { get; }

        public virtual List<T> SortedItems { get; }

        public virtual ExtensionType ExtensionType { get; }

        public T SelectedImage
        {
            get => _selectedImage;
            set => SetProperty(ref _selectedImage, value);
        }

        public bool OperationInProgress
        {
            get => _operationInProgress;
            set => SetProperty(ref _operationInProgress, value);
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

        public bool IsShowLearnMore
        {
            get => _isShowLearnMore;
            set => SetProperty(ref _isShowLearnMore, value);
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
            get => _chromaticAberrationReduction;
            set => SetProperty(ref _chromaticAberrationReduction, value);
        }       

        public double Width
        {
            get => _width;
            set => SetProperty(ref _width, value);
        }        

        public double Height
        {
            get => _height;
            set => SetProperty(ref _height, value);
        }

        public bool IsFreemium => _freemiumFeatureHelper.IsFreemium;

        public int? RemainingAttemptsCount
        {
            get => _remainingAttemptsCount;
            set => SetProperty(ref _remainingAttemptsCount, value);
        }       

        protected abstract bool ApplyExtensionCanExecute();

        protected abstract Task ApplyExtensionCommandExecute();

        /// <summary>
        /// Returns null when the loader yields no metadata or anything throws. Exceptions are
        /// logged as warnings and swallowed, so callers must handle null.
        /// </summary>
        protected IDAMImageModel GetImageFromPath(string path)
        {
            IDAMImageModel item = null;

            try
            {
                ExifDataWrapper metadata = _exifLoader.ReadMetadata(path, true);
                if (metadata != null)
                {
                    DBExivImgAttribWrapper dbAttributes = ExivAttributesHelper.ConvertMiplExifToDbExivAttributes(metadata, new FileInfo(path));
                    item = new PluginDAMImageModel(path, dbAttributes);
                }
            }
            catch (Exception ex)
            {
                Log.Warning("Error occured while sorting paths by EV. " + ex.Message);
            }

            return item;
        }

        /// <summary>
        /// Paths that fail to load are skipped, so the result can be shorter than `paths` and
        /// positions need not line up.
        /// </summary>
        protected List<IDAMImageModel> GetImagesFromPaths(List<string> paths)
        {
            List<IDAMImageModel> itemModels = new List<IDAMImageModel>();
            foreach (string item in paths)
            {
                IDAMImageModel model = GetImageFromPath(item);
                if (model != null)
                {
                    itemModels.Add(model);
                }
            }
            return itemModels;
        }

        /// <summary>
        /// For callers outside the view model when availability changes; it refreshes the binding
        /// and the apply command's enabled state.
        /// </summary>
        public void UpdateExtensionAvailability()
        {
            RaisePropertyChanged(nameof(IsExtensionAvailable));
            ApplyExtension?.RaiseCanExecuteChanged();
        }

        private void InitAmountList()
        {
            // Names come in enum declaration order, and each is translated for display.
            _amountListNotTranslated = new List<string>(Enum.GetNames(typeof(GhostReductionAmount)));
            var translatedAmount = _amountListNotTranslated.ConvertAll(amount => amount.Translate());
            AmountList = new ObservableCollection<string>(translatedAmount);
            // Defaults to the second entry, so the enum needs at least two names or this indexer
            // throws.
            SelectedAmount = AmountList[1];
        }

        /// <summary>
        /// Makes `SelectedImage` the middle item among the selected ones; nothing changes when
        /// `SortedItems` is null or empty.
        /// </summary>
        protected void UpdateFilesList()
        {
            if (SortedItems != null && SortedItems.Any())
            {
                var fileList = SortedItems.Where(x => x.IsSelected).ToList();

                // For 5 selected items this is ceil(2.5) - 1 = 2, the third item. For 4 it is
                // ceil(2) - 1 = 1, the second. For 0 it is -1, which the check skips.
                var apprSelectedImageIndex = (int)(Math.Ceiling(((double)fileList.Count / 2)) - 1);
                if (apprSelectedImageIndex > -1 && apprSelectedImageIndex < SortedItems.Count)
                {
                    SelectedImage = fileList[apprSelectedImageIndex];
                }
            }
        }

        /// <summary>
        /// Hook for choosing the item an operation is based on; by default it is the current
        /// `SelectedImage`.
        /// </summary>
        protected virtual T GetReferenceItem()
        {
            return SelectedImage;
        }

        protected BitmapSource GetBitmap(string path)
        {
            return _previewGetter.GetBitmap(path, _previewSize);
        }

        /// <summary>
        /// Closes through the shared files command `Close` rather than by raising an event.
        /// </summary>
        private void CancelCommandExecute()
        {
            CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().FilesCommands.Close.Execute();
        }

        /// <summary>
        /// Runs at construction and whenever the freemium helper reports changed user info.
        /// </summary>
        private void OnUpdateFreemiumInfoForUser()
        {
            RaisePropertyChanged(nameof(IsFreemium));
            RemainingAttemptsCount = _freemiumFeatureHelper.GetRemainingAttemptsCount(FreemiumType);
            RaisePropertyChanged(nameof(IsExtensionAvailable));
        }

        /// <summary>
        /// Both a hint and a link must be non-empty; a null `DescriptionInfo` gives false.
        /// </summary>
        private bool GetHasInfo()
        {
            return !string.IsNullOrEmpty(DescriptionInfo?.Hint) && !string.IsNullOrEmpty(DescriptionInfo?.Link);
        }

        private IDescriptionInfo GetDescriptionInfo()
        {
            return _descriptionInfoProvider.GetDescriptionInfo(ExtensionType);
        }

        /// <summary>
        /// `Link` is null when no description info was provided.
        /// </summary>
        private void OpenLinkCommandExecute()
        {
            UrlManager.OpenUrl(DescriptionInfo?.Link, false, true);
        }
    }
}
