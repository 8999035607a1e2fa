/*
 * Base for generative extension models that export the current generative processor's output as a
 * new image. Export subscribes to the processor's export event and asks it to generate export
 * data, and the processor then calls OnExportRequested with the image. That handler builds an
 * extension result named after ReferencedImage's file. When the base class accepts the result, it
 * clears the render view and selects the added image. ExportComlpeted is raised after every export
 * callback, whether or not an image arrived or was accepted.
 */
namespace Luminar.DAM.Core.Extensions.Generative;

using System;
using System.Collections.Generic;
using System.IO;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Errors;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Errors;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Messaging;
using Common.Settings;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Converters;
using Luminar.DAM.Core.Extensions.Interfaces;
using Luminar.DAM.Core.Extensions.Modules;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Messages.Analytics;
using Luminar.DAM.Core.Models;
using Prism.Events;

public abstract class GenerativeModelBase : BaseExtensionModel
{
    private readonly IRenderManager _renderManager;
    private readonly IGenerativeProcessorCreator _processorCreator;

    public event EventHandler ExportComlpeted;

    public IDAMImageModel ReferencedImage { get; set; }

    public abstract FilterType GenerativeType { get; }

    public GenerativeModelBase(IApplicationInfo applicationInfo, IImageWriterWrapper imageWriter, IDispatcher dispatcher, GalleryManager galleryManager, MainContainer mainContainer, IIgnorePathsProvider ignorePathsProvider, IDialogCreator dialogCreator, ICommonSettings commonSettings, IEventAggregator eventAggregator, IRenderManager renderManager, IGenerativeProcessorCreator processorCreator, IPathsProvider pathsProvider, IRightPanelStateReporter rightPanelStateReporter, INavigationManager navigationManager)
        : base(applicationInfo, imageWriter, dispatcher, galleryManager, mainContainer, rightPanelStateReporter, ignorePathsProvider, dialogCreator, commonSettings, eventAggregator, navigationManager)
    {
        _renderManager = renderManager;
        _processorCreator = processorCreator;

        // Results go under the generative path with the _genErase.tif file ending.
        _extensionResultPath = pathsProvider.GetGenerativePath();
        _resultFileNameEnding = "_genErase.tif";
    }

    public void Export()
    {
        // Without a current processor, Export does nothing and ExportComlpeted is not raised.
        if (_processorCreator.CurrentProcessor != null)
        {
            // The handler is removed before it is added, so repeated exports on the same
            // processor run OnExportRequested only once.
            _processorCreator.CurrentProcessor.ExportRequested -= OnExportRequested;
            _processorCreator.CurrentProcessor.ExportRequested += OnExportRequested;
            _processorCreator.CurrentProcessor.GenerateDataForExport();
        }
    }

    /// <summary>
    /// No analytics are sent for generative results.
    /// </summary>
    protected override void SendAnalytics(IDAMImageModel resultImage, ExtensionResult<IExtensionItem> result) { }

    private void OnExportRequested(IExportImageInfo image)
    {
        if (image != null)
        {
            // ReferencedImage must be set before the export callback arrives, since its path and
            // file name label the result.
            var origImagePath = ReferencedImage.GetImagePath();

            if (IsExtensionReturnResult(new ExtensionResult<IExtensionItem>(image, [], origImagePath, Path.GetFileName(origImagePath))))
            {
                _renderManager.RaiseClearView();
                SelectAddedImage();
            }
        }

        ExportComlpeted?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// No lost-file error text is produced for these models.
    /// </summary>
    public override string GetLostFileError(List<IDAMImageModel> images) => string.Empty;
}
