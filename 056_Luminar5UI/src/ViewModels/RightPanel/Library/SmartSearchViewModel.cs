/*
 * Keeps the library's smart search in step with the current catalog and shows its indexing
 * progress and a one-time notification flag to the UI. The constructor and the catalog events take
 * the catalog's SmartSearchManager, route its indexing events into IsIndexationProcess and
 * IndexationProgress, and listen for the node manager finishing its load. Once the search manager
 * is initialized and all nodes are loaded, a background task sends master images that are not yet
 * indexed and are not videos to the manager. A catalog switch is torn down in
 * CatalogChangingStarted, while the old catalog is still current, and rebuilt in CatalogChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Threading.Tasks;
using Common.Infrastructure.Common.Errors;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Common.Windows;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces.Plugin;
using Common.MVVM;
using Common.Web.Licensing;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Logics;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Core.Services.ExceptionHandlers;
using Luminar.DAM.Core.Services.ExceptionHandlers.Exceptions.SmartSearch;
using Luminar.DAM.Core.Settings;
using Prism.Commands;
using Luminar.DAM.Core.Mediators;

namespace Luminar5.UI.ViewModels.RightPanel.Library;

public class SmartSearchViewModel : ObservableItem
{
    private readonly DAMCommandMediatorContainer _mediatorContainer;
    private readonly IPluginHelper _pluginHelper;

    private bool _isIndexationProcess;
    /// <summary>
    /// Set when the current catalog's node manager raises AllNodesInitialized and cleared when a
    /// catalog switch begins. SyncSmartSearchImages does nothing until it is true.
    /// </summary>
    private bool _isAllNodesInitialized;

    private DelegateCommand _searchCommand;
    private DelegateCommand _closePopoverCommand;
    
    private readonly MainContainer _mainContainer;
    /// <summary>
    /// The current catalog's search manager, or null when there is no catalog. Only InitSmartSearch
    /// replaces it.
    /// </summary>
    private ISmartSearchManager _smartSearch;

    public event Action NotificationSeen;
    
    public bool IsNotificationSeen => SettingsProvider.DAMSettings.IsNotificationSeen;

    public bool IsIndexationProcess
    {
        get => _isIndexationProcess;
        private set => SetProperty(ref _isIndexationProcess, value);
    }

    private int _indexationProgress;

    public int IndexationProgress
    {
        get => _indexationProgress;
        set => SetProperty(ref _indexationProgress, value);
    }

    public DelegateCommand SearchCommand => _searchCommand ??= new DelegateCommand(SearchCommandExecute);

    public DelegateCommand ClosePopoverCommand => _closePopoverCommand ??= new DelegateCommand(CheckIsNotificationSeen);

    public SmartSearchViewModel(MainContainer mainContainer, DAMCommandMediatorContainer mediatorContainer,
        ILicenseChecker licenseChecker,
        IPluginHelper pluginHelper)
    {
        _mainContainer = mainContainer;
        _mediatorContainer = mediatorContainer;
        _pluginHelper = pluginHelper;

        // Both showing or hiding the search dialog and closing the popover can mark the
        // notification as seen.
        _mediatorContainer.PanelsVisibilityCommands.SearchDialogVisibilityChange.ActionExecute += CheckIsNotificationSeen;
        
        // InitSmartSearch runs before SubscribeContainerEvents, which calls it again. The second
        // call finds the same manager and returns early.
        InitSmartSearch();
        SubscribeContainerEvents();
        licenseChecker.UserChanged += OnUserChanged;
        _mainContainer.CatalogChangingStarted += OnCatalogChangingStarted;
        _mainContainer.CatalogChanged += OnCatalogChanged;
    }

    /// <summary>
    /// Disposes the outgoing search manager and clears the nodes-loaded flag, so no sync starts
    /// until the new catalog reports in. It also unhooks the old node manager while that manager is
    /// still reachable through Current.
    /// </summary>
    private void OnCatalogChangingStarted()
    {
        _smartSearch?.Dispose();
        _isAllNodesInitialized = false;
        UnsubscribeContainerEvents();
    }

    /// <summary>
    /// Returning early when the manager has not changed keeps the handlers below from being
    /// attached twice when this runs from the constructor, SubscribeContainerEvents and
    /// OnCatalogChanged.
    /// </summary>
    private void InitSmartSearch()
    {
        var smartSearch = _mainContainer.Current?.SmartSearchManager;
        if (ReferenceEquals(smartSearch, _smartSearch)) return;
        _smartSearch?.Dispose();
        _smartSearch = smartSearch;
        if (_smartSearch != null)
        {
            _smartSearch.IndexationProgress += UpdateTotalIndexationUI;
            _smartSearch.IndexationStart += () => { IsIndexationProcess = true; };
            _smartSearch.IndexationFinish += OnIndexationFinish;
            _smartSearch.ModelsInitialized += OnModelsInitialized;
        }
    }

    /// <summary>
    /// Outside plugin mode, a user change starts search initialization if a manager exists but is
    /// not yet initialized. In plugin mode it does nothing.
    /// </summary>
    private void OnUserChanged(string userName)
    {
        if (!_pluginHelper.IsPluginMode)
        {
            if (_smartSearch is { IsInit: false })
                _smartSearch?.StartSmartSearchInit();
        }
    }

    private void OnIndexationFinish()
    {
        IsIndexationProcess = false;
        IndexationProgress = 0;
    }

    /// <summary>
    /// The fraction is truncated, not rounded: 57.9 becomes 57.
    /// </summary>
    private void UpdateTotalIndexationUI(double percent)
    {
        IndexationProgress = (int)percent;
    }

    /// <summary>
    /// Marks the notification as seen only if it is not seen yet and the catalog holds at least one
    /// master or generated image. Otherwise the flag stays false and no event is raised, so a later
    /// call can still succeed.
    /// </summary>
    private void CheckIsNotificationSeen()
    {
        if (!IsNotificationSeen && IsImageModelsExist())
        {
            SettingsProvider.DAMSettings.IsNotificationSeen = true;
            RaisePropertyChanged(nameof(IsNotificationSeen));
            NotificationSeen?.Invoke();
        }
    }

    private bool IsImageModelsExist()
    {
        var imagesMaster = GetImageModelsByFilter(DefaultSmartFiltersEnum.All_Image_Masters);
        var imagesGenerated = GetImageModelsByFilter(DefaultSmartFiltersEnum.All_Generated_Images);
        // A null list, from a missing catalog, node manager or filter, compares as false, so no
        // catalog counts as no images.
        return imagesMaster?.Count > 0 || imagesGenerated?.Count > 0;
    }

    private void SearchCommandExecute()
    {
        _mediatorContainer.PanelsVisibilityCommands.SearchDialogVisibilityChange.Execute();
    }
    
    /// <summary>
    /// Serializes node lookups, which run on the calling thread and also inside the background task
    /// of SyncSmartSearchImages.
    /// </summary>
    private readonly object _locker = new();

    private List<IDAMImageModel> GetImageModelsByFilter(DefaultSmartFiltersEnum smartFiltersEnum)
    {
        lock (_locker)
        {
            return _mainContainer.Current?.NodeManager?.GetSmartFilterModel(smartFiltersEnum)?.GetAllVisibleNodeImages()
                ?.ToList();
        }
    }

    /// <summary>
    /// Called from both ModelsInitialized and AllNodesInitialized. Only the later of the two gets
    /// past the guard, so indexing waits for an initialized manager and fully loaded nodes.
    /// </summary>
    private void SyncSmartSearchImages()
    {
        if (_smartSearch is not { IsInit: true } || !_isAllNodesInitialized) return;

        // Read once before the task starts, so every comparison below uses the same version.
        var smartSearchVersion = _smartSearch.SmartSearchVersion;
        Task.Run(() =>
        {
            var imagesMaster = GetImageModelsByFilter(DefaultSmartFiltersEnum.All_Image_Masters)
                ?.Where(image => !image.IsVideo); //skip video
            
            var imageModels = imagesMaster;

            if (imageModels.IsNullOrEmpty()) return;

            // When the search database is missing, images already stamped with the current version
            // are passed to ResetIndexedImages before any images are added.
            if (!_smartSearch.CheckSmartSearchDBExists())
            {
                _smartSearch.ResetIndexedImages(
                    imageModels.Where(image => image.SmartSearchIndexedVersion == smartSearchVersion));
            }

            // imageModels is a lazy query over the fetched list, so this filter runs when
            // AddImages enumerates it, after any reset above. Example: with version 3, an image at
            // version 2 is sent and one at version 3 is skipped, as are trashed or removed images.
            _smartSearch.AddImages(
                imageModels.Where(image => image.SmartSearchIndexedVersion != smartSearchVersion &&
                    !image.IsTrashed && !image.IsRemoved));
        }).DontAwait();
    }

    private void OnModelsInitialized()
    {
        SyncSmartSearchImages();
    }

    /// <summary>
    /// Takes the new catalog's search manager, then rehooks node loading. Unsubscribing first keeps
    /// the handler from being attached twice to the same node manager.
    /// </summary>
    private void OnCatalogChanged()
    {
        InitSmartSearch();
        UnsubscribeContainerEvents();
        SubscribeContainerEvents();
    }

    /// <summary>
    /// Records that the nodes are loaded and retries the sync, which proceeds only if the search
    /// manager is also initialized.
    /// </summary>
    private void AllNodesInitializedAsync()
    {
        _isAllNodesInitialized = true;
        SyncSmartSearchImages();
    }

    private void UnsubscribeContainerEvents()
    {
        if (_mainContainer.Current != null)
        {
            _mainContainer.Current.NodeManager.AllNodesInitialized -= AllNodesInitializedAsync;
        }
    }

    private void SubscribeContainerEvents()
    {
        if (_mainContainer.Current != null)
        {
            _mainContainer.Current.NodeManager.AllNodesInitialized += AllNodesInitializedAsync;
        }
        InitSmartSearch();
    }
}
