using Common.Core.Interfaces;
using Common.Core.Interfaces.Instruments;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces;

namespace Luminar5.UI.Models.RightPanel
{
    /// <summary>
    /// One object that the AI masking tab found on the photo: checking it adds the object to the
    /// mask of the AI masking tab.
    /// </summary>
    public class AIMaskObjectViewModel : BaseMaskObjectViewModel
    {
        public AIMaskObjectViewModel(IImageComposerStorage composerStorage, ICurrentInstrumentStorage instrumentStorage, IUIController uiController,
                                     IBrushHistoryManager brushHistoryManager, AIMaskingObject maskingObject)
            : base(MaskingType.AiMask, composerStorage, instrumentStorage, uiController, brushHistoryManager, maskingObject)
        {
        }
    }
}
