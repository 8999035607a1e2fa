/*
 * Replaces the state lists of many images with just their current state, in one
 * DBContext.SetImagesStates call. The map from database image to states is built in the
 * constructor, so it reflects the models at that moment.
 */
using DBCoreWinWrapper;
using Luminar.DAM.Core.Models;
using System.Collections.Generic;
using Common.Infrastructure.Extensions;

namespace Luminar.DAM.Core.Operations.States
{
    internal class SetImagesCurrentStateOperation : DBOperation<bool>
    {
        internal Dictionary<IDBImageWrapper, IEnumerable<IDBImageStateWrapper>> ImagesStates { get; }


        internal SetImagesCurrentStateOperation(IEnumerable<IDAMImageModel> images)
        {
            ImagesStates = new Dictionary<IDBImageWrapper, IEnumerable<IDBImageStateWrapper>>();
            // Dictionary.Add throws ArgumentException if two models share the same DBImage, and
            // ArgumentNullException if DBImage is null.
            foreach (var image in images)
            {
                List<IDBImageStateWrapper> states = new List<IDBImageStateWrapper>();
                // An image with no current state maps to an empty list rather than being left out.
                // For example, one image with a state and one without give lists of lengths 1 and
                // 0.
                if (image.CurrentState != null)
                {
                    states.Add(image.CurrentState);
                }
                ImagesStates.Add(image.DBImage, states);
            }
        }

        public override bool Execute(DBContext operationManager)
        {
            operationManager.SetImagesStates(ImagesStates);
            return true;
        }
    }
}
