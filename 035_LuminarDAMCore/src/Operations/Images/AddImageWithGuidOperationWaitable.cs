/*
 * Adds one image under a caller-chosen guid, then writes its Exiv attributes to the image that the
 * add call returned, so the two calls must run in this order.
 */
using DBCoreWinWrapper;

namespace Luminar.DAM.Core.Operations.Images
{
    internal class AddImageWithGuidOperationWaitable : DBOperation<IDBImageWrapper>
    {
        public AddNewImageArgs Args { get; }
        public string Guid { get; }

        public AddImageWithGuidOperationWaitable(string guid, AddNewImageArgs args)
        {
            Args = args;
            Guid = guid;
        }

        /// <summary>
        /// When manager is null, both calls are skipped, including reading Args.ExivAttributes, and
        /// null is returned.
        /// </summary>
        public override IDBImageWrapper Execute(DBContext manager)
        {
            var img = manager?.AddImage(Guid, Args);
            manager?.SetImageExivAttributes(img, Args.ExivAttributes);

            return img;
        }
    }
}
