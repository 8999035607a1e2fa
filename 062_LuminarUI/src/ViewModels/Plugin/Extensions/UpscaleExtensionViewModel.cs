/*
 * View model for a single-image upscale plugin extension. InitItems wraps the first path in a
 * selected item, and ValidateItems then checks the paths through UpscaleModel. If that check
 * fails, ValidateItems shows the error and shuts the application down; otherwise it reads the
 * image's long side to decide which output factors fit under the size limit. The 2x/4x/6x flags
 * write Factor, and Factor, the face-enhance flag and the selected type form the settings that
 * ApplyExtensionCommandExecute passes to the model on a background thread. That command raises
 * UpscaleExecuted on success or UpscaleCancel on failure, and uses up a freemium attempt only
 * after a success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Luminar.DAM.Core.Extensions.Interfaces;
using Luminar.DAM.Core.Extensions.Modules;
using Luminar.UI.Interfaces;
using Common.Web.Interfaces;
using Common.Core.Interfaces;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums.Plugin;
using MiplWrapper;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Interfaces;
using Luminar.DAM.Core.Interfaces;
using Luminar.UI.Models.Helpers;
using Common.Infrastructure.Interfaces.Filters;
using Common.MVVM.Helper;
using Common.Settings;
using Common.Web.Interfaces;
using System.Threading;
using Common.Localizer.Helpers;
using Common.Settings.Freemium;

namespace Luminar.UI.ViewModels.Plugin.Extensions
{
    public class UpscaleExtensionViewModel : BasePluginExtensionsViewModel<IExtensionItemBase>, IExtensionViewModel
    {
        private readonly List<string> _paths;
        private readonly UpscaleModel _upscaleModel;
        private readonly IExtensionsManager _extensionsManager;
        private readonly IExifLoader _exifLoader;

        private int _factor;
        private int _longSide;
        /// <summary>
        /// Largest allowed output long side. A factor is enabled only when factor times the long
        /// side is strictly below this; for a 6000 px long side, 2x (12000) and 4x (24000) stay
        /// enabled while 6x (36000) is disabled.
        /// </summary>
        private const int _maxOutputSize = 32000;
        private const int _defaultFactor = 2;
        
        private string _faceEnhancerText = TranslatorExtension.Translate("Face Enhancer AI");
        private bool _faceEnhancerChecked;
        private bool _is2xFactorChecked;
        private bool _is4xFactorChecked;
        private bool _is6xFactorChecked;
        private UpscaleType _selectedType;
        public Action SelectResult => _upscaleModel.SelectAddedImage;
        public event EventHandler UpscaleExecuted;
        public event EventHandler UpscaleCancel;
        public string ExtensionName => TranslatorExtension.Translate(ExtensionType.Upscale.GetDescription());

        public override bool IsExtensionAvailable
        {
            get
            {
                // When upscale is available and the user is not on freemium, this is true.
                // Otherwise it is true only for freemium users with attempts left, so a freemium
                // user depends on attempts even when upscale is installed.
                if (!_extensionsManager.IsUpscaleAvailable || IsFreemium) 
                    return IsFreemium && RemainingAttemptsCount > 0;
                
                return true;
            }
        }
       
        public string ExtensionIconPath => "pack://application:,,,/LuminarAI.UI;component/Resources/upscale.png";
        public override ExtensionType ExtensionType => ExtensionType.Upscale;

        public UpscaleType SelectedType
        {
            get => _selectedType;
            set => SetProperty(ref _selectedType, value);
        }
       
        public override List<IExtensionItemBase> SortedItems => Items == null ? new List<IExtensionItemBase>() : Items.ToList();
        
        public int Factor
        {
            get => _factor;
            set => SetProperty(ref _factor, value);
        }

        public bool FaceEnhancerChecked
        {
            get => _faceEnhancerChecked;
            set => SetProperty(ref _faceEnhancerChecked, value);
        }

        public string FaceEnhancerText
        {
            get => _faceEnhancerText;
            set => SetProperty(ref _faceEnhancerText, value);
        }

        /// <summary>
        /// Only a true value writes Factor; setting false leaves Factor unchanged, and this setter
        /// does not clear the other factor flags.
        /// </summary>
        public bool Is2xFactorChecked
        {
            get => _is2xFactorChecked;
            set
            {
                SetProperty(ref _is2xFactorChecked, value);
                if (value) Factor = 2;
            }
        }

        public bool Is4xFactorChecked
        {
            get => _is4xFactorChecked;
            set
            {
                SetProperty(ref _is4xFactorChecked, value);
                if (value) Factor = 4;
            }
        }

        public bool Is6xFactorChecked
        {
            get => _is6xFactorChecked;
            set
            {
                SetProperty(ref _is6xFactorChecked, value);
                if (value) Factor = 6;
            }
        }

        /// <summary>
        /// _longSide is zero until SetLongSide runs, so every factor reads as enabled before
        /// validation.
        /// </summary>
        public bool Is2xFactorEnabled => 2 * _longSide < _maxOutputSize;
        public bool Is4xFactorEnabled => 4 * _longSide < _maxOutputSize;
        public bool Is6xFactorEnabled => 6 * _longSide < _maxOutputSize;
        protected override FreemiumFeatures FreemiumType => FreemiumFeatures.Upscale;

        public UpscaleExtensionViewModel(List<string> paths, IExtensionsManager extensionsManager,
            UpscaleModel upscaleModel, IExifLoader exifLoader, IPreviewGetter previewGetter, 
            IFreemiumFeatureHelper freemiumFeatureHelper, IApplicationInfo applicationInfo, 
            IDescriptionInfoProvider descriptionInfoProvider):base(previewGetter, exifLoader, freemiumFeatureHelper, applicationInfo, descriptionInfoProvider)
        {
            _paths = paths;
            _upscaleModel = upscaleModel;
            // Limits the plugin to one image; the value is handed to the path check in
            // ValidateItems.
            _maxCount = 1;
            _extensionsManager = extensionsManager;
            _exifLoader = exifLoader;
            // Lets installation of the upscale module refresh availability and re-run validation
            // while this view model is alive.
            _extensionsManager.UpscaleInstalled += OnUpscaleInstalled;
            SelectedType = UpscaleType.Standard;
        }
        
        protected override bool ApplyExtensionCanExecute() =>
            !OperationInProgress && IsExtensionAvailable;

        protected override async Task ApplyExtensionCommandExecute()
        {
            // Checked again at execution time because attempts can run out after the command was
            // enabled; the upgrade prompt is shown instead of running.
            if (_freemiumFeatureHelper.IsFreemium && _freemiumFeatureHelper.GetRemainingAttemptsCount(FreemiumType) <= 0)
            {
                _freemiumFeatureHelper.ShowUpgrade();
                return;
            }
            
            if (SelectedImage == null)
                return;

            // These flags are set before the background work so the command reports itself as not
            // executable while the upscale runs.
            IsApplying = true;
            OperationInProgress = true;
            ApplyExtension.RaiseCanExecuteChanged();

            var item = GetReferenceItem();

            // The model call runs on the thread pool; a true result counts as success, false as
            // cancel or failure.
            if (await Task.Run(() => _upscaleModel.MakeUpscaleInPluginAsync(SortedItems, GetUpscaleSettings(), item)))
            {
                // On success OperationInProgress stays true and the command is not re-enabled,
                // unlike the failure branch.
                IsApplying = false;
                UpscaleExecuted?.Invoke(this, EventArgs.Empty);
                    
                // The attempt is charged only after a successful upscale, so a failed or cancelled
                // run does not consume one.
                if (_freemiumFeatureHelper.IsFreemium)
                    _freemiumFeatureHelper.ChangeAttemptsCount(FreemiumType);
            }

            else
            {
                IsApplying = false;
                UpscaleCancel?.Invoke(this, EventArgs.Empty);
                OperationInProgress = false;
                ApplyExtension.RaiseCanExecuteChanged();
            }
        }
        
        /// <summary>
        /// Re-entrant calls are ignored while an operation runs. Each call resets the factor to 2x
        /// before checking the paths.
        /// </summary>
        public void ValidateItems(CancellationTokenSource cancellationTokenSource = null)
        {
            if (OperationInProgress)
                return;

            SetDefaultFactor();

            OperationInProgress = true;

            string pathErr = _upscaleModel.GetPathsErrorInPlugin(_paths, _maxCount);
            if (!string.IsNullOrEmpty(pathErr))
            {
                ShowError(pathErr);
                // After cancelling the caller's token and requesting shutdown, the rest of this
                // method still runs.
                cancellationTokenSource?.Cancel();
                DisplayApplicationHelper.ShutdownApplication();
            }

            OperationInProgress = false;
            ApplyExtension.RaiseCanExecuteChanged();
            // Needs Items filled by InitItems first, because SetLongSide reads Items.First().
            SetLongSide();
            RaisePropertyChanged(nameof(Is2xFactorEnabled));
            RaisePropertyChanged(nameof(Is4xFactorEnabled));
            RaisePropertyChanged(nameof(Is6xFactorEnabled));
            UpdateFilesList();
        }
       
        /// <summary>
        /// Only the first path becomes an item, matching the one-image limit set in the
        /// constructor.
        /// </summary>
        public void InitItems() =>
            Items = new System.Collections.ObjectModel.ObservableCollection<IExtensionItemBase> { CreateItemViewModel(_paths.First()) };

        public void ShowError(string error) => _upscaleModel.ShowError(error);

        private IExtensionItemBase CreateItemViewModel(string image) =>
            new ExtensionItemViewModelBase()
            {
                ImagePath = image,
                Preview = GetBitmap(image),
                IsSelected = true
            };

        /// <summary>
        /// Chromatic aberration and lens correction are always off here; only face enhance, factor
        /// and type come from the UI.
        /// </summary>
        private UpscaleSettingsWrapper GetUpscaleSettings() =>
            new UpscaleSettingsWrapper()
            {
                ChromaticAberrations = false,
                LensCorrection = false,
                FaceEnhance = FaceEnhancerChecked,
                Factor = Factor,
                Type = SelectedType
            };

        private void SetDefaultFactor()
        {
            Is2xFactorChecked = true;
        }

        private void SetLongSide()
        {
            var item = Items.First();
            var size = _exifLoader.GetImageSize(item.ImagePath);
            var (x, y) = (size.Width, size.Height);

            // For a 4000×6000 image the long side is 6000; with equal sides the height is taken,
            // which gives the same value.
            _longSide = x > y ? x : y;
            RaisePropertyChanged(nameof(Is2xFactorEnabled));
            RaisePropertyChanged(nameof(Is4xFactorEnabled));
            RaisePropertyChanged(nameof(Is6xFactorEnabled));
        }

        private void OnUpscaleInstalled()
        {
            // Availability is raised first so bindings see the new state before validation
            // recomputes the factors and the file list.
            RaisePropertyChanged(nameof(IsExtensionAvailable));
            ValidateItems();
        }
    }
}
