/*
 * Creates new editing states for image models and announces them. A new state is written to the
 * database, set on the model as its current state, and then raised through StateChanged together
 * with the image and the state's hash. The class also builds StateSettings that pair the current
 * catalog's cache folder with a model's current state GUID.
 */
using System;
using System.Linq;
using Common.Core.Models;
using Common.Core.Models.Image;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics.Loggers;
using Common.Localizer.Helpers;
using DBCoreWinWrapper;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.EventArgs;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Infrastructure.Interfaces;

namespace Luminar.DAM.Core.Managers;

public class StateManager : IStateManager
{
    /// <summary>
    /// Translated once, when the type is first used.
    /// </summary>
    public static readonly string FirstStepName = TranslatorExtension.Translate("Original Image");

    private readonly MainContainer _mainContainer;
    private readonly IApplicationInfo _applicationInfo;

    public event Action<PreviewFromStateParameters> StateChanged;

    #region Ctor

    public StateManager(MainContainer mainContainer, IApplicationInfo applicationInfo)
    {
        _mainContainer = mainContainer;
        _applicationInfo = applicationInfo;
    }    

    #endregion

    #region Public

    public StateSettings GetCurrentImageStateSettings()
    {
        return GetImageStateSettings(_mainContainer.SelectedModel);
    }

    public StateSettings GetImageStateSettings(IDAMImageModel model)
    {
        var state = model?.CurrentState;
        LuminarContainer container = _mainContainer.CurrentNodeContainer;
        var cachePath = container?.CatalogPathsProvider?.GetCacheFolderPath();
        // A null model or state gives an empty GUID, and a missing container or paths provider
        // gives a null cache path. Neither case throws.
        var stateGuid = state?.Guid ?? "";
        return new StateSettings(cachePath, stateGuid);
    }

    public async System.Threading.Tasks.Task SetImageStateAsync(CreatedImageState imageState, ICropAdjustment cropAdjustment, IDAMImageModel model, IStateSaver stateSaver, IDAMCatalogPathsProvider catalogPathsProvider, bool hasChanges)
    {
        if (model != null)
        {
            var newImageState = await CreateImageStateAsync(imageState, cropAdjustment, catalogPathsProvider, model, hasChanges).FreeContext();
            // Asked after the state is created. The answer goes to the model together with the new
            // state.
            var isNeedSave = stateSaver.IsNeedSaveReceivedState();
            if (newImageState != null)
            {
                model.SetCurrentState(new ImageStateArgs(newImageState, false, isNeedSave));
                // CheckWaitDump runs on both branches, so the saver is notified whether or not the
                // database state was created.
                stateSaver.CheckWaitDump();
                RaiseStateChanged(imageState.Image, model, newImageState);
            }
            else
            {
                stateSaver.CheckWaitDump();
                Log.Error("Failed to create image state");
            }
        }
    }
    
    
    #endregion

    #region Private Methods

    //Creates a new state in the database, stores its resources on the related Image Model, and returns the newly created State 
    private async System.Threading.Tasks.Task<IDBImageStateWrapper> CreateImageStateAsync(CreatedImageState imageState, ICropAdjustment cropAdjustment, IDAMCatalogPathsProvider catalogPathsProvider, IDAMImageModel image, bool hasChanges)
    {
        var resourcesFolder = catalogPathsProvider.GetAppResourcePath();
        var cropData = cropAdjustment != null && !cropAdjustment.IsDefault() ? CropHelper.Serialize(cropAdjustment) : null;
        // isCropChanged is true when there is no crop, the crop is default, or it is unchanged for
        // the image's width and height. Example: hasChanges false and a null cropAdjustment give
        // isDefaultState true and null cropData. A modified crop on a 6000x4000 image makes
        // isCropChanged false, so the state is not default even without other changes.
        var isCropChanged = cropAdjustment == null || cropAdjustment.IsDefault() || !cropAdjustment.IsCropAdjustmentChanged(new IntSize(image.Width, image.Height));
        var isDefaultState = !hasChanges && isCropChanged;
        IDBImageStateWrapper dbState = null;
        try
        {
            // Each resource name becomes a path under the app resource folder. If Resources is
            // null, null is passed to the database call.
            var osResources = imageState.Resources?.Select(x => new OSPath(System.IO.Path.Combine(resourcesFolder, x)));
            dbState = await _mainContainer.Current
                .DBManager.CreateImageStateAsync(imageState.FilePath, "", "", Guid.NewGuid().ToString(), isDefaultState, _applicationInfo.MiplStateVersion, cropData, 1, osResources).FreeContext();
            // Resources are recorded on the model only after the database state exists. If
            // creation throws, the error is logged, nothing is set, and null is returned.
            image.SetStateResources(imageState.Resources);
        }
        catch (Exception e)
        {
            Log.Error(e);
        }
        return dbState;
    }
    
    private void RaiseStateChanged(ICommonImageInfo image, IDAMImageModel imageModel, IDBImageStateWrapper dbState)
    {
        StateChanged?.Invoke(new PreviewFromStateParameters(imageModel, image, dbState?.Hash));
    }

    #endregion
}
