using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Infrastructure.Extensions;
using DBCoreWinWrapper;
using Common.Infrastructure.ImageProcessing.Composer;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.EventArgs;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Settings;

namespace Luminar.DAM.Core.Documents;

/// <summary>
/// Opens catalogue images for editing: the composer of the image is built from its current
/// state, and built again after the image's last step or its whole history is dropped.
/// </summary>
public class DAMLoader
{
    private readonly MainContainer _mainContainer;
    private readonly IImageComposerCreator _composerCreator;
    private readonly GalleryManager _galleryManager;
    private CancellationTokenSource _loadCancellation = new CancellationTokenSource();

    public DAMLoader(MainContainer mainContainer, IImageComposerCreator composerCreator, GalleryManager galleryManager)
    {
        _mainContainer = mainContainer.OrThrowIfNull(nameof(mainContainer));
        _composerCreator = composerCreator.OrThrowIfNull(nameof(composerCreator));
        _galleryManager = galleryManager.OrThrowIfNull(nameof(galleryManager));
    }

    /// <summary>
    /// Stops the load under way; the next load starts with a fresh token.
    /// </summary>
    public void CancelLoad()
    {
        var old = Interlocked.Exchange(ref _loadCancellation, new CancellationTokenSource());
        old.Cancel();
        old.Dispose();
    }

    /// <summary>
    /// Selects and opens the image that was open when the program was last closed, when the
    /// catalogue still has it.
    /// </summary>
    public void LoadImageFromSetting()
    {
        var guid = SettingsProvider.DAMSettings.SelectedDocumentGuid;
        if (!string.IsNullOrEmpty(guid) && _mainContainer.Current.Storage.ImageCache.TryGetImageModelByGuid(guid, out IDAMImageModel model))
        {
            _galleryManager.SelectImage(model, null, true);
            Load(model, false);
        }
    }

    /// <summary>
    /// Opens the gallery's selected image, which is kept as the image to open at the next start;
    /// false when no image is selected.
    /// </summary>
    public bool LoadSelectedImage()
    {
        var model = _galleryManager.CurrentSelectedModel;
        if (model == null)
        {
            return false;
        }

        SettingsProvider.DAMSettings.SelectedDocumentGuid = model.Guid;
        Load(model, false);
        return true;
    }

    /// <summary>
    /// Drops the image's current step (its previous one becomes current) and opens it again;
    /// false when the image has no step before the current one.
    /// </summary>
    public bool TryRemoveCurrentStateAndReload(IDAMImageModel model)
    {
        var currentIndex = model?.States.IndexOf(model.CurrentState) ?? -1;
        return currentIndex > 0 && SetStatesAndReload(model, model.States.Take(currentIndex).ToList());
    }

    /// <summary>
    /// Keeps only the image's first (original) step and opens it again; false when the image has
    /// no steps.
    /// </summary>
    public bool TryClearImageHistoryAndReload(IDAMImageModel model)
    {
        return model != null && model.States.Count > 0 && SetStatesAndReload(model, model.States.Take(1).ToList());
    }

    /// <summary>
    /// Opens the image again with its current state, after its edits were changed elsewhere.
    /// </summary>
    public void Reload(IDAMImageModel model)
    {
        Load(model, true);
    }

    private bool SetStatesAndReload(IDAMImageModel model, List<IDBImageStateWrapper> states)
    {
        var currentIndex = states.Count - 1;
        Task.Run(() => _mainContainer.Current.DBManager.SetImageStatesAsync(model, states, currentIndex)).GetAwaiter().GetResult();
        model.States.Clear();
        model.AddStates(states);
        model.SetCurrentState(new ImageStateArgs(states[currentIndex], false, true));
        return Load(model, true) != null;
    }

    private IImageComposer Load(IDAMImageModel model, bool isForce)
    {
        var container = _mainContainer.Current;
        return _composerCreator.CreateImageComposer(model, container.CatalogPathsProvider, container.CacheManager, _loadCancellation.Token, isForce);
    }
}
