/*
 * Returns the image state count from DBContext.GetStatesCount.
 */
namespace Luminar.DAM.Core.Operations.States
{
    internal class GetStatesCountOperation : DBOperation<int>
    {
        public override int Execute(DBContext context)
        {
            return context.GetStatesCount();
        }
    }
}
