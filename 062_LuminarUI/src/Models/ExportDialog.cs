/*
 * Opens and drives image export. Each Show or ExportWithParameters call builds a fresh
 * ExportDialogViewModel from the injected services plus the catalog paths, cache manager and
 * storage of the currently active container. Show displays that view model in a modal window owned
 * by the main window, while ExportWithParameters runs its export command without showing one.
 * Plugin export is split into two calls that share state: StartExportForPlugin creates and keeps
 * an ExportDialogModel and shows its progress, and ExportImagePlugin then exports through that
 * stored model. Extra-plugin export uses a separate model built per call.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Common.Core.Interfaces;
using Common.Files.Export;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Plugin;
using Common.MVVM.Controls;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces;
using Luminar.UI.Interfaces;
using Luminar.UI.Models;
using Luminar.UI.ViewModels;
using Luminar.UI.Views.Dialogs;
using System.Threading;

namespace Luminar.UI.Models
{
    public class ExportDialog : IExportDialog
    {
        private readonly IPluginManager _pluginManager;
        private readonly IPluginHelper _pluginHelper;
        private readonly IPathValidator _pathValidator;
        private readonly IApplicationInfo _applicationInfo;        
        private readonly IImageComposerStorage _composerStorage;
        private readonly IImageComposerCreator _composerCreator;
        private readonly MainContainer _mainContainer;
        private readonly IImageWriterWrapper _imageWriter;

        /// <summary>
        /// This is set only by StartExportForPlugin and is replaced on each of its calls.
        /// ExportImagePlugin reads it.
        /// </summary>
        private ExportDialogModel _exportDialogModel;
        
        public ExportDialog(IPluginManager pluginManager,
                            IPluginHelper pluginHelper,
                            IPathValidator pathValidator,
                            IApplicationInfo applicationInfo,                            
                            IImageComposerStorage imageComposerStorage,
                            IImageComposerCreator composerCreator,
                            MainContainer mainContainer,
                            IImageWriterWrapper imageWriter)
        {
            _pluginManager = pluginManager;
            _pluginHelper = pluginHelper;
            _pathValidator = pathValidator;
            _applicationInfo = applicationInfo;            
            _composerStorage = imageComposerStorage;
            _composerCreator = composerCreator;
            _mainContainer = mainContainer;
            _imageWriter = imageWriter;
        }

        public void Show(IEnumerable<IExportInformationProvider> infoProviders, ExportParametersType exportParametersType, IExportCallback exportEvents = null)
        {
            ExportDialogView dialog = new ExportDialogView();
            
            // The container is read per call, so the view model is bound to whichever container is
            // current when the dialog opens.
            LuminarContainer container = _mainContainer.Current;
            ExportDialogViewModel viewModel = new ExportDialogViewModel(_pluginManager, _pluginHelper, infoProviders,
                _pathValidator, _applicationInfo, _composerStorage, _composerCreator, container.CatalogPathsProvider, container.CacheManager, container.Storage, _imageWriter, exportParametersType, exportEvents);
            dialog.DataContext = viewModel;

            // With the main window as owner, ShowDialog makes the dialog modal over it and blocks
            // until the dialog closes.
            dialog.Owner = Application.Current.MainWindow;
            dialog.ShowDialog();
        }

        public void ExportWithParameters(IEnumerable<IExportInformationProvider> infoProviders, ExportParametersType exportParametersType, IExportCallback exportEvents = null)
        {
            LuminarContainer container = _mainContainer.Current;
            ExportDialogViewModel viewModel = new ExportDialogViewModel(_pluginManager, _pluginHelper, infoProviders,
                _pathValidator, _applicationInfo, _composerStorage, _composerCreator, container.CatalogPathsProvider, container.CacheManager, container.Storage, _imageWriter, exportParametersType, exportEvents);

            // For Parameters the export runs at once and SelectDirectoryName is never called,
            // because || short-circuits. For any other type the export runs only if
            // SelectDirectoryName returns true.
            if (exportParametersType == ExportParametersType.Parameters || viewModel.SelectDirectoryName())
            {
                viewModel?.ExportCommand?.Execute(null);
            }            
        }
        
        public void StartExportForPlugin(CancellationTokenSource tokenSource)
        {
            _exportDialogModel = new ExportDialogModel(_pluginManager, _pluginHelper, _pathValidator, _applicationInfo, _imageWriter, null);
            // The caller's token source is handed to the stored model's progress display.
            _exportDialogModel.ShowProgress(tokenSource);
        }

        public string ExportImagePlugin(IExportImageInfo exportImageInfo, IExportInformationProvider infoProvider, bool useTempFolder = false)
        {
            // Returns null if StartExportForPlugin has not been called yet, since the model field
            // is still unset. Otherwise it returns whatever the stored model's export returns.
            return _exportDialogModel?.ExportImagePlugin(exportImageInfo, infoProvider, useTempFolder);
        }
        
        public void ExportToExtraPlugin(IExportInformationProvider infoProvider)
        {
            // A new model is built on each call, so nothing created by StartExportForPlugin is
            // used here.
            ExtraPluginModel extraPluginModel = new ExtraPluginModel(infoProvider, _pluginManager, _pluginHelper, _pathValidator, _applicationInfo, _imageWriter);            
            extraPluginModel.ExportToExtraPlugin();
        }
    }
}
