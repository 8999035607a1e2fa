/*
 * Collects bracketed exposures for an HDR merge, works out each image's exposure value, and starts
 * the merge either directly or through a modal bracket dialog. StartAddItems marks an operation in
 * progress and hands new images to a background task. That task skips images already present,
 * checks the paths, builds item view models and appends them on the dispatcher. Applying first
 * checks freemium attempts and lost files. It then opens the dialog when several brackets are
 * found or batch mode is checked, or else runs the model's Make on a worker thread. Dialog
 * outcomes arrive as navigation service events, which copy the dialog's settings back through
 * SyncSettings before raising MergeExecuted, MergeCancel or MergeCancelWhileProcessing.
 */
using Common.Core.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Enums.Plugin;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Events.WebEvents;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.Settings.FeaturesDiscoverability;
using Common.Settings.Freemium;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Extensions.Interfaces;
using Luminar.DAM.Core.Extensions.Modules;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using Luminar.Filters.Interfaces;
using Luminar.UI.Interfaces;
using Luminar.UI.Models;
using Luminar.UI.ViewModels.Dialogs;
using Luminar.UI.Views;
using MiplWrapper;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using Luminar5.UI.Models.Panorama;
using Luminar5.UI.Views.RightPanel.Library;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Exceptions;
using Luminar.DAM.Core.Extensions.Interfaces;
using Luminar.DAM.Core.Extensions.Modules;
using Luminar.DAM.Core.Strings;
using Luminar.UI.Models;

namespace Luminar5.UI.ViewModels.RightPanel.Library
{
    /// <summary>
    /// Panel view model for HDR merging over IBracketExtensionItem entries. The base class supplies
    /// Items, the operation flags, the setting toggles and the file-name list, and this class adds
    /// bracket detection, EV calculation and the two merge paths.
    /// </summary>
    public class HdrMergeViewModel : BaseExtensionsViewModel<IBracketExtensionItem>
    {
        private readonly HdrMergeModel _hdrMergeModel;
        private readonly IDispatcher _dispatcher;
        private readonly EvModel _evModel;
        private readonly IExifLoader _exifLoader;
        private readonly IEventAggregator _eventAggregator;
        private readonly IHdrMergeViewAssociation _hdrMergeViewAssociation;
        private readonly IHdrMergeNavigationService _hdrMergeNavigationService;
        private readonly IPathsProvider _pathsProvider;
        private readonly IDescriptionInfoProvider _descriptionInfoProvider;
        private readonly IApplicationInfo _applicationInfo;
        private readonly ExtensionType _extensionType = ExtensionType.Hdr;
        /// <summary>
        /// CheckEnabling sets this when the brackets model sees more than one bracket in Items. It
        /// sends Apply to the dialog instead of the direct merge.
        /// </summary>
        private bool _isHDRSettingsEnabled;
        private readonly string _iconPath = "pack://application:,,,/LuminarAI.UI;component/Resources/hdrMerge.png";
        private readonly string _shadowColor = "#F565E9";
        /// <summary>
        /// Created once per view model and asked to group Items into brackets.
        /// RemoveAllImagesExecute clears it.
        /// </summary>
        private readonly HDRBracketsModel _bracketsModel;
        private ObservableCollection<string> _referenceImagesEvList;
        private string _selectedReferenceImagesEv;
        private bool _isAddingInProgess;
        private bool _isBatchHdrChecked;
        private readonly string _header;
        /// <summary>
        /// A fresh timer is created by StartAdding for each add and disposed by FinishAdding, so
        /// the two must always run as a pair.
        /// </summary>
        private Timer _addImagesDelayTimer;
        protected override FreemiumFeatures FreemiumType => FreemiumFeatures.HdrMerge_Batch;
        public event EventHandler MergeExecuted;
        public event EventHandler MergeCancel;
        public event EventHandler MergeCancelWhileProcessing;
        /// <summary>
        /// Snapshot of Items sorted by ascending EV, taken in GetImagesNames. Its positions line up
        /// with the names that method returns, which lets GetReferenceItem map a selected name back
        /// to its item.
        /// </summary>
        private List<IBracketExtensionItem> _sortedItemsForFilesList;
        /// <summary>
        /// Cached by GetDescriptionInfo after the first lookup.
        /// </summary>
        private IDescriptionInfo _descritionInfo;
        private readonly IExtensionsManager _extensionsManager;

