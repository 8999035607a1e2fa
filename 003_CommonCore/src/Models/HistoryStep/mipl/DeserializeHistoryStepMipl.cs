using Common.Core.Interfaces;

namespace Common.Core.Models.HistoryStep.mipl
{
    /// <summary>
    /// The restore chosen when the engine is to manage the document's states itself. The engine this program is
    /// built with keeps no states of its own, so the step is restored as DeserializeHistoryStep restores it.
    /// </summary>
    public class DeserializeHistoryStepMipl : DeserializeHistoryStep
    {
        public DeserializeHistoryStepMipl(IUIController uiController, ILayersManager layersManager, IBrushService brushService)
            : base(uiController, layersManager, brushService)
        {
        }
    }
}
