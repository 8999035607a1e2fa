/*
 * Creates database resources from the given Resource models in one DBContext.CreateResources call
 * and returns the created wrappers.
 */
using DBCoreWinWrapper;
using System.Collections.Generic;

namespace Luminar.DAM.Core.Operations.Resources
{
    internal class CreateResourcesWithCloudInfoOperation : DBOperation<List<DBResourceWrapper>>
    {
        /// <summary>
        /// The sequence is kept as passed, so a lazy enumerable is only enumerated when Execute
        /// runs.
        /// </summary>
        internal IEnumerable<Resource> Resources { get; }

        public CreateResourcesWithCloudInfoOperation(IEnumerable<Resource> resources)
        {
            Resources = resources;
        }

        public override List<DBResourceWrapper> Execute(DBContext operationManager)
        {
            return operationManager.CreateResources(Resources);
        }
    }
}
