/*
 * A generative erase tool whose only own behaviour is to report FilterType.GenErase as its type.
 * All processing, saving and dependencies come from GenerativeModelBase, which receives every
 * constructor argument unchanged.
 */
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
/// The generative tool that erases the masked area of a photo; its result is saved as the base saves it.
/// </summary>
public class GenerativeEraseModel : GenerativeModelBase
{
    public override FilterType GenerativeType => FilterType.GenErase;

    /// <summary>
    /// Passes all fourteen services straight through in the base's parameter order, so a change to
    /// the base constructor means changing this list too.
    /// </summary>
    public GenerativeEraseModel(IApplicationInfo applicationInfo, IImageWriterWrapper imageWriter, IDispatcher dispatcher, GalleryManager galleryManager, MainContainer mainContainer, IIgnorePathsProvider ignorePathsProvider, IDialogCreator dialogCreator, ICommonSettings commonSettings, IEventAggregator eventAggregator, IRenderManager renderManager, IGenerativeProcessorCreator processorCreator, IPathsProvider pathsProvider, IRightPanelStateReporter rightPanelStateReporter, INavigationManager navigationManager)
        : base(applicationInfo, imageWriter, dispatcher, galleryManager, mainContainer, ignorePathsProvider, dialogCreator, commonSettings, eventAggregator, renderManager, processorCreator, pathsProvider, rightPanelStateReporter, navigationManager)
    {
    }
}
