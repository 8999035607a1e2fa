/*
 * Tracks which image the current composer should belong to and exposes that composer's layers and
 * current layer only while the composer's ImageGuid matches. ImageGuid is updated as soon as an
 * image starts loading and again whenever the composer changes. During a load, the old composer's
 * layers are therefore hidden: GetLayers returns null and CurrentLayerId is empty.
 */
using System;
using System.Collections.Generic;
using Common.Core.Interfaces;
using Common.Core.Models.Image;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.ImageProcessing.Layers;

namespace Luminar5.Core.Layers;

public class LayersModel
{
    private readonly IImageComposerStorage _composerStorage;
    public event Action LayersCollectionChanged;
    
    public string CurrentLayerId => GetCurrentLayerId();

    public string ImageGuid { get; private set; }

    public LayersModel(IImageComposerStorage composerStorage, IRenderManager renderManager)
    {
        composerStorage.ComposerChanged += OnComposerChanged;
        renderManager.StartLoadingImage += OnStartLoadingImage;
        _composerStorage = composerStorage;
        // Initialises ImageGuid from whatever composer already exists. The event it raises has no
        // subscribers yet.
        OnComposerChanged(composerStorage.CurrentImageComposer);
    }

    private void OnStartLoadingImage(string imageGuid, string imageFilePath)
    {
        ImageGuid = imageGuid;
    }

    private void OnComposerChanged(IImageComposer imageComposer)
    {
        ImageGuid = imageComposer?.ImageGuid;

        LayersCollectionChanged?.Invoke();
    }

    public IReadOnlyCollection<ILayerModel> GetLayers()
    {
        IImageComposer composer = _composerStorage.CurrentImageComposer;
        // A mismatch returns null rather than an empty collection. A null composer also yields
        // null.
        return composer?.ImageGuid != ImageGuid ? null : composer?.GetLayers();
    }

    public void MoveLayers(int sourceIdx, int destinationId)
    {
        _composerStorage?.CurrentImageComposer?.MoveLayers(sourceIdx, destinationId);
    }

    private string GetCurrentLayerId()
    {
        IImageComposer composer = _composerStorage.CurrentImageComposer;
        // On mismatch this returns an empty string, but a matching composer with no current layer
        // yields null.
        return composer?.ImageGuid != ImageGuid ? string.Empty : composer?.CurrentLayer?.Id;
    }
}
