/*
 * Wraps an ILayer for the UI. It forwards edit, transform, opacity, blend and erase calls to the
 * layer, caches the layer's edits as EditModel wrappers, and re-raises layer callbacks as its own
 * events tagged with this layer's Id. Operations that can change the edit list clear the cache,
 * and RaiseEditsChanged rebuilds it before notifying. The erase flags are set when an erase call
 * starts and cleared when the matching request event comes back from the layer. Processing status
 * callbacks drive EffectRenderInProgress and are also passed to the status reporter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using Common.ImageProcessing.Base;
using Common.ImageProcessing.Base.Edits;
using Common.ImageProcessing.Base.Parameters;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.ImageProcessing.Layers.Edits;
using Common.Infrastructure.Interfaces;
using ProcessingStatusEnum = Common.ImageProcessing.Primitives.ProcessingStatusEnum;

namespace Luminar5.Core.Layers;

public class LayerModel : ILayerModel
{
    private readonly IProcessingStatusReporter _processingStatusReporter;
    private readonly ILayer _layer;

    /// <summary>
    /// Null means stale; GetEdits rebuilds it lazily from the layer.
    /// </summary>
    private IEditModel[] _editsCache;
    /// <summary>
    /// The current edit's id at the time ObtainAutoDevelopParameters was called, so the later
    /// AutoDevelopObtained callback can say which edit the parameters belong to. Each call
    /// overwrites it.
    /// </summary>
    private string _autoDevelopEditID;

    public bool IsEnabled { get; private set; }

    public string Id => _layer.Id;

    public string Path { get; }

    public bool HasMask { get; private set; }
    
    public bool IsBaseLayer { get; private set; }
    
    public bool EffectRenderInProgress { get; private set; }

    public bool IsErasing { get; private set; }

    public bool IsDustRemoving { get; private set; }

    public bool IsWiresRemoving { get; private set; }

    public bool IsRawMode => GetIsRawMode();

    /// <summary>
    /// A new instance on every read, always of file type with the flag false.
    /// </summary>
    public LayerInfo LayerInfo => new(LayerTypeEnum.File, false);

    public bool IsMonochrome => _layer.IsMonochrome;

    public event Action<IEnumerable<IEditModel>> EditsChanged;
    public event Action EditCollectionChanged;

    public event Action EditRemoved;
    public event Action EditReseted;

    public event Action Removed;
    public event Action Reset;

    public event Action<Matrix?> TransformChanged;

    public event Action EditResurrect;

    public event Action<string> ParamRenderFinished;

    public event Action<ImageInpaintStatuses, string> EraseWiresRequested;
    public event Action<ImageInpaintStatuses, string> EraseDustRequested;
    public event Action<ImageInpaintStatuses, string> EraseMaskedRequested;
    public event Action<string, string, Dictionary<string, List<IParameter>>> AutoDevelopObtained;

    /// <summary>
    /// A layer built this way starts enabled, with HasMask and IsBaseLayer false.
    /// </summary>
    public LayerModel(ILayer layer, string path, IProcessingStatusReporter processingStatusReporter)
    {
        _layer = layer;
        _processingStatusReporter = processingStatusReporter;
        _layer.ToolProcessingStatusChanged += OnToolProcessingStatusChanged;
        _layer.SetEditStatusChanged += OnSetEditStatusChanged;

        _layer.EraseWiresRequested += OnEraseWiresRequested;
        _layer.EraseDustRequested += OnEraseDustRequested;
        _layer.EraseMaskedRequested += OnEraseMaskedRequested;
        _layer.AutoDevelopObtained += OnAutoDevelopObtained;

        IsEnabled = true;
        Path = path;
    }

    private void OnAutoDevelopObtained(Dictionary<string, List<IParameter>> dictionary)
    {
        // Reports the edit id recorded when the request was made, not whichever edit is current
        // when the result arrives.
        AutoDevelopObtained?.Invoke(Id, _autoDevelopEditID, dictionary);
    }

    /// <summary>
    /// Unlike the other constructor, the enabled state, path, mask and base-layer flags come from
    /// the stored info.
    /// </summary>
    public LayerModel(ExtendedLayerInfo extendedLayerInfo, IProcessingStatusReporter processingStatusReporter)
    {
        _layer = extendedLayerInfo.Layer;
        _processingStatusReporter = processingStatusReporter;
        _layer.ToolProcessingStatusChanged += OnToolProcessingStatusChanged;
        _layer.SetEditStatusChanged += OnSetEditStatusChanged;

        _layer.EraseWiresRequested += OnEraseWiresRequested;
        _layer.EraseDustRequested += OnEraseDustRequested;
        _layer.EraseMaskedRequested += OnEraseMaskedRequested;
        _layer.AutoDevelopObtained += OnAutoDevelopObtained;

        IsEnabled = extendedLayerInfo.IsEnable;
        Path = extendedLayerInfo.ImagePath;
        HasMask = extendedLayerInfo.HasMask;
        IsBaseLayer = extendedLayerInfo.IsBaseLayer;
    }

    public IEditModel[] GetEdits()
    {
        // Returns the cached array itself, so callers share it. If the layer returns null, the
        // cache stays null and the layer is queried again on the next call.
        return _editsCache ??= _layer.GetEdits()?.Select(x => new EditModel(x)).ToArray();
    }

    public IEditModel CreateEdit(ToolDescription toolDescription)
    {
        IEdit edit = _layer.CreateEdit(toolDescription);
        // Cleared so RaiseEditsChanged and later reads include the new edit.
        _editsCache = null;
        RaiseEditsChanged();
        return new EditModel(edit);
    }

    public void RemoveInactiveEdits()
    {
        _editsCache = null;
        _layer.RemoveInactiveEdits();
        RaiseEditsChanged();
    }

    public string GetLayerFileName()
    {
        return System.IO.Path.GetFileName(Path);
    }

    public void Enable()
    {
        IsEnabled = true;
        _layer.Enable();
    }

    public void Disable()
    {
        // Drops every EditsChanged subscriber. Enable does not restore them, so listeners must
        // subscribe again after re-enabling.
        EditsChanged = null;
        IsEnabled = false;
        _layer.Disable();
    }

    public void FlipHorizontally()
    {
        _layer.FlipHorizontally();
        // Passes null rather than a matrix. RaiseTransformChanged and RestoreLayerProperties pass
        // an actual transform.
        TransformChanged?.Invoke(null);
    }

    public void FlipVertically()
    {
        _layer.FlipVertically();
        TransformChanged?.Invoke(null);
    }

    public void SetTransform(MatrixData matrixData)
    {
        _layer.SetTransform(matrixData);
    }

    public void RaiseTransformChanged(Matrix transform)
    {
        TransformChanged?.Invoke(transform);
    }

    public void SetEffectParameter(string effectName, string paramName, float newValue, object optionalData)
    {
        _editsCache = null;
        _layer.SetCurrentEditEffectParameter(effectName, paramName, newValue, optionalData);
        RaiseEditsChanged();
    }

    public void SetEffectParameters(List<Tuple<string, string, float>> parameters)
    {
        _editsCache = null;
        _layer.SetCurrentEditEffectParameters(parameters);
        RaiseEditsChanged();
    }

    public IEditModel GetCurrentEdit()
    {
        return new EditModel(_layer.GetCurrentEdit());
    }

    public bool IsDiscardedEdits()
    {
        IEditModel editModel = GetCurrentEdit();
        // True only when the current edit has FilterType.None and the layer holds at least one
        // edit. A null current edit also fails the pattern and returns false.
        if (editModel is not { FilterType: FilterType.None } || !IsLayerConsistEdits())
        {
            return false;
        }

        return true;
    }

    public bool GetCurrentEditHasMask()
    {
        return _layer.GetCurrentEditHasMask();
    }

    public bool GetCurrentEditHasDefaultParameters()
    {
        return _layer.GetCurrentEditHasDefaultParameters();
    }

    public bool GetEditHasDefaultParameters(string editId)
    {
        // A null or empty id returns false without asking the layer.
        return !string.IsNullOrEmpty(editId) && _layer.GetEditHasDefaultParameters(editId);
    }

    public IntSize GetSize()
    {
        return _layer.GetSize();
    }

    public void SetCurrentEdit(IEditModel edit)
    {
        // A null edit is ignored: the cache is kept and nothing is forwarded. No EditsChanged is
        // raised in either case.
        if (edit != null)
        {
            _editsCache = null;
            _layer.SetCurrentEdit(edit.Id);
        }
    }

    public void RemoveCurrentEdit()
    {
        _editsCache = null;
        _layer.RemoveCurrentEdit();
        // Raises EditRemoved, not EditsChanged, so listeners of EditsChanged are not told here.
        EditRemoved?.Invoke();
    }

    public void ResetCurrentEdit(bool raiseEvents)
    {
        _editsCache = null;
        _layer.ResetCurrentEdit();
        // When raiseEvents is false the cache is still cleared but no one is notified.
        if (raiseEvents)
        {
            EditReseted?.Invoke();
        }
    }

    public string StoreCurrentEdit()
    {
        return _layer.StoreCurrentEdit();
    }

    public void ResetEditCollection()
    {
        _layer.ResetEditCollection();
        _editsCache = null;
        RaiseEditCollectionChanged();
    }

    public void RestoreEditCollection(string editCollectionId)
    {
        _layer.RestoreEditCollection(editCollectionId);
        _editsCache = null;
        RaiseEditCollectionChanged();
    }

    public string StoreEditCollection()
    {
        return _layer.StoreEditCollection();
    }

    public async Task<bool> RestoreCurrentEditAsync(string editId)
    {
        // Cleared before awaiting, so reads during the restore fetch fresh data. Listeners are
        // notified only when the layer reports success.
        _editsCache = null;
        bool result = await _layer.RestoreCurrentEditAsync(editId);
        if (result)
        {
            RaiseEditsChanged();
        }

        return result;
    }

    public void EnableCurrentEdit()
    {
        _layer.EnableCurrentEdit();
    }

    public void DisableCurrentEdit()
    {
        _layer.DisableCurrentEdit();
    }

    public Dictionary<string, List<IParameter>> GetParametersForCurrentEdit()
    {
        IEditModel model = GetCurrentEdit();

        // With no current edit, or one whose filter is None, returns a new empty dictionary
        // instead of asking the layer.
        return model is { FilterType: not FilterType.None }
            ? _layer.GetEditParameters(model.Id)
            : new Dictionary<string, List<IParameter>>();
    }

    public Dictionary<string, List<IParameter>> GetEditParameters(string editId)
    {
        return _layer.GetEditParameters(editId);
    }

    public void ObtainAutoDevelopParameters()
    {
        // Null when the layer has no current edit, and that null is what AutoDevelopObtained later
        // reports.
        _autoDevelopEditID = _layer.GetCurrentEdit()?.Id;
        _layer.ObtainAutoDevelopParameters();
    }

    public MatrixData GetTransform()
    {
        return _layer.GetTransform();
    }

    public MatrixData GetDefaultTransform()
    {
        return _layer.GetDefaultTransform();
    }

    public void SetOpacity(float opacity)
    {
        _layer.SetOpacity(opacity);
    }

    public float GetOpacity()
    {
        return _layer.GetOpacity();
    }

    public void SetBlendMode(IMiplBlendMode miplBlendMode)
    {
        _layer.SetBlendMode(miplBlendMode);
    }

    public IMiplBlendMode GetBlendMode()
    {
        return _layer.GetBlendMode();
    }

    public void ResetLayerProperties()
    {
        // HasMask is cleared locally before the layer is reset. It stays false until SetHasMask is
        // called again.
        SetHasMask(false);
        _layer.ResetLayerProperties();
        Reset?.Invoke();
    }

    public string StoreLayerProperties()
    {
        return _layer.StoreLayerProperties();
    }

    public void RestoreLayerProperties(string storedLayerPropertiesId)
    {
        SetHasMask(false);
        _layer.RestoreLayerProperties(storedLayerPropertiesId);

        // Read after the restore so listeners get the restored transform.
        MatrixData matrix = _layer.GetTransform();

        // Maps the fields in WPF Matrix constructor order: M11, M12, M21, M22, OffsetX, OffsetY.
        Matrix transform = new(
            matrix.M11,
            matrix.M12,
            matrix.M21,
            matrix.M22,
            matrix.OffsetX,
            matrix.OffsetY);

        TransformChanged?.Invoke(transform);
    }

    public bool HasDefaultProperties()
    {
        return _layer.HasDefaultProperties();
    }

    public void SetAutoScale(ScaleMode scaleMode)
    {
        _layer.SetAutoScale(scaleMode);
        TransformChanged?.Invoke(null);
    }

    public ScaleMode GetOriginalScaleMode()
    {
        return _layer.GetOriginalScaleMode();
    }

    public void RaiseEditsChanged()
    {
        // Clearing first makes GetEdits re-read the layer, so listeners receive a fresh array.
        _editsCache = null;
        EditsChanged?.Invoke(GetEdits());
    }

    public void ResurrectAndApplyEdit(string editId)
    {
        _layer.ResurrectAndApplyEdit(editId);
        _editsCache = null;
        RaiseEditResurrect();
    }

    public void SetHasMask(bool hasMask)
    {
        HasMask = hasMask;
    }

    public void BeginEraseModeOnLayer()
    {
        _layer.BeginEraseModeOnLayer();
    }

    public void EraseDust()
    {
        // Cleared again in OnEraseDustRequested when the layer reports back.
        IsDustRemoving = true;
        _layer.EraseDust();
    }

    public void EraseWires()
    {
        IsWiresRemoving = true;
        _layer.EraseWires();
    }

    public void EraseMasked()
    {
        IsErasing = true;
        _layer.EraseMasked();
    }

    public void RestoreMasked()
    {
        _layer.RestoreMasked();
    }

    public void FinishEraseMode()
    {
        _layer.FinishEraseMode();
    }

    public void ResetEdits()
    {
        // Selects no edit by passing an empty id. The cache is not cleared and no event is raised.
        _layer.SetCurrentEdit(string.Empty);
    }

    private void RaiseEditCollectionChanged()
    {
        EditCollectionChanged?.Invoke();
    }

    private bool GetIsRawMode()
    {
        // Uses the cached edits; a null list counts as not raw.
        IEditModel[] edits = GetEdits();
        if (edits == null)
        {
            return false;
        }

        // An empty list fails this check and returns false.
        if (edits.Any(edit => edit.IsRaw))
        {
            // For example, [raw, raw] gives true; [raw, non-raw] gives true only if the current
            // edit has FilterType.None and the layer has edits.
            return !edits.Any(edit => !edit.IsRaw) || IsDiscardedEdits();
        }

        return false;
    }

    private bool IsLayerConsistEdits()
    {
        // Reads the layer directly rather than the cache.
        IReadOnlyCollection<IEdit> edits = _layer.GetEdits();
        if (edits == null)
        {
            return false;
        }

        return edits.Any();
    }

    private void OnToolProcessingStatusChanged(ProcessingType type, ProcessingStatusEnum status, string toolName)
    {
        // Tool and Edit count as rendering only while Processing. Every status change with no
        // render in progress raises ParamRenderFinished, so it may fire more than once.
        EffectRenderInProgress = status == ProcessingStatusEnum.Processing &&
                                 (type == ProcessingType.Tool || type == ProcessingType.Edit);
        
        if (!EffectRenderInProgress)
        {
            ParamRenderFinished?.Invoke(Id);
        }
        
        // The reporter is told of every status, after ParamRenderFinished when that fires.
        _processingStatusReporter.NotifyStatusChanged(type, status, toolName);
    }

    private void OnSetEditStatusChanged(ProcessingType type, ProcessingStatusEnum status)
    {
        // Edit status changes carry no tool name, so null is reported.
        _processingStatusReporter.NotifyStatusChanged(type, status, null);
    }

    private void OnEraseWiresRequested(ImageInpaintStatuses status)
    {
        // Each completion handler clears its busy flag before raising the event, so handlers
        // already see the operation as finished.
        IsWiresRemoving = false;
        EraseWiresRequested?.Invoke(status, Id);
    }

    private void OnEraseDustRequested(ImageInpaintStatuses status)
    {
        IsDustRemoving = false;
        EraseDustRequested?.Invoke(status, Id);
    }

    private void OnEraseMaskedRequested(ImageInpaintStatuses status)
    {
        IsErasing = false;
        EraseMaskedRequested?.Invoke(status, Id);
    }

    private void RaiseEditResurrect()
    {
        EditResurrect?.Invoke();
    }
}
