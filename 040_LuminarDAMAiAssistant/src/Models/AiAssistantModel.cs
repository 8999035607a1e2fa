/*
 * Runs the assistant chat for the catalog's selected image. RequestImage stores the prompt in chat
 * history and starts a background task. That task builds a request from a base64 preview, the
 * image's saved state file and, for raw images, tint and temperature, then sends it to the
 * assistant service. The reply becomes an answer with recommendations and presets, which is stored
 * in history before AiAssistantResponseReceived is raised. Pending requests share one cancellation
 * token source guarded by a lock, and a catalog change cancels it and wipes every history.
 * Navigation needs the develop view model, which arrives through the locator's DevelopCreated
 * event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Interfaces.Filters;
using Common.Files.Helpers;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.WebEvents;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Logics.Special;
using Common.Web.Cloud.DataModels;
using Common.Web.Cloud.Services;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.DAM.AiAssistant.DataModels;
using Luminar.DAM.AiAssistant.Enums;
using Luminar.DAM.AiAssistant.Storages;
using Luminar.DAM.AiAssistant.Templates;
using Luminar.DAM.AiAssistant.ViewModels;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Infrastructure.ViewModels.Locators;
using Prism.Events;
using Unity;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces.ViewModels;
using Luminar.DAM.AiAssistant.Factories;
using Common.Localizer.Helpers;
using System.Text.Json.Nodes;

namespace Luminar.DAM.AiAssistant.Models;

public class AiAssistantModel
{
    /// <summary>
    /// Sent as the prompt by RequestReset; the reply to that prompt is not added to history.
    /// </summary>
    private const string ResetHistory = "__reset__";
    /// <summary>
    /// This key and the two parameter names below look up the raw develop effect and its tint and
    /// temperature in the base layer's current-edit parameters.
    /// </summary>
    private const string RawDevelopEffectKey = "MIPLRawDevelopEffect";
    private const string TintParameterName = "Tint";
    private const string TempParameterName = "Temperature";
    /// <summary>
    /// Action strings that SendFeedbackAsync passes to the feedback endpoint.
    /// </summary>
    private const string LikeAction = "like";
    private const string DislikeAction = "dislike";
    private readonly IPreviewManager _previewManager;
    private readonly ILicenseChecker _licenseChecker;
    private readonly MainContainer _mainContainer;
    private readonly AiAssistantService _aiAssistantService;
    private readonly ChatHistoryStorage _chatHistoryStorage;
    private readonly IImageComposerStorage _imageComposerStorage;
    private readonly IStateManager _stateManager;
    private readonly AssistantTemplatesDeserializer _templatesDeserializer;
    private readonly AssistantTemplateFactory _templateFactory;
    private readonly IExtensionsManager _extensionsManager;
    private readonly IEventAggregator _eventAggregator;
    /// <summary>
    /// Passed to every template view model built from a reply, while tint and temperature are read
    /// through _imageComposerStorage.
    /// </summary>
    private readonly IImageComposerStorage _composerStorage;
    private readonly IFiltersDTOFactory _filtersDTOFactory;
    private readonly string _pathToAssistantPresets;
    /// <summary>
    /// Serializes the check-and-replace of _currentCancellationToken between concurrent
    /// RequestImage calls.
    /// </summary>
    private readonly object _syncLock = new object();

    /// <summary>
    /// Shared by every request started since it was created, so one CancelRequest stops all of
    /// them; the next RequestImage after a cancellation replaces it.
    /// </summary>
    private CancellationTokenSource? _currentCancellationToken;
    /// <summary>
    /// Null until OnDevelopCreated runs, and until then both navigation methods do nothing.
    /// </summary>
    private IDevelopViewModel? _developViewModel;

    [InjectionConstructor]
    public AiAssistantModel(IPreviewManager previewManager,
        ILicenseChecker licenseChecker,
        MainContainer mainContainer,
        AiAssistantService aiAssistantService,
        ChatHistoryStorage chatHistoryStorage,
        IImageComposerStorage imageComposerStorage,
        IStateManager stateManager,
        IPathsProvider pathsProvider,
        AssistantTemplatesDeserializer templatesDeserializer,
        AssistantTemplateFactory templateFactory,
        IViewModelsLocator viewModelsLocator,
        IExtensionsManager extensionsManager,
        IEventAggregator eventAggregator,
        IImageComposerStorage composerStorage,
        IFiltersDTOFactory filtersDTOFactory)
    {
        _previewManager = previewManager;
        _licenseChecker = licenseChecker;
        _mainContainer = mainContainer;
        // A catalog switch therefore cancels pending requests and clears all histories through
        // OnCatalogChangingStarted.
        _mainContainer.CatalogChangingStarted += OnCatalogChangingStarted;
        _aiAssistantService = aiAssistantService;
        _chatHistoryStorage = chatHistoryStorage;
        _imageComposerStorage = imageComposerStorage;
        _stateManager = stateManager;
        _templatesDeserializer = templatesDeserializer;
        _templateFactory = templateFactory;
        _extensionsManager = extensionsManager;
        _eventAggregator = eventAggregator;
        _composerStorage = composerStorage;
        _filtersDTOFactory = filtersDTOFactory;
        _pathToAssistantPresets = pathsProvider.GetAIAssistantTemplatesFolderPath();
        viewModelsLocator.DevelopCreated += OnDevelopCreated;
    }

    /// <summary>
    /// Raised from a background task rather than the caller's thread, carrying the history entry
    /// for an answer or an error; it is not raised once the request's token is cancelled.
    /// </summary>
    public event Action<AssistantChatMessageViewModel>? AiAssistantResponseReceived;

    public List<BaseChatMessageViewModel> GetChatHistoryMessagesByGuid(string chatGuid) =>
        _chatHistoryStorage.GetChatHistoryMessagesByGuid(chatGuid);

    public void ClearAllChatHistories() =>
        _chatHistoryStorage.ClearAllChatHistories();
    public void ClearChatHistoryByGuid(string chatGuid) => _chatHistoryStorage.ClearChatHistoryByGuid(chatGuid);

    public void RemoveAllPreviousErrorsFromHistory(string chatGuid)
    {
        // Only assistant messages flagged as errors are removed; user prompts and successful
        // answers stay.
        _chatHistoryStorage.TryRemoveMessagesFromHistory(chatGuid, x =>
            x.Owner == ChatMessageOwnerEnum.Assistant && x.AssistantMessage?.IsError == true);
    }

    private void OnCatalogChangingStarted()
    {
        // Cancelling first keeps replies to the old catalog from being announced, then every chat
        // history is emptied.
        CancelRequest();
        _chatHistoryStorage.ClearAllChatHistories();
    }

    public void CancelRequest() => _currentCancellationToken?.Cancel();

    public async Task<bool> SendFeedbackAsync(bool isLike, string imageGuid)
    {
        // Runs with CancellationToken.None, so CancelRequest and catalog changes do not stop
        // feedback.
        var response = await _aiAssistantService.GetFeedbackResponseAsync(isLike ? LikeAction : DislikeAction, imageGuid, CancellationToken.None);
        if (!response.Success)
        {
            Log.Error("AiAssistant Feedback Error for image " + imageGuid + "\n" + response.Message);
        }
        return response.Success;
    }

    /// <summary>
    /// Returns false with a null message when no image is selected. Otherwise it records the
    /// prompt, starts the request in the background and returns true at once, before any reply
    /// exists.
    /// </summary>
    public bool RequestImage(string promptText, out UserChatMessageViewModel userChatMessage)
    {
        userChatMessage = null;
        var imageModel = _mainContainer?.Current?.Storage?.SelectedModel;
        if (imageModel == null)
        {
            return false;
        }

        CancellationToken token;
        lock (_syncLock)
        {
            // An uncancelled source is reused, so several requests can share it. After
            // CancelRequest the old source is disposed and a new one is created, so new requests
            // do not start already cancelled.
            if (_currentCancellationToken == null || _currentCancellationToken.IsCancellationRequested)
            {
                _currentCancellationToken?.Dispose();
                _currentCancellationToken = new CancellationTokenSource();
            }

            // The token is read inside the lock, so this request keeps its own token even if the
            // field is replaced later.
            token = _currentCancellationToken.Token;
        }

        userChatMessage = _chatHistoryStorage.AddMessageToHistory(imageModel.Guid, promptText);
        // Because the token is also given to Task.Run, a cancellation before the task starts means
        // the delegate never runs and nothing is added to history.
        _ = Task.Run(async () =>
        {
            // Cancellation ends the request silently; any other exception is logged and stored in
            // history as an error answer holding the exception message.
            try
            {
                await ProcessAssistantResponseAsync(promptText, imageModel, token);
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
            }
            catch (Exception ex)
            {
                Log.Error("AiAssistant request error for image " + imageModel.Guid + "\n" + ex);
                // The error answer has empty preset and recommendation lists and HasFeedback set
                // to false.
                var errorMessageViewModel = _chatHistoryStorage.AddMessageToHistory(imageModel.Guid, new AiAssistantAnswerDataModel
                {
                    Message = ex.Message,
                    IsError = true,
                    ImageGuid = imageModel.Guid,
                    HasFeedback = false,
                    ToolRecommendation = new List<ToolRecommendationModel>(),
                    Presets = new List<ViewModels.Templates.AssistantTemplateViewModel>()
                });
                // A cancellation that arrives after the failure still leaves the error in history
                // but does not announce it.
                if (!token.IsCancellationRequested)
                {
                    AiAssistantResponseReceived?.Invoke(errorMessageViewModel);
                }
            }
        }, token);

        return true;
    }

    public bool RequestReset()
    {
        // Returns false only when no image is selected. The reset runs without waiting and with no
        // token, so CancelRequest cannot stop it.
        var imageModel = _mainContainer?.Current?.Storage?.SelectedModel;
        if (imageModel == null)
        {
            return false;
        }
        _ = Task.Run(async () => await ProcessAssistantResponseAsync(ResetHistory, imageModel, CancellationToken.None, false));
        return true;
    }

    public void NavigateToFilter(FilterType filterType)
    {
        // Without a subscription, a filter that the extensions manager reports as unavailable
        // publishes ShowUpgradeShop instead of opening.
        if (!_licenseChecker.IsSubscription && !_extensionsManager.IsFilterAvailable(filterType))
        {
            _eventAggregator.GetEvent<ShowUpgradeShop>().Publish();
            return;
        }
        // Both navigation methods tag the expansion with the AIAssistantInstrumentOpened analytics
        // event.
        _developViewModel?.ExpandFilter(filterType, AnalyticsEventsEnum.AIAssistantInstrumentOpened);
    }

    public void NavigateToInstrument(FilterType filterType, bool navigateToMaskMode = false, NavigationToViewEnum navigation = NavigationToViewEnum.None)
    {
        _developViewModel?.ExpandInstrument(filterType, AnalyticsEventsEnum.AIAssistantInstrumentOpened,
            navigateToMaskMode, navigation);
    }

    private async Task ProcessAssistantResponseAsync(string promptText, IDAMImageModel imageModel, CancellationToken cancellationToken, bool needAddToHistory = true)
    {
        // The preview fetch inside reads the token field's current value, not the
        // cancellationToken parameter.
        var requestData = await CreateRequestDataModelAsync(promptText, imageModel);
        var response = await _aiAssistantService.GetAiAssistantResponseAsync(requestData, cancellationToken);

        // Reset requests stop here, after the service call, and their response is discarded.
        if (!needAddToHistory)
        {
            return;
        }

        // After the service returns, cancellation is checked only before raising the event, so the
        // answer, its preset files and its history entry are still created.
        var answerDataModel = await CreateAnswerDataModelFromResponseAsync(imageModel, response);

        var assistantMessageViewModel = _chatHistoryStorage.AddMessageToHistory(imageModel.Guid, answerDataModel);
        if (!cancellationToken.IsCancellationRequested)
        {
            AiAssistantResponseReceived?.Invoke(assistantMessageViewModel);
        }
    }

    private async Task<AiAssistantAnswerDataModel> CreateAnswerDataModelFromResponseAsync(IDAMImageModel imageModel, AiAssistantResponseModel response)
    {
        // HasFeedback is true only for a successful, non-error response, and ImageGuid is taken
        // from the response rather than from imageModel.
        var answerDataModel = new AiAssistantAnswerDataModel
        {
            Message = response.Message,
            IsError = response.IsError,
            HasFeedback = response is { IsError: false, Success: true },
            ToolRecommendation = GetRecommendations(response.ToolRecommendation),
            ImageGuid = response.ImageGuid
        };

        var templates = new List<ViewModels.Templates.AssistantTemplateViewModel>();
        var allPresets = GetAllPresets(response);

        // Presets for which the deserializer returns null are dropped, and the rest become view
        // models in response order.
        foreach (var preset in allPresets)
        {
            var presetModel = await SavePresetToFileAsync(preset, imageModel.GetImagePath());
            if (presetModel != null)
            {
                templates.Add(_templateFactory.CreateAssistantTemplateViewModel(imageModel, presetModel, _composerStorage));
            }
        }

        answerDataModel.Presets = templates;
        return answerDataModel;
    }
    private List<ToolRecommendationModel> GetRecommendations(List<ToolRecommendation> toolRecommendation)
    {
        var recommendationModels = new List<ToolRecommendationModel>();
        // A null recommendation list gives an empty result through OrEmptyIfNull.
        foreach (var recommendation in toolRecommendation.OrEmptyIfNull())
        {
            recommendationModels.Add(new ToolRecommendationModel
            {
                FilterType = GetFilterType(recommendation.FilterName),
                FilterName = GetToolName(recommendation.FilterName, recommendation.Action).Translate(),
                Message = GetMessage(recommendation.Header, recommendation.Reason),
                Action = recommendation.Action,
                NavigationType = GetNavigationType(recommendation.Action)
            });
        }

        return recommendationModels;
    }

    private string GetMessage(string header, string reason)
    {
        // Header and reason are joined with no separator, for example "Tip:" and "Add contrast"
        // give "Tip:Add contrast".
        return $"{header}{reason}";
    }

    private NavigationToViewEnum GetNavigationType(string action)
    {
        return action.ParseByDescription<NavigationToViewEnum>();
    }

    private FilterType GetFilterType(string filterName)
    {
        var type = filterName.ToFilterType();
        // Photoshop raw-develop filter types map to their in-app counterparts. The not-integrated
        // variant maps to RawDevelopReference here, but GetToolName leaves it as it is.
        return type switch
        {
            //Photoshop filters
            FilterType.RawDevelopPS => FilterType.RDC,
            FilterType.RawDevelopStandardPS => FilterType.RDCStandard,
            FilterType.RawDevelopLandscapePS => FilterType.RDCL,
            FilterType.RawDevelopNotIntegratedPS => FilterType.RawDevelopReference,
            _ => type
        };
    }

    private string GetToolName(string filterName, string action)
    {
        var filterType = filterName.ToFilterType();

        // Unlike GetFilterType, RawDevelopNotIntegratedPS is not remapped here, so the check below
        // can still match it.
        filterType = filterType switch
        {
            FilterType.RawDevelopPS => FilterType.RDC,
            FilterType.RawDevelopStandardPS => FilterType.RDCStandard,
            FilterType.RawDevelopLandscapePS => FilterType.RDCL,
            _ => filterType
        };

        // A non-empty action becomes the shown name, otherwise the filter's original name is used.
        // For example, RawDevelopPS with a null action gives the original name of RDC.
        var toolName = string.IsNullOrEmpty(action) 
            ? _filtersDTOFactory.GetFilterNameOriginal(filterType)
            : action;

        // This override replaces the name even when an action was given.
        if(filterType == FilterType.RawDevelopNotIntegratedPS)
        {
            toolName = "Develop RAW";
        }

        return toolName;
    }

    /// <summary>
    /// A preset list is returned as is and a non-empty single dictionary becomes a one-item
    /// sequence. A list flag with a null list falls through to the single-preset check, and null or
    /// empty presets give nothing.
    /// </summary>
    private static IEnumerable<Dictionary<string, object>> GetAllPresets(AiAssistantResponseModel response)
    {
        if (response.Preset == null)
        {
            return Enumerable.Empty<Dictionary<string, object>>();
        }

        if (response.Preset.IsList && response.Preset.PresetList != null)
        {
            return response.Preset.PresetList;
        }

        if (response.Preset.SinglePreset != null && response.Preset.SinglePreset.Count > 0)
        {
            return new[] { response.Preset.SinglePreset };
        }

        return Enumerable.Empty<Dictionary<string, object>>();
    }

    private async Task<Luminar5.Core.Templates.Models.INewTemplateModel> SavePresetToFileAsync(Dictionary<string, object> presetData, string imageFilePath)
    {
        // Creates the presets folder if needed before it is handed to the deserializer.
        FileSystemHelper.CreateDirectoryIfNotExists(_pathToAssistantPresets);
        // Each preset dictionary is reserialized to indented JSON and passed, with the folder and
        // image path, to the deserializer, whose result may be null.
        var presetJson = JsonSerializer.Serialize(presetData, new JsonSerializerOptions { WriteIndented = true });

        return await _templatesDeserializer.DeserializePresetDataAsync(presetJson, _pathToAssistantPresets, imageFilePath);
    }

    private async Task<AiAssistantRequestDataModel> CreateRequestDataModelAsync(string promptText, IDAMImageModel imageModel)
    {
        // Reset requests also use the shared token here, so a CancelRequest can stop a reset's
        // preview fetch.
        var imageBase64 = await _previewManager.GetImageBase64FromPreviewAsync(imageModel, cancellationToken: _currentCancellationToken?.Token ?? CancellationToken.None);

        // Non-raw images send zero tint and zero temperature.
        var tint = 0;
        var temperature = 0;
        if (imageModel.IsRaw)
        {
            (tint, temperature) = GetCurrentTintAndTemperature();
        }

        var stateJson = await GetStateDataAsync(imageModel);

        return new AiAssistantRequestDataModel
        {
            Data = imageBase64,
            Prompt = promptText,
            ImageGuid = imageModel.Guid,
            Temperature = temperature,
            Tint = tint,
            Raw = imageModel.IsRaw,
            Preset = stateJson
        };
    }

    private (int Tint, int Temperature) GetCurrentTintAndTemperature()
    {
        var imageComposer = _imageComposerStorage.CurrentImageComposer;
        // Zeros are returned when there is no composer, no base layer or no raw develop effect in
        // the current edit.
        if (imageComposer?.BaseLayer != null &&
            imageComposer.BaseLayer.GetParametersForCurrentEdit()
                .TryGetValue(RawDevelopEffectKey, out var rawDev))
        {
            return (
                GetParam(TintParameterName),
                GetParam(TempParameterName));
        }
        return (0,0);

        // A missing parameter, or a default value that is not a float, yields 0. Floats are
        // truncated toward zero, for example 5.7 becomes 5 and -5.7 becomes -5.
        int GetParam(string name) =>
            rawDev.FirstOrDefault(p => p.GetName() == name)?.GetDefaultValue()
            is float v
                ? (int)v
                : 0;
    }

    private async Task<Dictionary<string, object>> GetStateDataAsync(IDAMImageModel imageModel)
    {
        var configuration = new Dictionary<string, object>();
        var imageState = _stateManager.GetImageStateSettings(imageModel);
        // The path is built from the state manager's directory and file name. A missing file, or a
        // file holding JSON null, sends an empty dictionary as the preset.
        var statePath = Path.Combine(imageState.Directory, imageState.StateFile);
        if (File.Exists(statePath))
        {
            configuration = JsonSerializer.Deserialize<Dictionary<string, object>>(
                    await File.ReadAllTextAsync(statePath))
                ?? new Dictionary<string, object>();
        }
        return configuration;
    }

    private void OnDevelopCreated(IDevelopViewModel developViewModel)
    {
        // Each newly created develop view model replaces the one held before.
        this._developViewModel = developViewModel;
    }
}
