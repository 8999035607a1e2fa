/*
 * Prints the gallery's multiselected images by rendering each one through an image composer and
 * handing the resulting bitmaps to PrintHelper on the UI dispatcher. Print passes PrintImages to
 * the export lock model, which runs it. A single selection is printed on its own. Several images
 * are rendered one after another on a background task and printed together once the last result
 * arrives. Each render waits on a TaskCompletionSource that the ExportRequested handler completes,
 * so only one composer is active at a time, and the handlers share the _currentComposer and
 * _exportTaskCompletionSource fields with the render loop.
 */
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Common;
using Common.Infrastructure.Common.Errors;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.Interfaces;
using Common.Localizer.Helpers;
using Common.Native.Models;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Printing;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Export;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using ImageProcessing;

namespace Luminar.DAM.Dialogs.Printing
{
    public class PrintModel : IPrintModel
    {
        private readonly GalleryManager _galleryManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly IImageComposerStorage _composerStorage;
        private readonly IImageComposerCreator _composerCreator;
        private readonly ExportLockEditsModel _exportLockEditsModel;
        private readonly MainContainer _mainContainer;
        /// <summary>
        /// Collected export results for a multi-image print; cleared before each multi run and
        /// printed as one batch.
        /// </summary>
        List<IExportImageInfo> _multiExportImages = new List<IExportImageInfo>();
        private CancellationTokenSource _cancellationTokenSource;
        private TaskCompletionSource _exportTaskCompletionSource;
        private IImageComposer? _currentComposer;
        /// <summary>
        /// Countdown of images still expected in a multi print. With 3 selected it goes 3, 2, 1, 0,
        /// and reaching 0 triggers the print.
        /// </summary>
        private int _multiExportImagesCount;
        /// <summary>
        /// Read once from application info; its negation is passed as the third argument to
        /// GenerateDataForExport.
        /// </summary>
        private bool _isChineseVersion;

        public PrintModel(IImageComposerStorage composerStorage, IImageComposerCreator composerCreator,
            MainContainer mainContainer, ExportLockEditsModel exportLockEditsModel,
            GalleryManager galleryManager, IEventAggregator eventAggregator, IApplicationInfo applicationInfo)
        {
            _eventAggregator = eventAggregator;
            _galleryManager = galleryManager;
            _composerStorage = composerStorage;
            _composerCreator = composerCreator;
            _mainContainer = mainContainer;
            _exportLockEditsModel = exportLockEditsModel;
            _isChineseVersion = applicationInfo.IsChineseVersion;
        }

        public void Print()
        {
            // PrintImages is handed over as a callback together with the current selection;
            // ExportLockEditsModel decides when it runs.
            _exportLockEditsModel.Export(PrintImages, _galleryManager.GetMultiselectedImageModels());
        }

