/*
 * Sets each image's current state as its state list, for many images, in one batch call.
 */
using DBCoreWinWrapper;
using Luminar.DAM.Core.Models;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Common.Infrastructure.Extensions;

namespace Luminar.DAM.Core.Operations.States
{
    internal class SetBatchImagesStatesOperation : DBOperation<bool>
    {
        internal List<SetImageStatesDTO> ImagesStates { get; }

        /// <summary>
        /// Reads each image's DBImage and CurrentState now, at construction, not when Execute runs,
        /// so later changes to the models are not picked up. Each DTO gets a one-item list holding
        /// CurrentState.
        /// </summary>
        internal SetBatchImagesStatesOperation(IEnumerable<IDAMImageModel> images)
        {
            ImagesStates = new List<SetImageStatesDTO>();
            foreach (var image in images)
            {
                ImagesStates.Add(new SetImageStatesDTO(image.DBImage, image.CurrentState.ToSingleItemList(), 0));
            }
        }

        public override bool Execute(DBContext operationManager)
        {
            operationManager.SetImagesStatesWithCurrent(ImagesStates);
            return true;
        }
    }
}
