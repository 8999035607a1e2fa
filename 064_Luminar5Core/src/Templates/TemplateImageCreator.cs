/*
 * Keeps the open image's cached template previews in step with that image and starts their
 * generation. Generation is passed to the preview composer creator under the token held in
 * _tokenSource, and its completion callback raises PreviewGenerated. The cache is cleared in three
 * cases: a different image is opened, its crop changes, or the monitor color profile changes.
 * Clearing cancels any running generation and then raises CachedCleared. Composer init subscribes
 * to crop and color-profile events, and composer cleaning removes them, so the two must pair for
 * each composer.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Images.Bitmap;
using Common.Core.Models.Image;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.Images;
using Common.PresetsList.Models.PresetPreview.Cache;
using Common.UI.Events;
using Common.UI.Events.SystemEvents;
using JetBrains.Annotations;
using Luminar5.Core.ImageProcessing;
using Luminar5.Core.Templates.Interfaces;
using Luminar5.Core.Templates.Models;
using Prism.Events;

namespace Luminar5.Core.Templates;

public class TemplateImageCreator : ITemplateImageCreator
{
    private readonly IPresetPreviewManager _presetPreviewCache;
    private readonly IImageComposerStorage _composerStorage;
    private readonly IPresetPreviewComposerCreator _previewComposerStorage;
    private readonly IEventAggregator _eventAggregator;

    /// <summary>
    /// Image guid seen at the last composer init; a different guid means a new image and empties
    /// the cache.
    /// </summary>
    [CanBeNull]
    private string _imageId;

    /// <summary>
    /// Last crop seen, compared on reinit so the cache is cleared only when the crop really
    /// differs.
    /// </summary>
    [CanBeNull]
    private ICropAdjustment _lastCropDescription;

    /// <summary>
    /// Shared by batch and single-template generation, so one cancel covers both; null when no
    /// token is live.
    /// </summary>
    [CanBeNull]
    private CancellationTokenSource _tokenSource;

    public event Action CachedCleared;
    public event Action PreviewGenerated;

    public TemplateImageCreator(IPresetPreviewManager presetPreviewCache,
        IImageComposerStorage composerStorage,
        IPresetPreviewComposerCreator previewComposerStorage,
        IEventAggregator eventAggregator)
    {
        _presetPreviewCache = presetPreviewCache;
        _composerStorage = composerStorage;
        _previewComposerStorage = previewComposerStorage;
        _eventAggregator = eventAggregator;

        _composerStorage.ComposerInit += OnComposerInit;
        _composerStorage.ComposerCleaning += OnComposerCleaning;
        _composerStorage.ComposerReinit += OnComposerReinit;
    }

    public void GenerateTemplatesPreview(IReadOnlyCollection<INewTemplateModel> templateModels)
    {
        // The previous batch's token is cancelled before a fresh one replaces it, so only the
        // newest list runs under a live token.
        CancelPreviewGenerationIfNeed();
        
        if (_composerStorage.CurrentImageComposer != null)
        {
            var tokenSource = new CancellationTokenSource();
            _tokenSource = tokenSource;
            RaiseGenerateTemplatesPreview(templateModels, tokenSource.Token);
        }
    }

    public void GenerateTemplatePreview(INewTemplateModel templateModel)
    {
        if (_composerStorage.CurrentImageComposer != null)
        {
            // A single preview reuses the current token, joining any running batch so the next
            // cancel or cache clear covers it too; a token is made only when none exists.
            _tokenSource ??= new CancellationTokenSource();
            RaiseGenerateTemplatesPreview(
                new List<INewTemplateModel> { templateModel },
                _tokenSource.Token);
        }
    }

    public void CancelPreviewGenerationIfNeed()
    {
        try
        {
            // The field is cleared before cancelling, so later calls make a new token instead of
            // reusing a cancelled one; exceptions from cancel or dispose are swallowed.
            CancellationTokenSource tokenSource = _tokenSource;
            _tokenSource = null;
            if (tokenSource is { Token.CanBeCanceled: true })
            {
                tokenSource.Cancel();
                tokenSource.Dispose();
            }
        }
        catch
        {
        }
    }

    public void ClearCache()
    {
        CancelPreviewGenerationIfNeed();
        _presetPreviewCache.ClearCache();
        CachedCleared?.Invoke();
    }

    public Task<LazyImageControl> GetTemplateImageFromCurrentDocumentAsync()
    {
        // The composer's last render of the image is taken now, so later edits leave the picture
        // as it is; it is turned into a bitmap when the picture is first asked for.
        ICommonImageInfo render = (_composerStorage.CurrentImageComposer as ImageComposer)?.OriginalImage;
        // The returned task is already complete; decoding runs on the thread pool, and the image
        // control is null when no frame is produced.
        return Task.FromResult(new LazyImageControl(() => Task.Run<IImageControl>(() =>
            NativeImageCodec.CreateBitmapFrame(render) is { } frame ? new BitmapImageControl(frame) : null)));
    }

    private void OnComposerInit(bool obj)
    {
        var composer = _composerStorage.CurrentImageComposer;
        if (composer != null)
        {
            composer.CropResultReceived += OnCropChanged;
            _eventAggregator.GetEvent<MonitorColorProfileChanged>().Subscribe(OnMonitorColorProfileChanged);
            string imageId = composer.ImageGuid;
            // Reinit of the same image keeps the cache; a new guid records its crop and clears,
            // e.g. opening a second photo after the first empties all previews.
            if (imageId != _imageId)
            {
                _lastCropDescription = composer.GetFinalCropDescription();
                _imageId = imageId;
                ClearCache();
            }
        }
    }

    private void RaiseGenerateTemplatesPreview(IReadOnlyCollection<INewTemplateModel> templateModels,
        CancellationToken token)
    {
        _previewComposerStorage.GeneratePreviews(
            templateModels,
            RaisePreviewGenerated,
            token);
    }

    private void OnComposerCleaning(IImageComposer composer)
    {
        composer.CropResultReceived -= OnCropChanged;
        _eventAggregator.GetEvent<MonitorColorProfileChanged>().Unsubscribe(OnMonitorColorProfileChanged);
    }

    private void OnComposerReinit()
    {
        if (_composerStorage.CurrentImageComposer is { } composer)
        {
            ICropAdjustment cropDescription = composer.GetFinalCropDescription();
            // A missing stored crop counts as a change; e.g. crop A stored and crop B now gives a
            // clear, and B is kept.
            if (_lastCropDescription == null || !_lastCropDescription.Equals(cropDescription))
            {
                ClearCache();
                _lastCropDescription = cropDescription;
            }
        }
    }

    private void OnCropChanged()
    {
        ClearCache();
        // Recording the new crop after clearing lets a later reinit with the same crop skip a
        // second clear.
        _lastCropDescription = _composerStorage.CurrentImageComposer?.GetFinalCropDescription();
    }

    private void OnMonitorColorProfileChanged(MonitorColorProfileChangedEventArgs args)
    {
        ClearCache();
    }

    private void RaisePreviewGenerated()
    {
        PreviewGenerated?.Invoke();
    }
}
