/*
 * Contract for one layer: it creates edits from a ToolDescription, keeps a current edit whose
 * effect parameters can be set and read, and stores edits, edit collections and layer properties
 * as string ids to restore later. It also holds a transform, opacity, blend mode and scale mode,
 * and offers flips and an erase mode. Long operations report through events carrying a
 * ProcessingType and ProcessingStatusEnum, and the erase requests report an ImageInpaintStatuses.
 * The layer is IDisposable and has a string Id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.ImageProcessing.Base.Edits;
using Common.ImageProcessing.Base.Parameters;
using Common.ImageProcessing.Primitives;

namespace Common.ImageProcessing.Base;

public interface ILayer : IDisposable, IIdentifierItem
{
    event Action<ProcessingType, ProcessingStatusEnum, string?>? ToolProcessingStatusChanged;

    event Action<ProcessingType, ProcessingStatusEnum>? SetEditStatusChanged;

    event Action<ImageInpaintStatuses> EraseWiresRequested;

    event Action<ImageInpaintStatuses> EraseDustRequested;

    event Action<ImageInpaintStatuses> EraseMaskedRequested;

    event Action<Dictionary<string, List<IParameter>>>? AutoDevelopObtained;

    bool IsMonochrome { get; }

    IntSize GetSize();

    void Disable();

    void Enable();

    void Remove();

    IEdit CreateEdit(ToolDescription toolDescription);

    void RemoveInactiveEdits();

    void RemoveCurrentEdit();

    void ResetCurrentEdit();

    string StoreCurrentEdit();

    void ResetEditCollection();

    void RestoreEditCollection(string editCollectionId);

    string StoreEditCollection();

    /// <summary>
    /// This is the only asynchronous member: it returns Task&lt;bool&gt;, so callers must await it
    /// before relying on the restored edit.
    /// </summary>
    Task<bool> RestoreCurrentEditAsync(string editId);

    void ResurrectAndApplyEdit(string editId);

    void EnableCurrentEdit();

    void DisableCurrentEdit();

    IReadOnlyCollection<IEdit> GetEdits();

    void SetTransform(MatrixData matrixData);

    /// <summary>
    /// GetTransform may return null while GetDefaultTransform is non-nullable, so callers can fall
    /// back to the default.
    /// </summary>
    MatrixData? GetTransform();

    MatrixData GetDefaultTransform();

    void SetOpacity(float opacity);

    float GetOpacity();

    void SetBlendMode(IMiplBlendMode miplBlendMode);

    IMiplBlendMode GetBlendMode();

    void ResetLayerProperties();

    string StoreLayerProperties();

    void RestoreLayerProperties(string storedLayerPropertiesId);

    bool HasDefaultProperties();

    void SetAutoScale(ScaleMode scaleMode);

    ScaleMode GetOriginalScaleMode();

    void SetCurrentEditEffectParameter(string? effectName, string? paramName, float value, object? optionalData);

    /// <summary>
    /// The batch form takes tuples of effect name, parameter name and value, with no optional data.
    /// </summary>
    void SetCurrentEditEffectParameters(List<Tuple<string, string, float>> parameters);

    void SetCurrentEdit(string editId);

    Dictionary<string, List<IParameter>> GetParametersForCurrentEdit();

    Dictionary<string, List<IParameter>> GetEditParameters(string editId);

    void ObtainAutoDevelopParameters();

    IEdit? GetCurrentEdit();

    bool GetCurrentEditHasMask();

    bool GetCurrentEditHasDefaultParameters();

    bool GetEditHasDefaultParameters(string editId);

    void FlipHorizontally();

    void FlipVertically();

    void BeginEraseModeOnLayer();

    void EraseWires();

    void EraseDust();

    void EraseMasked();

    void RestoreMasked();

    void FinishEraseMode();
}
