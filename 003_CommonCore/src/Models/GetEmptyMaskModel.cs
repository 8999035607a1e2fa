/*
 * Asks the processing manager, through its zoom queue, for the mask-emptiness parameters of one
 * layer, and returns the task that completes with them.
 */
using Common.Core.Interfaces;
using Common.Core.Operations;
using MiplWrapper;
using System.Threading.Tasks;


namespace Common.Core.Models
{
    public class GetEmptyMaskModel
    {
        public Task<MiplMaskEmptyParameters> MaskGetIsEmptyAsync(IProcessingManager processingManager, uint idLayer)
        {
            return GetIsMaskEmptyAsync(processingManager, idLayer);
        }

        static Task<MiplMaskEmptyParameters> GetIsMaskEmptyAsync(IProcessingManager processingManager, uint idLayer)
        {
            // The lambda captures idLayer and runs only when the manager executes the queued
            // operation.
            var emptyMaskOperation = new PauseOperation<MiplMaskEmptyParameters>(processing =>
            {
                return processing.GetMaskEmptyParameters(idLayer);
            });

            return processingManager.EnqueueOperationZoomAsync<MiplMaskEmptyParameters>(emptyMaskOperation);
        }


    }
}
