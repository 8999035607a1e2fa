/*
 * Exposes the selected image model, accepts notices that the selected image has changed, and
 * requests a preview asynchronously with a LuminarContainer.
 */
using System.Threading.Tasks;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.Models;

namespace Luminar.DAM.Core.Interfaces
{
    public interface IPreviewImageModel
    {
        IDAMImageModel SelectedModel { get; }

        void OnSelectedImageModelChanged(SelectedImageChangedParameters imageChangedParameters);

        Task RequestPreviewAsync(LuminarContainer luminarContainer);
    }
}
