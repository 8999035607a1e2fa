using System;
using Common.Core.Interfaces;

namespace Common.Core.Managers
{
    /// <summary>
    /// Removes objects from a layer by painting them out; a document holds one for its erase tool,
    /// working on the document's processing and image with the program's erase settings.
    /// </summary>
    public class EraseManager
    {
        private readonly IProcessingManager _processingManager;
        private readonly IImageStorage _imageStorage;
        private readonly INumberGeneratorService _numberGeneratorService;
        private readonly IEraseSettings _eraseSettings;

        public EraseManager(IProcessingManager processingManager, IImageStorage imageStorage,
            INumberGeneratorService numberGeneratorService, IEraseSettings eraseSettings)
        {
            _processingManager = processingManager ?? throw new ArgumentNullException(nameof(processingManager));
            _imageStorage = imageStorage ?? throw new ArgumentNullException(nameof(imageStorage));
            _numberGeneratorService = numberGeneratorService ?? throw new ArgumentNullException(nameof(numberGeneratorService));
            _eraseSettings = eraseSettings;
        }
    }
}
