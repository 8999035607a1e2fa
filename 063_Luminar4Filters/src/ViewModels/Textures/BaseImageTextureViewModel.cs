/*
 * Wraps one texture resource as a list item: most read-only properties pass straight through the
 * ResourceInfo, thumbnails are loaded on demand through the preview loader, and running
 * ChangeTextureCommand logs the choice and then either opens the shop for a membership-locked
 * texture or sets the texture on the model. The item subscribes to the model's UpdateTexturesLocks
 * event at construction and moves that subscription in UpdateModel, so lock changes re-raise
 * IsLockedByMembership. SetIsApplying hooks the processing status reporter, whose status events
 * drive IsApplying; clearing is delayed, and the handler detaches itself once processing has
 * stopped.
 */
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Infrastructure;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics.Loggers;
using Common.ImageProcessing.Primitives;
using Common.MVVM;
using Common.Web.Licensing;
using Luminar.Filters.Interfaces;
using Luminar4.Filters.Interfaces;
using Luminar4.Filters.Models.Textures;
using MiplWrapper;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Unity;
using ApplicationEnvironment = Common.Infrastructure.ApplicationEnvironment;

namespace Luminar4.Filters.ViewModels.Textures
{
    public abstract class BaseImageTextureViewModel : ObservableItem, IImageTextureItem 
    {
        private readonly IPreviewLoader _previewLoader;
        private readonly IProcessingStatusReporter _processingStatusReporter;
        private readonly string _customResourcePath;
        /// <summary>
        /// Square size is used for the list thumbnail (TexturePreview); the 456x128 rectangle is
        /// used for the selected-texture preview.
        /// </summary>
        private readonly IntSize _textureSquarePreviewSize = new IntSize(128, 128);
        private readonly IntSize _textureRectanglePreviewSize = new IntSize(456, 128);
        private readonly ResourceInfo _resourceInfo;
        private DelegateCommand _changeTextureCommand;
        private BitmapSource _textureSelectedPreview;
        private BitmapSource _texturePreview;
        private ITexturesModel _model;
        private bool _isApplying;
        /// <summary>
        /// Last status received from the reporter; IsApplying only picks it up when
        /// UpdateIsApplying copies it across.
        /// </summary>
        private bool _isInProgress;
        private bool _isSelected;

        public string FullName => _resourceInfo.FilePath;

        public string Name => _resourceInfo.Name;

        public string Category => _resourceInfo.Category;

        /// <summary>
        /// Substring test: any resource whose path contains the custom texture folder path, read
        /// from the model at construction, counts as custom.
        /// </summary>
        public bool IsCustom => _resourceInfo.FilePath.Contains(_customResourcePath);

        public bool IsPromo => _resourceInfo.IsPromo;
        
        /// <summary>
        /// Locked only when the resource needs membership and the injected license checker reports
        /// none; the value is computed on every read and re-announced by OnUpdateTexturesLocks.
        /// </summary>
        public bool IsLockedByMembership => _resourceInfo.IsXMembership && !LicenseChecker.IsMembership;

        public bool IsMembership => _resourceInfo.IsXMembership;

        public bool IsPurchased => _resourceInfo.IsPurchased;

        public string Identifier => _resourceInfo.Identifier;

        public string PurchaseLink => _resourceInfo.PurchaseLink;

        public string MarketplaceProductId => _resourceInfo.MarketplaceProductId;

        public IReadOnlyList<string> Tags => _resourceInfo.Tags;

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public BitmapSource TexturePreview
        {
            get => _texturePreview;
            set => SetProperty(ref _texturePreview, value);
        }

        public bool IsApplying
        {
            get => _isApplying;
            set => SetProperty(ref _isApplying, value);
        }

        /// <summary>
        /// Loaded on first read and cached; a null result is not cached, so the next read calls
        /// GetTextureSelectedPreview again.
        /// </summary>
        public BitmapSource TextureSelectedPreview =>
            _textureSelectedPreview ?? (_textureSelectedPreview = GetTextureSelectedPreview());

        [Dependency]
        public ILicenseChecker LicenseChecker { get; set; }

        public DelegateCommand ChangeTextureCommand =>
            _changeTextureCommand ?? (_changeTextureCommand = new DelegateCommand(ChangeTextureCommandExecute));

        public BaseImageTextureViewModel(ITexturesModel model,
            ResourceInfo resourceInfo, IPreviewLoader previewLoader, IProcessingStatusReporter processingReporter)
        {
            // BuildUp runs before anything else so the [Dependency] LicenseChecker property is
            // filled for the runtime subclass type.
            ApplicationEnvironment.IOContainer.Instance.BuildUp(GetType(), this);

            _model = model;
            _model.UpdateTexturesLocks += OnUpdateTexturesLocks;
            _previewLoader = previewLoader;
            _resourceInfo = resourceInfo;
            _processingStatusReporter = processingReporter;
            _customResourcePath = _model.GetCustomTextureFolderPath();
        }

