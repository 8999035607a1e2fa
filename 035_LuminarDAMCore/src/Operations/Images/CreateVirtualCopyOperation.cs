/*
 * Creates virtual copies of the given images in one call to DBContext.CreateVirtualsCopies and
 * returns the list of images that call produces.
 */
using System.Collections.Generic;
using DBCoreWinWrapper;

namespace Luminar.DAM.Core.Operations.Images
{
    public class CreateVirtualCopyOperation : DBOperation<List<IDBImageWrapper>>
    {
        private readonly List<IDBImageWrapper> _images;

        public CreateVirtualCopyOperation(List<IDBImageWrapper> images)
        {
            _images = images;
        }

        public override List<IDBImageWrapper> Execute(DBContext context)
        {
            return context.CreateVirtualsCopies(_images);
        }
    }
}
