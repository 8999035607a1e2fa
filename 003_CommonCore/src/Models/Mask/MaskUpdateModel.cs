using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Common.Core.DataModels.Parameters;
using Common.Core.Interfaces;
using Common.Core.Operations;

namespace Common.Core.Models.Mask
{
    /// <summary>
    /// Renders a layout's mask again on the document's main processing: its preview, and for a full update its packed data, go to the callback.
    /// </summary>
    public class MaskUpdateModel
    {
        private readonly IImageDocument _document;
        private readonly MaskUpdateParameters _parameters;
        private readonly Action<IImageDocument, MaskUpdateParameters, BitmapSource, List<byte>> _maskChanged;

        public MaskUpdateModel(IImageDocument document, MaskUpdateParameters parameters,
            Action<IImageDocument, MaskUpdateParameters, BitmapSource, List<byte>> maskChanged)
        {
            _document = document ?? throw new ArgumentNullException(nameof(document));
            _parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
            _maskChanged = maskChanged;
        }

        /// <summary>
        /// Queues the render; the callback runs when the mask has been read.
        /// </summary>
        public Task Update()
        {
            var layoutID = _parameters.Layout.ID;
            var flipRotateInfo = _document.ImageStorage.FlipRotateInfo;
            var readMask = !_parameters.IsUpdateOnlyPreview;
            return _parameters.ProcessingManager.EnqueueOperationMainAsync(new PauseOperation<(BitmapSource Preview, List<byte> Mask)>(processing =>
                    (processing.GetMaskThumbnail(layoutID, flipRotateInfo), readMask ? processing.GetMask(layoutID) : null)))
                .ContinueWith(task =>
                {
                    if (task.Status == TaskStatus.RanToCompletion)
                    {
                        _maskChanged?.Invoke(_document, _parameters, task.Result.Preview, task.Result.Mask);
                    }
                }, TaskScheduler.Default);
        }
    }
}
