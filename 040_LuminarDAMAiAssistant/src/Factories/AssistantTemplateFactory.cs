/*
 * Builds assistant template view models for an image and a template. The preview manager and
 * dispatcher come from the Unity container once, so callers pass only the image, template and
 * composer storage.
 */
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Processors;
using Luminar.DAM.AiAssistant.ViewModels.Templates;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;
using Luminar5.Core.Templates.Models;
using Unity;

namespace Luminar.DAM.AiAssistant.Factories;

public class AssistantTemplateFactory
{
    private readonly IPreviewManager _previewManager;
    private readonly IDispatcher _dispatcher;

    /// <summary>
    /// Unity uses this constructor when it resolves the factory.
    /// </summary>
    [InjectionConstructor]
    public AssistantTemplateFactory(
        IPreviewManager previewManager,
        IDispatcher dispatcher)
    {
        _previewManager = previewManager;
        _dispatcher = dispatcher;
    }

    public AssistantTemplateViewModel CreateAssistantTemplateViewModel(IDAMImageModel imageModel, INewTemplateModel newTemplateModel, IImageComposerStorage composerStorage)
    {
        return new AssistantTemplateViewModel(imageModel, newTemplateModel, _previewManager, _dispatcher, composerStorage);
    }
}