        /// <summary>
        /// Exposes the model's method as a delegate, so callers can select the merged image without
        /// holding the model.
        /// </summary>
        public System.Action SelectResult => _hdrMergeModel.SelectAddedImage;
        
        public override bool IsInstalled => _extensionsManager.IsHDRMergeInstalled;

        protected override PreviewSizeEnum PreviewSize => PreviewSizeEnum.Size300;

        public bool IsHDRSettingsEnabled
        {
            get => _isHDRSettingsEnabled; 
            set => SetProperty(ref _isHDRSettingsEnabled, value);
        }
        
        public ObservableCollection<string> ReferenceImagesEvList
        {
            get => _referenceImagesEvList;
            set => SetProperty(ref _referenceImagesEvList, value);
        }

        public string SelectedReferenceImagesEv
        {
            get => _selectedReferenceImagesEv;
            set => SetProperty(ref _selectedReferenceImagesEv, value);
        }

        public bool IsAddingInProgess
        {
            get => _isAddingInProgess;
            set => SetProperty(ref _isAddingInProgess, value);
        }
        
        public bool IsBatchHdrChecked
        {
            get => _isBatchHdrChecked;
            set => SetProperty(ref _isBatchHdrChecked, value);
        }

        /// <summary>
        /// Needs at least two items, while ApplyExtensionCanExecute needs only one. With a single
        /// item, Apply can still run (single-image HDR) but IsEnabled is false.
        /// </summary>
        public bool IsEnabled => Items?.Count > 1 && !OperationInProgress;

        public HdrMergeViewModel(IPreviewGetter previewGetter,
            HdrMergeModel hdrMergeModel,
            GalleryManager galleryManager,
            IDispatcher dispatcher,
            MainContainer mainContainer,
            IExifLoader exifLoader,
            IEventAggregator eventAggregator,
            IHdrMergeViewAssociation hdrMergeViewAssociation,
            IHdrMergeNavigationService hdrMergeNavigationService,
            IFeaturesDiscoverabilityHelper featuresDiscoverabilityHelper,
            IExtensionsManager extensionsManager,
            IFreemiumFeatureHelper freemiumFeatureHelper,
            IPathsProvider pathsProvider,
            IApplicationInfo applicationInfo,
            IDescriptionInfoProvider descriptionInfoProvider) :
            base(previewGetter,
                galleryManager,
                mainContainer,
                featuresDiscoverabilityHelper,
                freemiumFeatureHelper)
        {
            _hdrMergeModel = hdrMergeModel;
            _type = DiscoverableFeatures.Extensions_HdrMerge;
            _header = _extensionType.GetDescription().Translate();
            _dispatcher = dispatcher;
            _applicationInfo = applicationInfo;
            _bracketsModel = new HDRBracketsModel();
            _exifLoader = exifLoader;
            _eventAggregator = eventAggregator;
            _hdrMergeViewAssociation = hdrMergeViewAssociation;
            _hdrMergeNavigationService = hdrMergeNavigationService;
            _pathsProvider = pathsProvider;
            _descriptionInfoProvider = descriptionInfoProvider;
            _evModel = new EvModel();
            // Upper limit on files that GetPathesError receives when new images are validated.
            _maxCount = 1000;
            // Views are associated here and again before each dialog opens.
            _hdrMergeViewAssociation.AssociateViews(HdrMergeViews.ViewsDictionary);
            InitReferenceImagesEvList();
            _extensionsManager = extensionsManager;
        }

