/*
 * Flips a list of image models vertically or horizontally, or rotates them right or left, with
 * each operation running as one async task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Luminar.DAM.Core.Models;

namespace Luminar.DAM.Core.Interfaces.Managers
{
    public interface IFlipRotateImageManager
    {
        Task FlipVertical(IList<IDAMImageModel> imageModel);

        Task FlipHorizontal(IList<IDAMImageModel> imageModel);

        Task RotateRight(IList<IDAMImageModel> imageModel);

        Task RotateLeft(IList<IDAMImageModel> imageModel);
    }
}
