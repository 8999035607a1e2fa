using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Infrastructure.Enums.FlipRotate;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Models.FlipRotate;
using DBCoreWinWrapper;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.EventArgs;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Models;
using MiplWrapper;

namespace Luminar.DAM.Core.Managers
{
    /// <summary>
    /// Turns and mirrors catalogue images without opening them: each image gets a copy of its
    /// current state with the new orientation, as a new state, made current and written to the
    /// catalogue (as a pasted edit is). The flips come after the turn, as in the editor.
    /// </summary>
    public class FlipRotateImageManager : IFlipRotateImageManager
    {
        private readonly MainContainer _mainContainer;

        public FlipRotateImageManager(MainContainer mainContainer)
        {
            _mainContainer = mainContainer;
        }

        public Task FlipVertical(IList<IDAMImageModel> imageModel) =>
            SetOrientationAsync(imageModel, info => new FlipRotateInfo(info.Angle, !info.FlipVertical, info.FlipHorizontal));

        public Task FlipHorizontal(IList<IDAMImageModel> imageModel) =>
            SetOrientationAsync(imageModel, info => new FlipRotateInfo(info.Angle, info.FlipVertical, !info.FlipHorizontal));

        public Task RotateRight(IList<IDAMImageModel> imageModel) => SetOrientationAsync(imageModel, info => Rotate(info, 1));

        public Task RotateLeft(IList<IDAMImageModel> imageModel) => SetOrientationAsync(imageModel, info => Rotate(info, -1));

        /// <summary>
        /// After a single flip the turn of the image as shown is the other way round.
        /// </summary>
        private static FlipRotateInfo Rotate(FlipRotateInfo info, int quarterTurns)
        {
            if (info.FlipHorizontal != info.FlipVertical)
            {
                quarterTurns = -quarterTurns;
            }

            var angle = (RotationAngle)(((int)info.Angle + quarterTurns + 4) % 4);
            return new FlipRotateInfo(angle, info.FlipVertical, info.FlipHorizontal);
        }

        /// <summary>
        /// An image with no state yet is left as it is.
        /// </summary>
        private async Task SetOrientationAsync(IList<IDAMImageModel> images, Func<FlipRotateInfo, FlipRotateInfo> change)
        {
            var dbManager = _mainContainer.Current?.DBManager;
            if (dbManager == null || images == null)
            {
                return;
            }

            foreach (var image in images.Where(x => x != null).ToList())
            {
                var source = image.CurrentState ?? image.States?.FirstOrDefault();
                if (source == null)
                {
                    continue;
                }

                var orientation = change(new FlipRotateInfo((ImageOrientationEnum)source.ImageOrientation)).GetImageOrientation();
                var state = await dbManager.CreateImageStateAsync(source.Name, source.Data, source.Hash, Guid.NewGuid().ToString(),
                    false, source.StateVersion, source.CropInfo, (long)orientation, null).ConfigureAwait(false);
                image.AddStates(state.ToSingleItemList());
                image.SetCurrentState(new ImageStateArgs(state, false, true));
                await dbManager.SetImageStatesAsync(image, image.States, image.States.Count - 1).ConfigureAwait(false);
            }
        }
    }
}
