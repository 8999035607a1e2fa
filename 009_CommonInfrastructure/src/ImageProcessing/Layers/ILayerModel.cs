using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.ImageProcessing.Base.Edits;
using Common.ImageProcessing.Base.Parameters;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ImageProcessing.Layers.Edits;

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
        /// Whether the layer has a mask of its own, and whether its current edit has one.
        /// </summary>
        bool HasMask { get; }

        bool GetCurrentEditHasMask();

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
        /// Raised with the layer's edits when they change; the others when an edit is removed,
        /// reset or brought back, or the edit collection changes.
        /// </summary>
        event Action<IEnumerable<IEditModel>> EditsChanged;

        event Action EditCollectionChanged;

        event Action EditRemoved;

        event Action EditReseted;

        event Action EditResurrect;

        LayerInfo LayerInfo { get; }

        bool GetEditHasDefaultParameters(string editId);

        bool GetCurrentEditHasDefaultParameters();

        /// <summary>
        /// The values of the edit, by effect name.
        /// </summary>
        Dictionary<string, List<IParameter>> GetEditParameters(string editId);

        void EnableCurrentEdit();

        void DisableCurrentEdit();

        /// <summary>
        /// Erases what the mask covers, the wires or the dust; RestoreMasked brings the masked part back.
        /// </summary>
        void EraseMasked();

        void EraseWires();

        void EraseDust();

        void RestoreMasked();

        /// <summary>
        /// The erase tool's mode on the layer, from its opening to its end.
        /// </summary>
        void BeginEraseModeOnLayer();

        void FinishEraseMode();

        /// <summary>
        /// Whether an erase of the masked part, the dust or the wires is under way.
        /// </summary>
        bool IsErasing { get; }

        bool IsDustRemoving { get; }

        bool IsWiresRemoving { get; }

        /// <summary>
        /// The layer's properties: whether it is shown, its mask, blend mode and opacity, stored
        /// and restored as one, and reset.
        /// </summary>
        bool IsEnabled { get; }

        void SetHasMask(bool hasMask);

        IMiplBlendMode GetBlendMode();

        float GetOpacity();

        void SetOpacity(float opacity);

        string StoreLayerProperties();

        void RestoreLayerProperties(string storedLayerPropertiesId);

        void ResetLayerProperties();

        /// <summary>
        /// Raised with the status and the layer's id when the wires, the dust or the masked part
        /// have been erased.
        /// </summary>
        event Action<ImageInpaintStatuses, string> EraseWiresRequested;

        event Action<ImageInpaintStatuses, string> EraseDustRequested;

        event Action<ImageInpaintStatuses, string> EraseMaskedRequested;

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

        bool IsBaseLayer { get; }

        bool IsRawMode { get; }

        IntSize GetSize();

        void Enable();

        void Disable();

        bool HasDefaultProperties();

        IEditModel[] GetEdits();

        IEditModel CreateEdit(ToolDescription toolDescription);

        IEditModel GetCurrentEdit();

        void SetCurrentEdit(IEditModel edit);

        void RemoveCurrentEdit();

        void ResetCurrentEdit(bool raiseEvents);

        Task<bool> RestoreCurrentEditAsync(string editId);

        void ResurrectAndApplyEdit(string editId);

        void SetEffectParameter(string effectName, string paramName, float newValue, object optionalData);

        void SetEffectParameters(List<Tuple<string, string, float>> parameters);

        /// <summary>
        /// Whether the layer's edits were discarded: its current edit is of no tool while edits
        /// remain, so a new edit starts a new collection.
        /// </summary>
        bool IsDiscardedEdits();

        string StoreEditCollection();

        void ResetEditCollection();

        void RestoreEditCollection(string editCollectionId);

        void ResetEdits();

        void FlipHorizontally();

        void FlipVertically();

        void SetBlendMode(IMiplBlendMode miplBlendMode);

        /// <summary>
        /// Raised when the layer is reset (the layer model's TransformChanged tells its new placement).
        /// </summary>
        event Action Reset;

        /// <summary>
        /// The layer's placement over the image, and the one it has before it is moved.
        /// </summary>
        MatrixData GetTransform();

        MatrixData GetDefaultTransform();

        /// <summary>
        /// Places the layer; raises no TransformChanged, which the layer's RaiseTransformChanged does.
        /// </summary>
        void SetTransform(MatrixData matrixData);

        void SetAutoScale(ScaleMode scaleMode);

        ScaleMode GetOriginalScaleMode();

        /// <summary>
        /// The layer's image file, and that file's name.
        /// </summary>
        string Path { get; }

        string GetLayerFileName();
    }
}
