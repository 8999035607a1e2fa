/*
 * Forms the base of a single image layer: subclasses implement the edit, transform, blend, erase
 * and auto-develop members and report progress through the protected helpers. Two of the helpers
 * share ToolProcessingStatusChanged and are told apart by the ProcessingType they pass, while
 * RaiseCurrentEditStatusChanged uses SetEditStatusChanged with SetCurrentEdit. Statuses arrive as
 * int and are cast to ProcessingStatusEnum without a range check. Every helper does nothing when
 * no handler is attached, and nothing is cached for late subscribers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.ImageProcessing.Base;
using Common.ImageProcessing.Base.Edits;
using Common.ImageProcessing.Base.Parameters;
using Common.ImageProcessing.Primitives;

namespace Common.ImageProcessing.Base
{
    public abstract class BaseLayer : ILayer
    {
        #region Events

        /// <summary>
        /// Handlers get the ProcessingType first: SetParameter from
        /// RaiseToolProcessingStatusChanged, AddEdit from RaiseAddEditStatusChanged, then the
        /// status and the tool name.
        /// </summary>
        public event Action<ProcessingType, ProcessingStatusEnum, string> ToolProcessingStatusChanged;

        /// <summary>
        /// RaiseCurrentEditStatusChanged always passes SetCurrentEdit here and supplies no tool
        /// name.
        /// </summary>
        public event Action<ProcessingType, ProcessingStatusEnum> SetEditStatusChanged;

        /// <summary>
        /// Each erase event carries an ImageInpaintStatuses value; EraseWires, EraseDust and
        /// EraseMasked themselves return void.
        /// </summary>
        public event Action<ImageInpaintStatuses> EraseWiresRequested;

        public event Action<ImageInpaintStatuses> EraseDustRequested;

        public event Action<ImageInpaintStatuses> EraseMaskedRequested;

        /// <summary>
        /// Carries the same dictionary shape that GetEditParameters and GetParametersForCurrentEdit
        /// return; ObtainAutoDevelopParameters returns void.
        /// </summary>
        public event Action<Dictionary<string, List<IParameter>>> AutoDevelopObtained;

        #endregion

        protected void RaiseToolProcessingStatusChanged(int status, string toolName)
        {
            if (ToolProcessingStatusChanged != null) ToolProcessingStatusChanged(ProcessingType.SetParameter, (ProcessingStatusEnum)status, toolName);
        }

        protected void RaiseAddEditStatusChanged(int status, string toolName)
        {
            if (ToolProcessingStatusChanged != null) ToolProcessingStatusChanged(ProcessingType.AddEdit, (ProcessingStatusEnum)status, toolName);
        }

        protected void RaiseCurrentEditStatusChanged(int status)
        {
            if (SetEditStatusChanged != null) SetEditStatusChanged(ProcessingType.SetCurrentEdit, (ProcessingStatusEnum)status);
        }

        protected void RaiseEraseWiresRequested(ImageInpaintStatuses status)
        {
            if (EraseWiresRequested != null) EraseWiresRequested(status);
        }

        protected void RaiseEraseDustRequested(ImageInpaintStatuses status)
        {
            if (EraseDustRequested != null) EraseDustRequested(status);
        }

        protected void RaiseEraseMaskedRequested(ImageInpaintStatuses status)
        {
            if (EraseMaskedRequested != null) EraseMaskedRequested(status);
        }

        protected void RaiseAutoDevelopObtained(Dictionary<string, List<IParameter>> parameters)
        {
            if (AutoDevelopObtained != null) AutoDevelopObtained(parameters);
        }

        protected void RaiseEditRestored()
        {

        }

        protected void RaiseResetEditCollection()
        {
        }

        protected void RaiseRestoreEditCollection()
        {
        }

        public abstract String Id { get; }

        public abstract bool IsMonochrome { get; }

        public abstract IEdit CreateEdit(ToolDescription toolDescription);
        public abstract void Disable();
        public abstract void DisableCurrentEdit();
        /// <summary>
        /// Dispose is abstract here, unlike in the composer, panorama and generative bases, so each
        /// layer type writes its whole cleanup itself.
        /// </summary>
        public abstract void Dispose();
        public abstract void Enable();
        public abstract void EnableCurrentEdit();
        public abstract void FlipHorizontally();
        public abstract void FlipVertically();
        public abstract IMiplBlendMode GetBlendMode();
        public abstract IEdit GetCurrentEdit();
        public abstract bool GetCurrentEditHasMask();
        public abstract MatrixData GetDefaultTransform();
        public abstract bool GetCurrentEditHasDefaultParameters();
        public abstract bool GetEditHasDefaultParameters(string editId);
        public abstract Dictionary<string, List<IParameter>> GetEditParameters(string editId);
        public abstract IReadOnlyCollection<IEdit> GetEdits();
        public abstract float GetOpacity();
        public abstract ScaleMode GetOriginalScaleMode();
        public abstract Dictionary<string, List<IParameter>> GetParametersForCurrentEdit();
        public abstract IntSize GetSize();
        public abstract MatrixData GetTransform();
        public abstract bool HasDefaultProperties();
        public abstract void Remove();
        public abstract void RemoveCurrentEdit();
        public abstract void ResetCurrentEdit();

        /// <summary>
        /// StoreCurrentEdit and StoreEditCollection hand out String ids; RestoreEditCollection and
        /// RestoreCurrentEditAsync take a String id back.
        /// </summary>
        public abstract string StoreCurrentEdit();

        public abstract void ResetEditCollection();
        public abstract void RestoreEditCollection(String editCollectionId);

        public abstract String StoreEditCollection();
        /// <summary>
        /// The only asynchronous member: callers must await the Task to learn the bool outcome.
        /// </summary>
        public abstract Task<bool> RestoreCurrentEditAsync(String editId);
        public abstract void ResurrectAndApplyEdit(String editId);
        public abstract void RemoveInactiveEdits();

        public abstract void ResetLayerProperties();
        public abstract String StoreLayerProperties();
        public abstract void RestoreLayerProperties(String storedLayerPropertiesId);
        public abstract void SetAutoScale(ScaleMode scaleMode);
        public abstract void SetBlendMode(IMiplBlendMode miplBlendMode);
        public abstract void SetCurrentEdit(string editId);
        /// <summary>
        /// The single-value setter also takes optionalData; the list form below passes (effect,
        /// parameter, value) tuples and has no such argument.
        /// </summary>
        public abstract void SetCurrentEditEffectParameter(string effectName, string paramName, float value, object optionalData);
        public abstract void SetCurrentEditEffectParameters(List<Tuple<string, string, float>> parameters);
        public abstract void SetOpacity(float opacity);
        public abstract void SetTransform(MatrixData matrixData);

        #region Инпейнтинг

        public abstract void BeginEraseModeOnLayer();

        /// <summary>
        /// Generate the heal erase for area detected as wire
        /// </summary>
        public abstract void EraseWires();

        /// <summary>
        /// Generate for heal erase for area detected as sensor dust
        /// </summary>
        public abstract void EraseDust();

        /// <summary>
        /// Perform healing for area selected by mask drawing
        /// </summary>
        public abstract void EraseMasked();

        /// <summary>
        /// Stamp area considering selecting markup
        /// </summary>
        public abstract void RestoreMasked();

        public abstract void FinishEraseMode();
        #endregion

        public abstract void ObtainAutoDevelopParameters();
    }
}
