using System;
using System.Collections.Generic;
using Common.ImageProcessing.Base.Parameters;

namespace Common.Infrastructure.ImageProcessing.Layers
{
    /// <summary>
    /// A layer of the image composer.
    /// </summary>
    public interface ILayerModel
    {
        string Id { get; }

        bool IsMonochrome { get; }

        /// <summary>
        /// True while a change of a tool's values is being rendered.
        /// </summary>
        bool EffectRenderInProgress { get; }

        /// <summary>
        /// Raised with the layer's id when a value's render has finished.
        /// </summary>
        event Action<string> ParamRenderFinished;

        /// <summary>
        /// Raised with the layer's id, the edit's id and the values obtained for it.
        /// </summary>
        event Action<string, string, Dictionary<string, List<IParameter>>> AutoDevelopObtained;

        /// <summary>
        /// Stores the state of the current edit and gives its id.
        /// </summary>
        string StoreCurrentEdit();

        /// <summary>
        /// Asks for automatic develop values; they come with AutoDevelopObtained.
        /// </summary>
        void ObtainAutoDevelopParameters();

        /// <summary>
        /// The values of the current edit, by effect name.
        /// </summary>
        Dictionary<string, List<IParameter>> GetParametersForCurrentEdit();

        /// <summary>
        /// Tells the layer's edits' listeners that its edits changed.
        /// </summary>
        void RaiseEditsChanged();
    }
}
