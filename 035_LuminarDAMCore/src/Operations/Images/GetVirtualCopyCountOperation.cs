/*
 * Returns the virtual copy count that DBContext.GetVirtualCopyCount reports for the image given to
 * the constructor.
 */
using DBCoreWinWrapper;

namespace Luminar.DAM.Core.Operations.Images
{
    public class GetVirtualCopyCountOperation : DBOperation<int>
    {
        private readonly IDBImageWrapper _image;

        public GetVirtualCopyCountOperation(IDBImageWrapper image)
        {
            _image = image;
        }

        public override int Execute(DBContext context)
        {
            return context.GetVirtualCopyCount(_image);
        }
    }
}
