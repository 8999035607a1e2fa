/*
 * Ties the mask-actions screen's navigation to the brush manager. Entering the screen starts a
 * brush session, and leaving it finishes that session with the mode being navigated to. Every
 * constructor dependency is passed straight to the BrushModel base.
 */
using Common.Brush.Models;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Brush;
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Luminar.Core.Interfaces.Tutorial;
using Prism.Events;

namespace Common.MaskActions.Models
{
    public class MaskActionsModel : BrushModel
    {
        /// <summary>
        /// This keeps its own reference to the same brush manager given to the base, so the
        /// navigation overrides can call it directly.
        /// </summary>
        private readonly IBrushManager _brushManager;

        public MaskActionsModel(
            IRenderManager renderManager,
            IEventAggregator eventAggregator,
            IHintExecutor hintExecutor,
            ICurrentInstrumentStorage instrumentStorage,
            IImageComposerStorage imageComposerStorage,
            IUIController uiController,
            IBrushManager brushManager,
            IBrushHistoryManager brushHistoryManager)
            : base(renderManager, eventAggregator, hintExecutor, instrumentStorage, imageComposerStorage,
                uiController, brushManager, brushHistoryManager)
        {
            _brushManager = brushManager;
        }

        public override void OnNavigateTo()
        {
            _brushManager.BeginBrush();
        }

        public override void OnNavigateFrom(NavigationToViewEnum destinationMode)
        {
            // The destination mode is passed through, so FinishBrush is told where navigation is
            // heading.
            _brushManager.FinishBrush(destinationMode);
        }
    }
}