        protected override bool ApplyExtensionCanExecute()
        {
            // Raising IsEnabled here keeps it in step every time the command's availability is
            // queried.
            RaisePropertyChanged(nameof(IsEnabled));
            return Items?.Count > 0 && !OperationInProgress;
        }

        protected override async Task ApplyExtensionCommandExecute()
        {
            // When no freemium attempts remain, only the upgrade prompt is shown and no flags
            // change.
            if (_freemiumFeatureHelper.IsFreemium && _freemiumFeatureHelper.GetRemainingAttemptsCount(FreemiumType) <= 0)
            {
                _freemiumFeatureHelper.ShowUpgrade();
                return;
            }

            // The lost-file check runs before any busy flag is set, so the early return leaves the
            // panel state unchanged.
            var error = _hdrMergeModel.GetLostFileError(Items.Select(x => (IDAMImageModel)x.ImageModel).ToList());
            if (!string.IsNullOrEmpty(error))
            {
                ShowError(error);
                MergeCancel?.Invoke(this, EventArgs.Empty);
                return;
            }

            // Marks the panel busy and re-queries both commands before either merge path starts.
            IsApplying = true;
            OperationInProgress = true;
            ApplyExtension.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(IsEnabled));
            RemoveAllImagesCommand.RaiseCanExecuteChanged();

            // The dialog path clears the busy flags at once because the dialog runs its own merge
            // and reports back through the navigation service events.
            if (IsHDRSettingsEnabled || IsBatchHdrChecked)
            {
                IsApplying = false;
                OperationInProgress = false;
                ShowHdrMergeDialog();
                return;
            }

            // When the selected name is not found in ImagesNameList, the first item is used as
            // the reference.
            var referenceItem = GetReferenceItem() ?? Items[0];
            // Runs on the thread pool so the UI stays responsive. The reference path is split into
            // file name and directory, for example C:\shots\b.cr2 gives b.cr2 and C:\shots.
            var isSuccess = await Task.Run(() =>
                _hdrMergeModel.Make(Items, GetHdrSettings(), 
                    Path.GetFileName(referenceItem.ImagePath), 
                    Path.GetDirectoryName(referenceItem.ImagePath)));

            // On success OperationInProgress is left as set above. Only the failure branch clears
            // it and re-queries the commands.
            if (isSuccess)
            {
                IsApplying = false;
                SetIsDiscovered();
                MergeExecuted?.Invoke(this, EventArgs.Empty);
                ChangeFreemiumAttemptsCount();
            }
            else
            {
                IsApplying = false;
                MergeCancel?.Invoke(this, EventArgs.Empty);
                OperationInProgress = false;
                ApplyExtension.RaiseCanExecuteChanged();
                RemoveAllImagesCommand.RaiseCanExecuteChanged();
            }
        }

        private void ShowHdrMergeDialog()
        {
            // ShowDialog blocks until the window closes, so the closed event is published only
            // after the dialog ends.
            _eventAggregator.GetEvent<ModalWebWindowOpened>().Publish();
            ShowBracketDialog();
            _eventAggregator.GetEvent<ModalWebWindowClosed>().Publish();
        }

        private void ShowBracketDialog()
        {
            _hdrMergeViewAssociation.AssociateViews(HdrMergeViews.ViewsDictionary);
            // The async enumerable is passed unstarted. EV filling and bracket grouping run only
            // when the dialog begins enumerating it.
            var parameter = new HdrMergeNavigationParams(GetBracketViewModelsAsync(), GetHdrMergeSettings());
            var descriptionInfo = GetDescriptionInfo();
            var window = new ExtensionWindow(_header, HdrMergeViews.HDRBrackets, parameter, _iconPath, _shadowColor,
                descriptionInfo, _applicationInfo, _hdrMergeNavigationService)
            {
                Owner = System.Windows.Application.Current.MainWindow
            };
            // Handlers are attached only while the dialog is open and removed once ShowDialog
            // returns, so repeated dialogs do not stack subscriptions.
            _hdrMergeNavigationService.NavigateToResult += NavigateToResult;
            _hdrMergeNavigationService.Cancel += OnCancel;
            _hdrMergeNavigationService.CancelWhileProcessing += OnCancelProcessing;
            window.ShowDialog();
            _hdrMergeNavigationService.NavigateToResult -= NavigateToResult;
            _hdrMergeNavigationService.Cancel -= OnCancel;
            _hdrMergeNavigationService.CancelWhileProcessing -= OnCancelProcessing;;
        }

