/*
 * Two operations that check or set the high-quality flag of a preview by its id.
 */
namespace Luminar.DAM.Core.Operations.Previews
{
    internal class HasHighQualityPreviewOperation : DBOperation<bool>
    {
        private readonly string _previewId;

        public HasHighQualityPreviewOperation(string previewId)
        {
            _previewId = previewId;
        }

        /// <summary>
        /// Yields false rather than throwing when manager is null.
        /// </summary>
        public override bool Execute(DBContext manager)
        {
            return manager?.HasHighQualityPreview(_previewId) ?? false;
        }
    }

    internal class UpdatePreviewHighQualityOperation : DBOperation<bool>
    {
        private readonly string _previewId;

        public UpdatePreviewHighQualityOperation(string previewId)
        {
            _previewId = previewId;
        }

        /// <summary>
        /// As with the check above, a null manager gives false, and otherwise the result of
        /// UpdatePreviewHighQuality is returned as is.
        /// </summary>
        public override bool Execute(DBContext manager)
        {
            return manager?.UpdatePreviewHighQuality(_previewId) ?? false;
        }
    }
}
