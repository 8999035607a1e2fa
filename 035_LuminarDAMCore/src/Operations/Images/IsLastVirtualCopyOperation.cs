using DBCoreWinWrapper;

namespace Luminar.DAM.Core.Operations.Images
{
    /// <summary>
    /// Whether the image is a virtual copy that no original or other copy is left beside.
    /// </summary>
    public class IsLastVirtualCopyOperation : DBOperation<bool>
    {
        private readonly IDBImageWrapper _image;

        public IsLastVirtualCopyOperation(IDBImageWrapper image)
        {
            _image = image;
        }

        public override bool Execute(DBContext context)
        {
            return context.IsLastVirtualCopy(_image);
        }
    }
}
