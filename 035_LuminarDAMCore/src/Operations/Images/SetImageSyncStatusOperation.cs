/*
 * Writes an integer sync status onto one image. Execute returns true whenever the call returns
 * normally, so the result carries no success flag; exceptions propagate instead.
 */
using DBCoreWinWrapper;

namespace Luminar.DAM.Core.Operations.Images
{
    internal class SetImageSyncStatusOperation : DBOperation<bool>
    {
        internal IDBImageWrapper Image { get; }
        internal int Value { get; }

        internal SetImageSyncStatusOperation(IDBImageWrapper image, int value)
        {
            Image = image;
            Value = value;
        }

        public override bool Execute(DBContext operationManager)
        {
            operationManager.SetImageSyncStatus(Image, Value);
            return true;
        }
    }
}
