using Common.Core.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.Settings;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Prism.Events;

namespace Luminar.DAM.Core.Extensions.Generative;

/// <summary>
/// The generative tool that expands a photo beyond its edges; its result is saved as the base saves it.
/// </summary>
public class GenerativeExpandModel : GenerativeModelBase
{
    public override FilterType GenerativeType => FilterType.GenXpand;

    public GenerativeExpandModel(IApplicationInfo applicationInfo, IImageWriterWrapper imageWriter, IDispatcher dispatcher, GalleryManager galleryManager, MainContainer mainContainer, IIgnorePathsProvider ignorePathsProvider, IDialogCreator dialogCreator, ICommonSettings commonSettings, IEventAggregator eventAggregator, IRenderManager renderManager, IGenerativeProcessorCreator processorCreator, IPathsProvider pathsProvider, IRightPanelStateReporter rightPanelStateReporter, INavigationManager navigationManager)
        : base(applicationInfo, imageWriter, dispatcher, galleryManager, mainContainer, ignorePathsProvider, dialogCreator, commonSettings, eventAggregator, renderManager, processorCreator, pathsProvider, rightPanelStateReporter, navigationManager)
    {
    }
}
