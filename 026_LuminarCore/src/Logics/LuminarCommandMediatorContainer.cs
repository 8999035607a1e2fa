/*
 * Gathers the command managers the application reaches its commands through, one per area such as
 * files, history, tools, masks, layers and presets. The files, image, tools and mask managers need
 * the container, so they are built in the constructor. The other seven are created the first time
 * their property is read and kept from then on. The constructor also binds the history step
 * command, so that choosing a step moves the current document to that step.
 */
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Abstract;
using Luminar.Core.Containers;
using Luminar.Core.Logics.Modes;

namespace Luminar.Core.Logics
{
    public class LuminarCommandMediatorContainer : ICommonCommandMediatorContainer
    {
        private LuminarBatchCommandManager _batchManager;
        private LuminarContentCommandManager _contentCommands;
        private LuminarFilesCommandManager _fileCommands;
        private LuminarHistoryCommandManager _historyCommands;
        private LuminarModesCommandManager _modesCommands;
        private LuminarToolsCommandManager _toolsCommands;
        private LuminarLayersCommandManager _layersCommands;
        private MaskCommandManager _maskCommands;
        private ImageCommandManager _imageCommands;
        private LuminarPanelsVisibilityCommandManager _panelsVisibilityCommands;
        private PresetsCommandManager _presetsCommands;

        /// <summary>
        /// The container is captured by the history handler, which reads the current document each
        /// time a step is chosen rather than once here. Reading HistoryCommands at this point also
        /// creates the history manager.
        /// </summary>
        public LuminarCommandMediatorContainer(LuminarContainer container)
        {
            _fileCommands = new LuminarFilesCommandManager(container);
            _imageCommands = new LuminarImageCommandManager(container);
            _toolsCommands = new LuminarToolsCommandManager(container);
            _maskCommands = new LuminarMaskCommandManager(container);

            // A step chosen in the history tab brings the current document back to that step.
            HistoryCommands.HistoryStep.ActionExecute = guid =>
            {
                // With no current document, the null-conditional call skips the whole step,
                // including the read of its cancellation token.
                var document = container.CurrentImageDocument;
                document?.HistoryService.ToStepAsync(document, container.DeserializeSpecific, guid, document.CancellationToken);
            };
        }

        /// <summary>
        /// Created on first read and then cached, so every later read returns the same manager and
        /// handlers bound to its commands stay attached.
        /// </summary>
        public BatchCommandManager BatchCommands =>
            _batchManager ?? (_batchManager = new LuminarBatchCommandManager());

        public ContentCommandManager ContentCommands =>
            _contentCommands ?? (_contentCommands = new LuminarContentCommandManager());

        public FilesCommandManager FilesCommands => _fileCommands;

        public HistoryCommandManager HistoryCommands =>
            _historyCommands ?? (_historyCommands = new LuminarHistoryCommandManager());

        public ModesCommandManager ModesCommands =>
            _modesCommands ?? (_modesCommands = new LuminarModesCommandManager());

        public ToolsCommandManager ToolsCommands => _toolsCommands;

        public LayersCommandManager LayersCommands =>
            _layersCommands ?? (_layersCommands = new LuminarLayersCommandManager());

        public MaskCommandManager MaskCommands => _maskCommands;
        public ImageCommandManager ImageCommands => _imageCommands;

        public PanelsVisibiltyCommandManager PanelsVisibilityCommands => _panelsVisibilityCommands ?? (_panelsVisibilityCommands = new LuminarPanelsVisibilityCommandManager());

        public PresetsCommandManager PresetsCommands => _presetsCommands ?? (_presetsCommands = new LuminarPresetsCommandManager());
    }
}
