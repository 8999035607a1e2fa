/*
 * Keeps the watermark on the current image composer in step with a signature section view model
 * for a live preview. Attach moves the event subscriptions to the new section and the composer
 * storage, then applies the watermark. Content changes in the section re-apply the whole
 * watermark, other changes only push settings, and a composer swap re-applies on the new composer.
 * An enabled image signature reports an Export processing Started status, waits for the composer's
 * WatermarkApplied event, then reports Finished and refreshes; every other case refreshes at once.
 * Detach ends any pending status, hides the watermark and refreshes.
 */
using System.ComponentModel;
using System.Threading;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.DataModels.Export.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.Interfaces;
using Luminar.UI.Interfaces;
using Luminar.UI.ViewModels.Dialogs.Export.ExportModules;

namespace Luminar.UI.Services
{
    public class SignaturePreview
    {
        private readonly IWatermarkService _watermarkService;
        private readonly IImageComposerStorage _composerStorage;
        private readonly IProcessingStatusReporter _processingStatusReporter;
        private readonly IDispatcher _dispatcher;

        /// <summary>
        /// Null while detached; Apply and UpdateSettings then do nothing.
        /// </summary>
        private SignatureSectionViewModel _section;
        /// <summary>
        /// Composer whose WatermarkApplied is awaited; non-null means a Started status was sent
        /// without its Finished yet.
        /// </summary>
        private IImageComposer _renderingComposer;

        public SignaturePreview(
            IWatermarkService watermarkService,
            IImageComposerStorage composerStorage,
            IProcessingStatusReporter processingStatusReporter,
            IDispatcher dispatcher)
        {
            _watermarkService = watermarkService;
            _composerStorage = composerStorage;
            _processingStatusReporter = processingStatusReporter;
            _dispatcher = dispatcher;
        }

        public void Attach(SignatureSectionViewModel section)
        {
            // Unsubscribe runs while _section still holds the previous section, so the handler is
            // removed from that one; assigning first would leave the old section subscribed.
            Unsubscribe();

            _section = section;

            Subscribe();

            Apply();
        }

        public void Detach()
        {
            // Handlers are removed before _section is cleared because Unsubscribe needs the
            // section reference.
            Unsubscribe();
            StopProcessingStatus();

            _section = null;

            var composer = _composerStorage?.CurrentImageComposer;

            _watermarkService.Hide(composer);
            RefreshRender(composer);
        }

        private void Subscribe()
        {
            if (_section != null)
            {
                _section.PropertyChanged += OnSectionPropertyChanged;
            }

            if (_composerStorage != null)
            {
                // Removing before adding keeps at most one handler on the storage even if
                // Subscribe runs twice.
                _composerStorage.ComposerChanged -= OnComposerChanged;
                _composerStorage.ComposerChanged += OnComposerChanged;
            }
        }

        private void Unsubscribe()
        {
            if (_section != null)
            {
                _section.PropertyChanged -= OnSectionPropertyChanged;
            }

            if (_composerStorage != null)
            {
                _composerStorage.ComposerChanged -= OnComposerChanged;
            }
        }

        private void OnSectionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Content changes need a full Apply; any other property only updates the existing
            // watermark's settings.
            if (SignatureSectionViewModel.IsWatermarkContentChange(e.PropertyName))
            {
                Apply();

                return;
            }

            UpdateSettings();
        }

        private void OnComposerChanged(IImageComposer composer)
        {
            ApplyWatermark(composer, _section?.GetPreviewSettings());
        }

        private void Apply()
        {
            if (_section == null)
            {
                return;
            }

            ApplyWatermark(_composerStorage?.CurrentImageComposer, _section.GetPreviewSettings());
        }

        private void UpdateSettings()
        {
            if (_section == null)
            {
                return;
            }

            _watermarkService.UpdateSettings(_composerStorage?.CurrentImageComposer, _section.GetPreviewSettings());
        }

        private void ApplyWatermark(IImageComposer composer, Common.Files.Export.SignatureSettings settings)
        {
            // True only for an enabled image signature on an existing composer. Text, disabled or
            // null settings, or a null composer refresh right away instead.
            var isRenderingSettings = composer != null && settings != null && settings.IsEnabled
                    && settings.SignatureType == SignatureTypes.Image;

            if (isRenderingSettings)
            {
                // The handler is attached before Apply, so a WatermarkApplied raised during Apply
                // is not missed.
                StartProcessingStatus(composer);
            }
            else
            {
                StopProcessingStatus();
            }

            _watermarkService.Apply(composer, settings);

            // The refresh for an image signature waits for OnWatermarkApplied.
            if (isRenderingSettings)
            {
                return;
            }

            // For an enabled text signature the layout settings are pushed a second time before
            // the refresh; disabled or null settings go straight to the refresh.
            if (settings is { IsEnabled: true, SignatureType: SignatureTypes.Text })
            {
                _watermarkService.UpdateSettings(composer, settings);
            }

            RefreshRender(composer);
        }

        /// <summary>
        /// Moves the WatermarkApplied handler from the previous composer to this one. Started is
        /// reported only when nothing was pending, so repeated applies during one render still give
        /// one Started/Finished pair.
        /// </summary>
        private void StartProcessingStatus(IImageComposer composer)
        {
            var previous = Interlocked.Exchange(ref _renderingComposer, composer);

            if (previous != null)
            {
                previous.WatermarkApplied -= OnWatermarkApplied;
            }

            composer.WatermarkApplied -= OnWatermarkApplied;
            composer.WatermarkApplied += OnWatermarkApplied;

            if (previous == null)
            {
                _processingStatusReporter?.NotifyStatusChanged(ProcessingType.Export, ProcessingStatusEnum.Started);
            }
        }

        private void StopProcessingStatus()
        {
            // The exchange hands the pending composer to exactly one caller, so Finished is sent
            // at most once per Started.
            var composer = Interlocked.Exchange(ref _renderingComposer, null);

            if (composer == null)
            {
                return;
            }

            composer.WatermarkApplied -= OnWatermarkApplied;

            _processingStatusReporter?.NotifyStatusChanged(ProcessingType.Export, ProcessingStatusEnum.Finished);
        }

        private void OnWatermarkApplied()
        {
            // The composer is read before StopProcessingStatus clears the field, so the refresh
            // targets the composer that finished.
            var composer = _renderingComposer;

            StopProcessingStatus();
            RefreshRender(composer);
        }

        /// <summary>
        /// Without a dispatcher the update is raised synchronously; with one it is queued and
        /// raised only if the composer is still current.
        /// </summary>
        private void RefreshRender(IImageComposer composer)
        {
            if (composer == null)
            {
                return;
            }

            if (_dispatcher == null)
            {
                composer.RaiseUpdateComposer();

                return;
            }

            // Skip the refresh when the composer has changed in the meantime.
            _dispatcher.BeginInvoke(() =>
            {
                if (ReferenceEquals(composer, _composerStorage?.CurrentImageComposer))
                {
                    composer.RaiseUpdateComposer();
                }
            });
        }
    }
}