        private void PrintImages()
        {
            var container = _mainContainer.Current;
            var selectedImageModels = _galleryManager.GetMultiselectedImageModels();
            // An empty selection or a missing current container does nothing.
            if (selectedImageModels.Any() && container != null)
            {
                // One cancellation source covers the whole run; RaiseShowProgress stores it so
                // both handlers can check it.
                var cts = new CancellationTokenSource();
                RaiseShowProgress(TranslatorExtension.Translate("Exporting image..."), cts);
                if (selectedImageModels.Count() == 1)
                {
                    Task.Run(() =>
                    {
                        // Created before the export starts so the handler always has a source to
                        // complete.
                        _exportTaskCompletionSource = new TaskCompletionSource();
                        var model = selectedImageModels.First();
                        _currentComposer = _composerStorage.CurrentImageComposer;
                        // Reuses the storage's current composer when it is already open for this
                        // image's guid; otherwise a new composer is created, which CleanComposer
                        // later shuts down and disposes.
                        if (_currentComposer?.ImageGuid != model.Guid)
                        {
                            _currentComposer = _composerCreator.CreateComposerForGalleryImage(
                                model, container.CatalogPathsProvider, container.CacheManager);
                        }

                        var size = new IntSize(model.Width, model.Height);
                        // Subscribed before GenerateDataForExport is called, so a result raised
                        // during generation reaches the handler.
                        _currentComposer.ExportRequested += OnExportRequested;
                        _currentComposer.GenerateDataForExport(size, false, !_isChineseVersion, cts);
                        // Blocks this background thread until OnExportRequested completes the
                        // source in its finally block, even if printing throws.
                        _exportTaskCompletionSource.Task.Wait();
                        _exportTaskCompletionSource = null;
                    });
                }
                else
                {
                    _multiExportImages.Clear();
                    // Set before the loop starts so the handler can tell when the last image has
                    // arrived.
                    _multiExportImagesCount = selectedImageModels.Count();
                    HandleMultiPrintImages(selectedImageModels, container, cts);
                }
            }
        }
        private void HandleMultiPrintImages(IEnumerable<IDAMImageModel> imageModels, LuminarContainer container, CancellationTokenSource tokenSource)
        {
            Task.Run(() =>
            {
                // Images are handled one at a time: each iteration waits for its handler before
                // the next composer is created, so _currentComposer refers to the image being
                // exported.
                foreach (var model in imageModels)
                {
                    _exportTaskCompletionSource = new TaskCompletionSource();
                    _currentComposer = _composerStorage.CurrentImageComposer;
                    if (_currentComposer?.ImageGuid != model.Guid)
                    {
                        _currentComposer = _composerCreator.CreateComposerForGalleryImage(
                            model, container.CatalogPathsProvider, container.CacheManager);
                    }

                    var size = new IntSize(model.Width, model.Height);
                    _currentComposer.ExportRequested += OnMultiExportRequested;
                    _currentComposer.GenerateDataForExport(size, false, !_isChineseVersion, tokenSource);
                    _exportTaskCompletionSource.Task.Wait();
                    _exportTaskCompletionSource = null;
                }
            });
        }
        private void OnExportRequested(IExportImageInfo exportImageInfo)
        {
            try
            {
                RaiseHideProgress();
                // After a cancel nothing is printed, but the composer is still unsubscribed and
                // released.
                if (!_cancellationTokenSource.IsCancellationRequested)
                {
                    // Printing runs on the UI thread; the bitmap is converted to the monitor's
                    // color profile, or the default profile when none is set.
                    Application.Current?.Dispatcher.Invoke(() =>
                    {
                        PrintHelper.Print(
                            ((exportImageInfo as ExportImageInfo)?.GetExportedImage() as CreatedImageInfo)?.GetBitmapWithColorProfile(MonitorInfo.ColorProfile ?? MonitorInfo.DefaultColorProfile));
                    });
                }

                if (_currentComposer != null)
                {
                    _currentComposer.ExportRequested -= OnExportRequested;
                    CleanComposer(_currentComposer).DontAwait();
                    _currentComposer = null;
                }
            }
            finally
            {
                // Completed in finally so the waiting background task always resumes.
                _exportTaskCompletionSource.SetResult();
            }
        }

        private void OnMultiExportRequested(IExportImageInfo exportImageInfo)
        {
            try
            {
                // After a cancel, results are dropped but the count still decreases, so the loop
                // and countdown finish normally.
                if (!_cancellationTokenSource.IsCancellationRequested)
                {
                    _multiExportImages.Add(exportImageInfo);
                }

                _multiExportImagesCount--;
                if (_multiExportImagesCount == 0)
                {
                    RaiseHideProgress();
                    if (!_cancellationTokenSource.IsCancellationRequested)
                    {
                        Application.Current?.Dispatcher.Invoke(() =>
                        {
                            // Unlike the single-image path, this passes each image's Bitmap
                            // directly rather than a color-profile-converted bitmap.
                            PrintHelper.Print(
                                _multiExportImages
                                    .Select(imageInfo => (imageInfo as ExportImageInfo)?.GetExportedImage())
                                    .Select(image => (image as CreatedImageInfo)?.Bitmap));
                        });
                    }
                }

                if (_currentComposer != null)
                {
                    _currentComposer.ExportRequested -= OnMultiExportRequested;
                    CleanComposer(_currentComposer).DontAwait();
                    _currentComposer = null;
                }
            }
            finally
            {
                // Completing here releases HandleMultiPrintImages to move on to the next image.
                _exportTaskCompletionSource.SetResult();
            }
        }

        private void RaiseShowProgress(string message, CancellationTokenSource token)
        {
            // Both handlers read this field directly, so progress must be shown before any export
            // begins.
            _cancellationTokenSource = token;
            var info = new BlockingProgressInfo(message, false, token);
            _eventAggregator.GetEvent<ShowProgress>().Publish(info);
            // The empty synchronous Invoke makes the caller wait until the UI thread runs it,
            // giving the published progress a chance to be processed first.
            Application.Current?.Dispatcher.Invoke(() => { });
        }

        private void RaiseHideProgress()
        {
            _eventAggregator.GetEvent<HideProgress>().Publish();
        }

        private async Task CleanComposer(IImageComposer composer)
        {
            // The composer the storage still holds as current is left alone; only other composers
            // are cleaned, shut down and disposed.
            if (composer != _composerStorage.CurrentImageComposer)
            {
                // Yielding lets the caller's DontAwait return right away, so the export handler
                // finishes before cleanup work runs.
                await Task.Yield();
                composer.CleanComposer();

                composer.ShutDown();
                composer.Dispose();
            }
        }
    }
}