        private IDescriptionInfo GetDescriptionInfo()
        {
            // The first call queries the provider, and later calls return the cached value.
            return _descritionInfo ??= _descriptionInfoProvider.GetDescriptionInfo(_extensionType);
        }

        private async IAsyncEnumerable<IBracketViewModel> GetBracketViewModelsAsync()
        {
            // EV calculation and bracket grouping run off the caller's thread. Items are yielded
            // only after the whole array has been computed.
            var array = await Task.Run(() =>
            {
                FillExposureValues();
                return _bracketsModel.GetAllHDRBrackets(Items);
            });

            foreach (var item in array)
            {
                yield return item;
            }
        }

        /// <summary>
        /// When only one bracket is present, EVs are recalculated and the file-name list is rebuilt
        /// in EV order for reference selection. With several brackets, the list is left as it is.
        /// </summary>
        protected override void UpdatesEnabling()
        {
            CheckEnabling();
            if (!IsHDRSettingsEnabled)
            {
                FillExposureValues();
                InitFilesList(GetImagesNames());
            }
        }

        private void FillExposureValues()
        {
            // Null Items leaves every EV untouched.
            var images = Items?.Select(x=>x.ImageModel).ToList();
            if (images != null)
            {
                var imagesEv = _evModel.CalculateImagesEv(images);
                foreach (var image in Items)
                {
                    // An item with no matching entry in the calculated list gets the default value
                    // of Item2.
                    image.EV = imagesEv.FirstOrDefault(i => i.Item1 == image.ImageModel).Item2;
                }
            }
        }

        private void NavigateToResult()
        {
            // Each navigation callback goes through the dispatcher, so the settings copy and the
            // event handlers run there whatever thread raises the callback.
            _dispatcher.Invoke(() =>
            {
                SetIsDiscovered();
                SyncSettings();
                MergeExecuted?.Invoke(this, EventArgs.Empty);
                ChangeFreemiumAttemptsCount();
            });
        }

        private void OnCancel()
        {
            _dispatcher.Invoke(() =>
            {
                SyncSettings();
                MergeCancel?.Invoke(this, EventArgs.Empty);
            });
        }

        private void OnCancelProcessing()
        {
            _dispatcher.Invoke(() =>
            {
                SyncSettings();
                MergeCancelWhileProcessing?.Invoke(this, EventArgs.Empty);
            });
        }

        private IBracketExtensionItem GetReferenceItem()
        {
            IBracketExtensionItem res = null;

            // A missing name gives -1 and a null list gives a null index. Both fail the pattern
            // below, so the method returns null and the caller uses its fallback.
            var index = ImagesNameList?.IndexOf(SelectedImage);
            if (index is >= 0 && index < Items.Count)
            {
                return _sortedItemsForFilesList[(int)index];
            }
            return res;
        }

        /// <summary>
        /// Returns true only when a background add has been started. It returns false when adding
        /// is not allowed, another operation is running, or every candidate is already in Items.
        /// </summary>
        public bool StartAddItems()
        {
            var ret = false;
            if (OperationsAllowed && !OperationInProgress)
            {
                OperationInProgress = true;

                // With Items null, an empty collection is used, so every candidate counts as new.
                var collection = Items ?? new ObservableCollection<IBracketExtensionItem>();
                var items = TryGetNewItemsForCheck();
                if (!items
                        .Where(i => !collection.Any(x => x.ImageModel == i))
                        .Any())
                {
                    OperationInProgress = false;
                    return ret;
                }

                ret = true;
                StartAdding();
                // Fire-and-forget: errors from the add are reported through ShowError inside
                // AddItems, not back to this caller.
                Task.Run(() => { AddItems(items); }).DontAwait();
            }

            return ret;
        }