        public ResourceInfo GetResourceInfo()
        {
            return _resourceInfo;
        }

        /// <summary>
        /// Loads the square thumbnail on a thread-pool task; the setter therefore raises its change
        /// notification from that thread. An already loaded preview returns a completed task.
        /// </summary>
        public Task PreloadTextureThumbnailsAsync()
        {
            var task = Task.CompletedTask;
            if (TexturePreview == null)
            {
                task = Task.Run(() => TexturePreview = GetTexturePreview());
            }
            return task;
        }

        public void PreloadTextureThumbnails()
        {
            // Synchronous counterpart: loads only while the preview is still null.
            TexturePreview ??= GetTexturePreview();
        }

        public void UpdateModel(ITexturesModel model)
        {
            // Detach from the previous model so its lock updates no longer reach this item.
            if (_model != null)
            {
                _model.UpdateTexturesLocks -= OnUpdateTexturesLocks;
            }

            _model = model;
            _model.UpdateTexturesLocks += OnUpdateTexturesLocks;
        }

        /// <summary>
        /// Subscribes only when switching from not applying to applying, so repeated calls do not
        /// add duplicate handlers; every other call takes the else branch and removes the handler.
        /// </summary>
        public void SetIsApplying(bool isApplying)
        {
            if (isApplying && !IsApplying)
            {
                _processingStatusReporter.StatusChanged += OnProcessingStatusChanged;
            }
            else
            {
                _processingStatusReporter.StatusChanged -= OnProcessingStatusChanged;
            }

            IsApplying = isApplying;
        }

        protected virtual BitmapSource GetTextureSelectedPreview()
        {
            return GetBitmapImage(_textureRectanglePreviewSize);
        }

        protected virtual BitmapSource GetTexturePreview()
        {
            return GetBitmapImage(_textureSquarePreviewSize);
        }
        
        /// <summary>
        /// Membership-locked textures go to the shop instead of being applied; virtual so
        /// subclasses can change the loading step.
        /// </summary>
        protected virtual void LoadFile()
        {
            if (IsLockedByMembership)
            {
                _model.GoToShop();
                return;
            }
            _model.SetTexture(_resourceInfo);
        }

        /// <summary>
        /// async void event handler, so all work sits in try/catch and failures are only logged. On
        /// a "stopped" status it waits NextStatusDelayMS and then reads _isInProgress rather than
        /// the argument: if a new "started" status arrives within the delay, the flag is true again
        /// and the animation stays on.
        /// </summary>
        private async void OnProcessingStatusChanged(bool isApplying, string name, FilterType filterType)
        {
            try
            {
                _isInProgress = isApplying;
                if (!isApplying)
                {
                    await Task.Delay(_processingStatusReporter.NextStatusDelayMS);
                }
                UpdateIsApplying();
                // Unsubscribes only if processing is still stopped after the delay.
                if (!_isInProgress)
                {
                    _processingStatusReporter.StatusChanged -= OnProcessingStatusChanged;
                }
            }
            catch (Exception e)
            {
                Log.Warning("Error on attempt to show/hide texture applying animation. " + e.Message);
            }
        }

        public void UpdateIsApplying()
        {
            IsApplying = _isInProgress;
        }

        /// <summary>
        /// Returns null when the resource has no file path or the loader yields no bitmap; GetData
        /// turns the native bitmap into a BitmapSource.
        /// </summary>
        private BitmapSource GetBitmapImage(IntSize size)
        {
            BitmapSource textureBitmap = null;

            if (!string.IsNullOrEmpty(_resourceInfo?.FilePath))
            {
                var bitmap = _previewLoader.GetThumbnailNative(_resourceInfo.FilePath, size);
                if (bitmap != null)
                {
                    textureBitmap = bitmap.GetData();
                }
            }

            return textureBitmap;
        }

        private void ChangeTextureCommandExecute()
        {
            // Logging comes first, so a locked texture that only opens the shop is still logged.
            WriteLog();
            LoadFile();
        }

        private void WriteLog()
        {
            // Skipped when there is no model or the resource has no name.
            if (_model != null && !string.IsNullOrEmpty(_resourceInfo?.Name) )
            {
                LoggersFactory.CreatePerformanceLogger()?.WriteEffectLog(_model.GetParentFilterName(), _resourceInfo.Name);
            }
        }

        private void OnUpdateTexturesLocks()
        {
            // Only raises the notification; the value is recomputed from the license checker when
            // the binding reads it.
            RaisePropertyChanged(nameof(IsLockedByMembership));
        }

        public void SetIsSelected(bool isSelected)
        {
            IsSelected = isSelected;
        }
    }
}
