/*
 * Adapts the layers view model to the right panel's tab contract with the fixed Layers group type;
 * the layer and navigation hooks do nothing. Its own logic gates the transform tools command. The
 * command can run only when a full image, not just a preview, is loaded and the shared Transform
 * command also allows it. Changes in load state or tool mode make the command re-query that
 * condition.
 */
using System;
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;
using System.Threading.Tasks;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Mediators;
using Common.UI.Controls.Models;
using Luminar.Core.Containers;
using Luminar.Core.Documents;
using Common.Localizer.Helpers;
using Luminar.Layers.Models;
using Luminar.Layers.VIewModels;
using Luminar.RightPanel.ViewModels.TabButtons;
using Prism.Commands;
using Prism.Events;
using Luminar.RightPanel.Tabs.Content.Interfaces;

namespace Luminar.RightPanel.ViewModels.Tabs
{
    public partial class LayersTabViewModel : Luminar4LayersViewModel, IEditTabViewModel, ITabContent<FilterGroupType>
    {
        private readonly IDialogCreator _dialogCreator;
        private ToolsModesModel _toolsModesModel;
        private DelegateCommand _transformToolsModeCommand;
        private ICommonCommandMediatorContainer _mediatorContainer;
        /// <summary>
        /// Starts true, so transform is allowed until the first load-state notice reports a
        /// preview.
        /// </summary>
        private bool _isManipulationEnabled = true;

        public FilterGroupType Type => FilterGroupType.Layers;
        public string TypeName => TranslatorExtension.Translate("Layers");
        public bool IsSelected { get; set; }

        public LayersTabViewModel(LuminarContainer container,
            LayersModel layersModel,
            ILuminarImageDocument currentDocument,
            IEventAggregator eventAggregator,
            IDialogCreator dialogCreator)
            : base(container, layersModel, dialogCreator)
        {
            _dialogCreator = dialogCreator;
            // Runs after the base constructor, so the layers model that Init configures has
            // already been handed to the base.
            Init(currentDocument, eventAggregator);
        }

        public void SetCurrentLayer(ILayer currentLayer)
        {
        }

        public void UpdateLayerInfo(ILayer currentLayer)
        {
        }

        public Task OnNavigateToModuleAsync(NavigationToViewEnum currentMode)
        {
            return Task.CompletedTask;
        }

        public void OnNavigateTo()
        {
        }

        public void OnNavigateFrom()
        {
        }

        public event Action<bool> VisibilityChanged;

        public bool IsVisible => true;

        private void Init(ILuminarImageDocument currentDocument, IEventAggregator eventAggregator)
        {
            _layersModel.SetDocument(currentDocument);
            _mediatorContainer = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();
            _toolsModesModel = new ToolsModesModel(eventAggregator);
            // Assigned with =, so it replaces any earlier load-state handler, while the tool-mode
            // handler is added alongside others with +=.
            _toolsModesModel.ImageLoadStateChanged = OnImageLoadStateChanged;
            _toolsModesModel.CurrentToolModeIsChangedAction += OnCurrentToolModeIsChanged;
        }

        private void OnCurrentToolModeIsChanged(NavigationToViewEnum navigationToViewEnum)
        {
            // A tool-mode change can change whether the shared Transform command can run, so the
            // command's availability is re-queried.
            TransformToolsModeCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Manipulation is blocked while only a preview is loaded. The command is re-queried
        /// here, so the new value takes effect at once.
        /// </summary>
        private void OnImageLoadStateChanged()
        {
            _isManipulationEnabled = !_toolsModesModel.IsPreviewLoadState;
            TransformToolsModeCommand.RaiseCanExecuteChanged();
        }

        private bool CanExecuteTransformToolsMode()
        {
            // Both conditions must hold: a preview-only load blocks the command even when the
            // shared Transform command could run.
            return _isManipulationEnabled && _mediatorContainer.ToolsCommands.Transform.CanExecute();
        }
    }
}
