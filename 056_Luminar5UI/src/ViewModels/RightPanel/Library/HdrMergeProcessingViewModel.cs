/*
 * Drives the HDR merge progress screen. Navigating here with processing parameters cancels any
 * earlier run and starts a background loop that merges each non-empty bracket through
 * HdrMergeModel. For each bracket the loop picks a middle reference image, starts a UI update that
 * shows its preview and an "n/total" counter, and builds that bracket's HDR settings from the
 * user's choices. When the loop ends without cancellation it raises navigation to the result and
 * finishes on the dispatcher. The cancellation token source is shared by OnNavigatedTo, the loop
 * and OnCancel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Xml.Linq;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums.Common;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Common.OperatingSystem;
using Common.Infrastructure.Common.Services.AIService;
using Common.Infrastructure.Common.Services.ImageProcessing;
using Common.Infrastructure.Helpers;
using Common.Localizer.Helpers;
using Common.Settings;
using Common.Web.Extensions;
using Common.Web.Interfaces;
using LuminarAI.Messages.TutorialMessages;
using Luminar.DAM.Core.Extensions.Interfaces;
using Luminar.DAM.Core;
using Luminar.DAM.Core.Extensions.Managers;
using Luminar.DAM.Core.Extensions.Modules;
using Luminar.DAM.Core.Helpers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Managers.Utilities;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Infrastructure.Helpers;
using Luminar.DAM.Infrastructure.Trial;
using Luminar.DAM.Infrastructure.Trial.Enums;
using Luminar.UI.AdornerPanel;
using Luminar.UI.Controls.DiscoverabilityTip;
using Luminar.UI.Enums;
using Luminar.UI.Events;
using Luminar.UI.Interfaces;
using Luminar.UI.Models;
using Luminar.UI.Models.Menu;
using Prism.Events;
using Common.Infrastructure.Common.Enums;
using AutoAlignmentManager = Luminar.DAM.Core.Extensions.Managers.AutoAlignmentManager;
using Common.Settings.FeaturesDiscoverability;
using Luminar.DAM.Core.Albums;
using MiplWrapper;

namespace Luminar5.UI.ViewModels.RightPanel.Library
{
    /// <summary>
    /// Hdr Merge processing view model.
    /// </summary>
    public class HdrMergeProcessingViewModel : BaseNavigationViewModel
    {
        /// <summary>
        /// Static, so the translation is looked up once per process and reused by every instance.
        /// </summary>
        private static string _mergeText = "Merging Images...".Translate();

        private readonly IPreviewGetter _previewGetter;
        private readonly IHdrMergeNavigationService _hdrNavigationService;
        private readonly IDispatcher _dispatcher;
        /// <summary>
        /// Upper bound passed to the preview getter for every progress image shown during merging.
        /// </summary>
        private readonly Common.ImageProcessing.Primitives.IntSize _previewSize = new Common.ImageProcessing.Primitives.IntSize(1000, 1000);

        /// <summary>
        /// Brackets.
        /// </summary>
        public IEnumerable<IBracketViewModel> Brackets { get; set; }

        private BitmapSource _currentProcessingImage;
        private readonly HdrMergeModel _hdrModel;
        private string _processingProgressText;
        /// <summary>
        /// Replaced on each navigation that carries parameters; the loop reads its token once, when
        /// it starts.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        private bool _startAnimation;
        /// <summary>
        /// Set by the loop when at least one merge reports success; OnCancel uses it to decide
        /// whether to select the added result.
        /// </summary>
        private bool _isAnyImageProcessed;

        /// <summary>
        /// Hdr Merge processing view model constructor.
        /// </summary>
        /// <param name="navigationService">Navigation service.</param>
        /// <param name="previewGetter">Preview getter.</param>
        /// <param name="hdrModel">Hdr model.</param>
        /// <param name="dispatcher">Dispatcher.</param>
        public HdrMergeProcessingViewModel(
            IHdrMergeNavigationService navigationService,
            IPreviewGetter previewGetter,
            HdrMergeModel hdrModel,
            IDispatcher dispatcher)
            : base(navigationService)
        {
            _hdrNavigationService = navigationService;
            _previewGetter = previewGetter;
            _hdrModel = hdrModel;
            _dispatcher = dispatcher;
        }

        /// <summary>
        /// Merge executed event.
        /// </summary>
        public event EventHandler MergeExecuted;

        /// <summary>
        /// On navigated to.
        /// </summary>
        /// <param name="mode">Navigation mode.</param>
        /// <param name="parameter">Navigation params.</param>
        /// <returns>Task.</returns>
        public override async Task OnNavigatedTo(NavigationMode mode, object parameter = null)
        {
            if (parameter is HdrMergeProcessingNavigationParams navigationParams)
            {
                // Cancelling before replacement makes an earlier loop stop at its next per-bracket
                // check instead of navigating to the result.
                _cancellationTokenSource?.Cancel();
                _cancellationTokenSource = new CancellationTokenSource();
                // Runs on the thread pool without awaiting, so navigation completes while merging
                // continues.
                Task.Run(() => ProcessingBracketsAsync(navigationParams)).DontAwait();
            }

            await base.OnNavigatedTo(mode, parameter);
        }

        /// <summary>
        /// Processing progress text.
        /// </summary>
        public string ProcessingProgressText
        {
            get => _processingProgressText;
            set => SetProperty(ref _processingProgressText, value);
        }

        /// <summary>
        /// Current processing image.
        /// </summary>
        public BitmapSource CurrentProcessingImage
        {
            get => _currentProcessingImage;
            set => SetProperty(ref _currentProcessingImage, value);
        }

        /// <summary>
        /// Start animation.
        /// </summary>
        public bool StartAnimation
        {
            get => _startAnimation;
            set => SetProperty(ref _startAnimation, value);
        }

        /// <summary>
        /// Merge cancel while processing event.
        /// </summary>
        public event EventHandler MergeCancelWhileProcessing;

        /// <summary>
        /// Get image preview.
        /// </summary>
        /// <param name="path">Image path.</param>
        /// <returns>BitmapSource.</returns>
        protected BitmapSource GetImagePreview(string path) => _previewGetter.GetBitmap(path, _previewSize);

        /// <inheritdoc/>
        protected override void GoNextCommandExecute()
        {
            // Override go next command logic for doing nothing.
        }

        /// <inheritdoc />
        protected override void OnCancel()
        {
            // The token is cancelled first so the loop returns after the current bracket instead
            // of raising navigation to the result; the model is then told to stop the merge in
            // progress.
            _cancellationTokenSource.Cancel();
            _hdrModel.MakeHDRCancel();
            ClearProcessingData();
            _hdrNavigationService.RaiseCancelProcessing();
            // Only when some bracket already produced output.
            if (_isAnyImageProcessed)
            {
                _hdrModel.SelectAddedImage();
            }

            base.OnCancel();
        }

        private async Task ProcessingBracketsAsync(HdrMergeProcessingNavigationParams args)
        {
            // One-based, and advanced only for non-empty brackets, while the total counts all
            // brackets: with three brackets where the second is empty, the screen shows 1/3 and
            // then 2/3.
            var processedImageNumber = 1;
            var cancelationToken = _cancellationTokenSource.Token;
            // Enumerates the async sequence once for the total; the await foreach below enumerates
            // it again.
            var bracketsCount = await args.Brackets.CountAsync();
            _isAnyImageProcessed = false;
            await foreach (var bracket in args.Brackets)
            {
                if (bracket.Images is { Count: > 0 })
                {
                    var image = GetReferenceImage(bracket);
                    // Copied to a local so the lambda keeps this iteration's value rather than the
                    // counter after it is incremented.
                    var number = processedImageNumber;
                    // Not awaited, so the merge starts at once while the preview updates.
                    Task.Run(() => UpdateStateAsync(number, bracketsCount, image)).DontAwait();
                    // Runs synchronously on this background thread; the output name and folder
                    // come from the reference image's path.
                    if (_hdrModel.Make(bracket.Images.ToList(), GetHdrSettings(bracket, args.HDRSettings, bracketsCount), Path.GetFileName(image.ImagePath), Path.GetDirectoryName(image.ImagePath), cancelationToken))
                    {
                        _isAnyImageProcessed = true;
                    }

                    processedImageNumber++;
                }

                // Checked after each bracket, so cancellation takes effect between merges and
                // skips both result navigation and FinishProcess.
                if (cancelationToken.IsCancellationRequested)
                {
                    return;
                }
            }

            _hdrNavigationService.RaiseNavigateToResult();
            FinishProcess();
        }

        /// <summary>
        /// Raises the animation flag, waits 250 ms, sets the text (for example the translated
        /// prefix plus " 2/5") and preview on the dispatcher, then lowers the flag.
        /// </summary>
        private async Task UpdateStateAsync(int bracketNumber, int bracketsCount, IBracketExtensionItem item)
        {
            StartAnimation = true;
            await Task.Delay(250);
            await _dispatcher.InvokeAsync(() =>
            {
                ProcessingProgressText = _mergeText + $" {bracketNumber}/{bracketsCount}";
                CurrentProcessingImage = GetImagePreview(item.ImagePath);
            });
            StartAnimation = false;
        }

        private void FinishProcess()
        {
            ClearProcessingData();
            // The loop runs off the UI thread, so Finish is marshalled to the dispatcher.
            _dispatcher.Invoke(() => base.Finish());
        }

        private void ClearProcessingData()
        {
            CurrentProcessingImage = null;
            ProcessingProgressText = string.Empty;
        }

        /// <summary>
        /// Picks the middle image at index ceil(count / 2) - 1: four images give index 1, five give
        /// 2, one gives 0. A null or empty list returns null, but the loop only calls this for
        /// non-empty brackets.
        /// </summary>
        private IBracketExtensionItem GetReferenceImage(IBracketViewModel bracketViewModel)
        {
            IBracketExtensionItem referenceImage = null;
            var collection = bracketViewModel.Images;

            if (collection is { Count: > 0 })
            {
                var index = (int)Math.Ceiling(collection.Count / 2d) - 1;

                // For any positive count the index is already in range; the fallback to the first
                // image only guards the arithmetic.
                referenceImage = index > -1 && index < collection.Count ? collection[index] : collection[0];
            }

            return referenceImage;
        }

        /// <summary>
        /// Defaults to single-image HDR with denoise. Chromatic aberration always follows the user;
        /// alignment, lens correction and deghosting follow the user only when the bracket holds
        /// more than one image.
        /// </summary>
        private HDRSettingWrapper GetHdrSettings(IBracketViewModel bracketViewModel, HdrMergeProcessingSettings hdrSettings, int countBrackets)
        {
            HDRSettingWrapper settings = new HDRSettingWrapper()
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

            settings.ChromaticAberrations = hdrSettings.ChromaticAberrations;

            var collection = bracketViewModel.Images;
            if (collection is { Count: > 1 })
            {
                settings.Alignment = hdrSettings.AutoAlignment;
                settings.LensCorrection = hdrSettings.LensCorrection;
                settings.Deghost = hdrSettings.Deghost;

                if (settings.Deghost)
                {
                    // With a single bracket, the reference index the user picked explicitly is
                    // used.
                    if (countBrackets == 1)
                    {
                        settings.DeghostReferenceImageIndex = hdrSettings.DeghostReferenceImageIndex;
                    }
                    else
                    {
                        // With several brackets the common reference applies: First gives 0, Last
                        // gives count - 1, anything else count / 2, so five images give 2 and four
                        // give 2.
                        settings.DeghostReferenceImageIndex = collection.Count == 1 || hdrSettings.DeghostCommonReference == (int)HdrDeghostCommonReferenceTypes.First ? 0 : hdrSettings.DeghostCommonReference == (int)HdrDeghostCommonReferenceTypes.Last ? collection.Count - 1 : collection.Count / 2;
                    }
                }

                // Copied for every multi-image bracket, even when deghosting is off.
                settings.DeghostAmount = hdrSettings.DeghostAmount;
            }

            return settings;
        }
    }
}
