/*
 * Returns the resource count from DBContext.GetResourcesCount.
 */
namespace Luminar.DAM.Core.Operations.Resources
{
    internal class GetResourcesCountOperation : DBOperation<int>
    {
        public override int Execute(DBContext context)
        {
            return context.GetResourcesCount();
        }
    }
}
