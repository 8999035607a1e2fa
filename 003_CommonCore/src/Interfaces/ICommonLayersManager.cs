/*
 * Declares the operations on a document's layers, filters and effects that every layers manager
 * shares. Each operation takes the IImageDocument to act on and addresses layers and filters by
 * uint ids.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using Common.Core.DataModels.Parameters;
using Common.Core.Interfaces.Filters;
using MiplWrapper;

namespace Common.Core.Interfaces
{
    /// <summary>
    /// What every layers manager does to a document's layers, filters and effects; the full editor's and the simple one's alike.
    /// </summary>
    public interface ICommonLayersManager
    {
        void SetLayerName(IImageDocument document, uint layerID, string name);

        /// <summary>
        /// Takes an optional IFilterDTO from history besides the filter name, and returns the added
        /// filter.
        /// </summary>
        IFilterDTO AddFilter(IImageDocument document, uint layerID, string filterName, IFilterDTO historyFilter = null);

        /// <summary>
        /// The two overloads set an effect either from a plain value or from an effect kept in
        /// history, and both report the result as a bool.
        /// </summary>
        bool SetEffectParameter(IImageDocument document, IEffectDTO effect, double value);

        bool SetEffectParameter(IImageDocument document, IEffectDTO effect, IEffectDTO historyEffect);

        /// <summary>
        /// Moves name the id of the item being moved over, the same pair that the UI controller's
        /// moved events carry.
        /// </summary>
        void MoveFilter(IImageDocument document, uint layerID, uint filterID, uint moveOverFilterID);

        void SetMask(IImageDocument document, ILayout layout, List<byte> mask);

        void SetFilterEnabled(IImageDocument document, uint layerID, uint filterID, bool isEnable);

        void RemoveLayer(IImageDocument document, uint layerID);

        /// <summary>
        /// Only removal of a filter, optional data, filter group updates and adding layers take a
        /// CancellationToken.
        /// </summary>
        void RemoveFilter(IImageDocument document, uint layerID, uint filterID, CancellationToken cancellationToken);

        void SetFiltersAmount(IImageDocument document, ILayer target, double newAmount);

        void SetFilterBlendMode(IImageDocument document, uint layerID, uint filterID, MiplBlendMode blendMode);

        void SetFilterOpacity(IImageDocument document, uint layerID, uint filterID, double opacity);

        void SetParameterOptionalDataInfo(IImageDocument document, IEffectDTO effect, object optionalDataInfo);

        void SetParameterOptionalData(IImageDocument document, IEffectDTO effect, object optionalData, CancellationToken cancellationToken);

        void SetCurrentLayer(IImageDocument document, uint layerID);

        /// <summary>
        /// id defaults to null; a value can be passed to set the id of the new adjustment layer.
        /// </summary>
        ILayer AddAdjustmentLayerAfterLayer(IImageDocument document, uint afterLayerID, CancellationToken cancellationToken, uint? id = null);

        ILayer AddImageLayerAfterLayer(IImageDocument document, AddImageLayerParameters parameters, CancellationToken cancellationToken);

        void MoveLayer(IImageDocument document, uint layerID, uint moveOverLayerID);

        void SetLayerOpacity(IImageDocument document, uint layerID, double opacity);

        void SetLayerBlendMode(IImageDocument document, uint layerID, MiplBlendMode blendMode);

        void SetTransformMatrixFromDocument(IImageDocument document, SetTransformMatrixParameters parameters);

        /// <summary>
        /// Receives the canvas size from before the change, as a System.Drawing Size.
        /// </summary>
        void ChangeCanvasSize(IImageDocument document, Size oldCanvasSize);

        void UpdateFilterGroup(IImageDocument document, uint layerID, IFiltersGroupDTO presetData, CancellationToken cancellationToken);
    }
}
