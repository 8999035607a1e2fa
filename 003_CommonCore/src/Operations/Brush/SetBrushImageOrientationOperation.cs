/*
 * Operation that hands the image orientation captured at construction to the processing manager's
 * SetBrushImageOrientation; a null manager skips the call.
 */
using Common.Core.Interfaces;
using MiplWrapper;


namespace Common.Core.Operations.Brush
{
    internal class SetBrushImageOrientationOperation : ProcessingOperation
    {
        #region properties 

        /// <summary>
        /// An enum value, so later changes by the caller cannot alter it.
        /// </summary>
        ImageOrientationEnum ImageOrientation { get; set; }

        #endregion

        #region constructor

        public SetBrushImageOrientationOperation(ImageOrientationEnum imageOrientation)
        {
            ImageOrientation = imageOrientation;
        }

        #endregion

        #region public 

        public override void Execute(IProcessingExtended processingManager)
        {
            processingManager?.SetBrushImageOrientation(ImageOrientation);
        }

        #endregion
    }
}
