/*
 * Looks up the virtual copies of one image through DBContext.GetVirtualCopiesForImage and returns
 * that call's list unchanged to the operation's caller.
 */
using DBCoreWinWrapper;
using System.Collections.Generic;

namespace Luminar.DAM.Core.Operations.Images
{
    public class GetVirtualCopiesForImageOperation : DBOperation<List<IDBImageWrapper>>
    {
        private readonly IDBImageWrapper _image;

        public GetVirtualCopiesForImageOperation(IDBImageWrapper image)
        {
            _image = image;
        }

        public override List<IDBImageWrapper> Execute(DBContext context)
        {
            return context.GetVirtualCopiesForImage(_image);
        }
    }
}
