using System;
using System.Windows;
using Common.Core.Interfaces;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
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
    private readonly IGenerativeProcessorCreator _processorCreator;

    public override FilterType GenerativeType => FilterType.GenXpand;

    public GenerativeExpandModel(IApplicationInfo applicationInfo, IImageWriterWrapper imageWriter, IDispatcher dispatcher, GalleryManager galleryManager, MainContainer mainContainer, IIgnorePathsProvider ignorePathsProvider, IDialogCreator dialogCreator, ICommonSettings commonSettings, IEventAggregator eventAggregator, IRenderManager renderManager, IGenerativeProcessorCreator processorCreator, IPathsProvider pathsProvider, IRightPanelStateReporter rightPanelStateReporter, INavigationManager navigationManager)
        : base(applicationInfo, imageWriter, dispatcher, galleryManager, mainContainer, ignorePathsProvider, dialogCreator, commonSettings, eventAggregator, renderManager, processorCreator, pathsProvider, rightPanelStateReporter, navigationManager)
    {
        _processorCreator = processorCreator;
    }

    /// <summary>
    /// Asks the current expand processor for a request over the photo grown on each side by the
    /// given share of its width or height (0.1 on the left of a 1000 px photo: 100 px); the request
    /// comes back through the processor's RequestGenerated. Does nothing without an expand processor.
    /// </summary>
    public void Expand(System.Drawing.Size size, Thickness expand, string prompt)
    {
        if (_processorCreator.CurrentProcessor is not IGenExpandProcessor processor)
            return;

        int left = (int)Math.Round(size.Width * expand.Left);
        int top = (int)Math.Round(size.Height * expand.Top);
        int width = size.Width + left + (int)Math.Round(size.Width * expand.Right);
        int height = size.Height + top + (int)Math.Round(size.Height * expand.Bottom);
        var canvas = new IntSize(width, height);
        var crop = new CropAdjustment
        {
            CropSize = canvas,
            CropLocation = new IntPoint(-left, -top),
            CropCenter = new IntPoint(width / 2 - left, height / 2 - top)
        };

        processor.GenerateRequest(crop, canvas, prompt);
    }
}