        private void OnTimerElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            // The timer fires after 500 ms only if FinishAdding has not already stopped it, so
            // short adds never show the progress state.
            IsAddingInProgess = true;
        }

        private void AddItems(IEnumerable<IDAMImageModel> items)
        {
            // Runs on the worker thread started by StartAddItems.
            var error = TryAddImages(items);
            if (!string.IsNullOrEmpty(error))
            {
                // DropError is published before the error message is shown.
                _eventAggregator.GetEvent<DropError>().Publish();
                ShowError(error);
            }
        }

        private string TryAddImages(IEnumerable<IDAMImageModel> items)
        {
            var guids = new List<string>();
            ObservableCollection<IBracketExtensionItem> collection = Items ?? new ObservableCollection<IBracketExtensionItem>();
            var newItems = new ObservableCollection<IBracketExtensionItem>();
            var files = CheckFiles(items);
            
            // On a path error, the timer is stopped and OperationInProgress is cleared through the
            // dispatcher, and Items is not changed.
            var error = _hdrMergeModel.GetPathesError(files, _maxCount);
            if (!string.IsNullOrEmpty(error))
            {
                FinishAdding();
                _dispatcher.Invoke(() => OperationInProgress = false);
                
                return error;
            }
            
            // When the checked file count equals the current item count, the else branch only ends
            // the add and clears OperationInProgress.
            if (files is { Count: > 0 } && files.Count != collection.Count)
            {
                // Only models not already present (compared by ImageModel) are wrapped. Their
                // guids are collected for the analytics event below.
                var names = files.Where(i => !collection.Any(x => x.ImageModel == i)).ToList();

                foreach (var imageModel in names)
                {
                    newItems.Add(CreateHdrMergeItemViewModel(imageModel));
                    guids.Add(imageModel.DBImage.Guid);
                }

                FinishAdding();
                _dispatcher.Invoke(() =>
                {
                    // The collection is changed and assigned to Items on the dispatcher thread
                    // because it is bound to the UI.
                    collection.AddRange(newItems);
                    ApplyExtension.RaiseCanExecuteChanged();
                    Items = collection;
                });
                
                Common.Web.Helpers.Analytics.Send(AnalyticsEventsEnum.HdrMerge_ImagesAdded_FromLibrary, guids);

                // After each successful add, the deghost amount and reference EV are reset to
                // their second entries.
                UpdateSettings();
            }
            else
            {
                FinishAdding();
                _dispatcher.Invoke(() => OperationInProgress = false);
            }

            return error;
        }

        private void StartAdding()
        {
            // Interval is in milliseconds, so the progress flag is set only once adding has run
            // for half a second.
            _addImagesDelayTimer = new Timer()
            {
                Interval = 500,
            };
            _addImagesDelayTimer.Elapsed += OnTimerElapsed;
            _addImagesDelayTimer.Start();
            
            // Re-queried so Apply reflects the OperationInProgress flag set by the caller.
            ApplyExtension.RaiseCanExecuteChanged();
        }

        private void FinishAdding()
        {
            // Runs through the dispatcher and must follow StartAdding, since it stops and disposes
            // the timer that StartAdding created.
            _dispatcher.Invoke(() =>
            {
                _addImagesDelayTimer.Stop();
                _addImagesDelayTimer.Dispose();
                IsAddingInProgess = false;
            });
        }

        private void UpdateSettings()
        {
            // Index 1 picks the second entry, so AmountList needs at least two entries.
            SelectedAmount = AmountList[1];
            if (Items?.Count > 1)
            {
                // The reference EV is reset only when two or more items are present, matching the
                // multi-image settings below.
                SelectedReferenceImagesEv = ReferenceImagesEvList[1];
            }
        }

        private void SyncSettings()
        {
            // Copies the dialog's final settings into this panel so both show the same choices
            // after the dialog closes.
            var settings = _hdrMergeNavigationService.GetSettings();
            AutoAlignment = settings.AutoAlignment;
            ChromaticAberrationReduction = settings.ChromaticAberrationReduction;
            LensCorrection = settings.LensCorrection;
            GhostReduction = settings.GhostReduction;
            SelectedReferenceImagesEv = settings.SelectedReferenceImagesEv;
            SelectedAmount = settings.SelectedAmount;
        }
        
        public void ShowError(string error)
        {
            // Marshalled through the dispatcher because TryAddImages calls it from a worker
            // thread.
            _dispatcher.Invoke(() =>
            {
                _hdrMergeModel.ShowError(error);
            });
        }

        protected override IEnumerable<string> GetImagesNames()
        {
            var res = new List<string>();
            // OrderBy is stable, so items with equal EV keep their Items order. The result is
            // stored because GetReferenceItem indexes into it.
            _sortedItemsForFilesList = Items?.OrderBy(x=>x.EV)?.ToList();
            if (_sortedItemsForFilesList != null)
            {
                foreach (var item in _sortedItemsForFilesList)
                {
                    // The format gives a sign and one decimal with a bare zero, for example EV 1.5
                    // gives "IMG_01 (+1.5)", -2 gives "(-2.0)" and 0 gives "(0.0)".
                    res.Add(
                        Path.GetFileNameWithoutExtension(item.ImagePath) +
                        " (" + item.EV.ToString("+0.0;-0.0;0.0") + ")");
                }
            }

            return res;
        }

        private void InitReferenceImagesEvList()
        {
            // One translated description per ReferenceImageEv value, in declaration order, so list
            // positions match enum order.
            var enabled = Enum.GetValues(typeof(ReferenceImageEv)).Cast<ReferenceImageEv>()
                .Select(x => x.GetDescription().Translate());

            ReferenceImagesEvList = new ObservableCollection<string>(enabled);
            // The default is the second entry, which assumes the enum has at least two values.
            SelectedReferenceImagesEv = ReferenceImagesEvList[1];
        }

        protected override void RemoveAllImagesExecute()
        {
            // Ignored while an operation runs, so images cannot be removed during a merge or an
            // add.
            if (OperationsAllowed && !OperationInProgress)
            {
                var guids = RemoveImages();
                // Settings are unchecked and bracket grouping is cleared along with the images.
                IsSettingsChecked = false;
                _bracketsModel.Clear();

                Common.Web.Helpers.Analytics.Send(AnalyticsEventsEnum.HdrMerge_RemoveAllClicked, guids);
            }
        }

        protected override void CheckEnabling()
        {
            base.CheckEnabling();
            // Recomputed on every check so the apply path follows the current bracket count.
            IsHDRSettingsEnabled = _bracketsModel.IsMoreThanOneBracket(Items);
            RemoveAllImagesCommand.RaiseCanExecuteChanged();
        }

        protected override void OnItemsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsCollectionChanged(sender, e);
        }

        private HdrMergeItemViewModel CreateHdrMergeItemViewModel(IDAMImageModel imageModel)
        {
            // The path is resolved once and captured by the deferred EXIF reader.
            var path = imageModel.GetImagePath();
            var hdrMergeItemViewModel = new HdrMergeItemViewModel
            {
                ImagePath = path,
                ImageModel = imageModel,
            };

            // Preview and EXIF are loaded only when their lambdas are later invoked, not while
            // items are being created.
            hdrMergeItemViewModel.SetDeferredPreview(() => GetImagePreview(imageModel, true));
            hdrMergeItemViewModel.SetDeferredExifData(() => _exifLoader.ReadBatchExif(path));

            return hdrMergeItemViewModel;
        }

        private HDRSettingWrapper GetHdrSettings()
        {
            // Starting values suit a single image: single-image HDR and denoise on, the rest off.
            var settings = new HDRSettingWrapper
            {
                Alignment = false,
                Deghost = false,
                LensCorrection = false,
                ChromaticAberrations = false,
                SingleImageHDR = true,
                Denoise = true,
                DeghostReferenceImageIndex = 0,
                DeghostAmount = 0
            };
            // Chromatic aberration applies in every case, while alignment, lens correction and
            // deghosting are taken only for two or more items.
            settings.ChromaticAberrations = ChromaticAberrationReduction;
            if (Items?.Count > 1)
            {
                settings.Alignment = AutoAlignment;
                settings.LensCorrection = LensCorrection;
                settings.Deghost = GhostReduction;
                settings.DeghostReferenceImageIndex = GetDeghostReferenceImageIndex();
                // The amount is sent as its position in AmountList, not as its display value.
                settings.DeghostAmount = AmountList.IndexOf(SelectedAmount);
            }

            return settings;
        }

        /// <summary>
        /// Maps the reference chosen in the EV-sorted list to its position in unsorted Items. For
        /// Items [a (EV 0), b (EV -2)], the sorted list is [b, a], so selecting index 0 picks b,
        /// which returns 1.
        /// </summary>
        private int GetDeghostReferenceImageIndex()
        {
            var res = 0;
            var item = GetReferenceItem();
            if (item != null)
            {
                // Without a reference item, the deghost index stays 0 (the first item).
                res = Items.IndexOf(item);
            }

            return res;
        }

        /// <summary>
        /// Unlike GetHdrSettings, the dialog receives the reference by name and the common
        /// reference as a position in ReferenceImagesEvList, which is 0 when nothing is selected.
        /// </summary>
        private HdrMergeSettings GetHdrMergeSettings()
        {
            var settings = new HdrMergeSettings();
            settings.ChromaticAberrations = ChromaticAberrationReduction;
            if (Items?.Count > 1)
            {
                settings.AutoAlignment = AutoAlignment;
                settings.LensCorrection = LensCorrection;
                settings.Deghost = GhostReduction;
                settings.DeghostReferenceImageName = SelectedImage;
                settings.DeghostCommonReference = !string.IsNullOrEmpty(SelectedReferenceImagesEv)
                    ? ReferenceImagesEvList.IndexOf(SelectedReferenceImagesEv)
                    : 0;
                settings.DeghostAmount = AmountList.IndexOf(SelectedAmount);
            }

            return settings;
        }

        /// <summary>
        /// Runs after a successful merge on either path and touches the attempt count only in
        /// freemium mode.
        /// </summary>
        private void ChangeFreemiumAttemptsCount()
        {
            if (_freemiumFeatureHelper.IsFreemium)
            {
                _freemiumFeatureHelper.ChangeAttemptsCount(FreemiumType);
            }
        }

        #region Analytics

        /// <summary>
        /// Each override in this region sends one analytics event. The toggle overrides send "On"
        /// or "Off" from the property's current value.
        /// </summary>
        protected override void SettingCommandExecute()
        {
            Common.Web.Helpers.Analytics.Send(AnalyticsEventsEnum.HdrMerge_SettingsClicked);
        }

        protected override void AutoAlignmentCommandExecute()
        {
            Common.Web.Helpers.Analytics.Send(AnalyticsEventsEnum.HdrMerge_AutoAlignment_SwitchedOn, AutoAlignment ? "On" : "Off");
        }

        protected override void GhostReductionCommandExecute()
        {
            Common.Web.Helpers.Analytics.Send(AnalyticsEventsEnum.HdrMerge_GhostReduction_SwitchedOn, GhostReduction ? "On" : "Off");
        }

        protected override void ChromaticAberrationReductionCommandExecute()
        {
            Common.Web.Helpers.Analytics.Send(AnalyticsEventsEnum.HdrMerge_ChromaticAberrationReduction_SwitchedOn, ChromaticAberrationReduction ? "On" : "Off");
        }

        protected override void AmountChangedCommandExecute()
        {
            Common.Web.Helpers.Analytics.Send(AnalyticsEventsEnum.HdrMerge_Amount_Changed, GetSelectAmountForAnalytics());
        }

        #endregion
    }
}
