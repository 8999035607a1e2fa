/*
 * Writes Exiv attributes for many images with one DBContext call and returns true when it returns.
 */
using DBCoreWinWrapper;
using System.Collections.Generic;

namespace Luminar.DAM.Core.Operations
{
    internal class SetImagesExivAttributesOperation : DBOperation<bool>
    {
        /// <summary>
        /// Kept as passed, so a lazy sequence is enumerated only during Execute.
        /// </summary>
        public IEnumerable<SetImageExivDTO> ImageExifs { get; }


        public SetImagesExivAttributesOperation(IEnumerable<SetImageExivDTO> imageExifs)
        {
            ImageExifs = imageExifs;
        }

        public override bool Execute(DBContext operationManager)
        {
            operationManager.SetImageExivAttributes(ImageExifs);
            return true;
        }
    }
}
