using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Models;

namespace Luminar.DAM.Core.DataModels
{
    /// <summary>
    /// The image made current in the gallery (null: none) and the catalogue container it
    /// belongs to.
    /// </summary>
    public class SelectedImageChangedParameters
    {
        public SelectedImageChangedParameters(IDAMImageModel selectedModel, LuminarContainer luminarContainer)
        {
            SelectedModel = selectedModel;
            LuminarContainer = luminarContainer;
        }

        public IDAMImageModel SelectedModel { get; }

        public LuminarContainer LuminarContainer { get; }
    }
}
