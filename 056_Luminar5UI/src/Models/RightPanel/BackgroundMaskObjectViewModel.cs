using Common.Core.Interfaces;
using Common.Core.Interfaces.Instruments;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces;

namespace Luminar5.UI.Models.RightPanel
{
    /// <summary>
    /// One subject that background removal found on the photo: checking it keeps the subject in
    /// the background removal mask. The tab disables the subjects while a removal runs.
    /// </summary>
    public class BackgroundMaskObjectViewModel : BaseMaskObjectViewModel
    {
        private bool _isEnabled = true;

        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetProperty(ref _isEnabled, value);
        }

        public BackgroundMaskObjectViewModel(IImageComposerStorage composerStorage, ICurrentInstrumentStorage instrumentStorage, IUIController uiController,
                                             IBrushHistoryManager brushHistoryManager, AIMaskingObject maskingObject)
            : base(MaskingType.BackgroundRemoval, composerStorage, instrumentStorage, uiController, brushHistoryManager, maskingObject)
        {
        }
    }
}
