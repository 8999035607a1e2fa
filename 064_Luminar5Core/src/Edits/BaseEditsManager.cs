/*
 * Forwards edit operations to the image composer held in the composer storage, and leaves it to
 * subclasses to decide which edit is the working one. Almost every member reads
 * CurrentImageComposer afresh and uses null-conditional calls, so with no composer or no current
 * layer a call does nothing or returns a default. Subclasses supply the edit id, the choice of
 * current edit and the building of filter DTOs through the abstract members. They can reuse
 * GetFilterFromEdit to fill a DTO from a layer's stored parameters. SetParametersForEdit writes
 * parameters into an edit that may not be current by switching the current edit, applying the
 * values, and switching back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Core.DTO;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Enums.Analytics;
using Common.Filters.Interfaces;
using Common.ImageProcessing.Base.Edits;
using Common.ImageProcessing.Base.Parameters;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.ImageProcessing.Layers.Edits;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Logics.Special;
using Common.Web.Helpers;
using Luminar.Filters.Edits;
using Luminar5.Core.ImageProcessing;
using Path = System.IO.Path;

namespace Luminar5.Core.Edits
{
	internal abstract class BaseEditsManager : IEditsManager, IAnalyticsSender
	{
		private readonly IFiltersDTOFactory _filtersDTOFactory;
		private readonly IImageComposerStorage _composerStorage;

		public BaseEditsManager(IFiltersDTOFactory filtersDTOFactory, IImageComposerStorage imageComposerStorage)
		{
			_filtersDTOFactory = filtersDTOFactory;
			_composerStorage   = imageComposerStorage;
		}

		public abstract bool            IsFilterRaw { get; }
		/// <summary>
		/// The property pattern yields false when there is no composer, so "no image" counts as not
		/// raw.
		/// </summary>
		public          bool            IsRawMode   => _composerStorage.CurrentImageComposer is { IsCurrentLayerInRawMode: true };
		/// <summary>
		/// Only a concrete ImageComposer exposes a cache manager; otherwise this is null, and the
		/// optional-data paths below then skip caching or naming.
		/// </summary>
		public ICacheManager CurrentCacheManager => (_composerStorage.CurrentImageComposer as ImageComposer)?.CacheManager;
		public virtual  bool IsEditLocked        => false;

		public abstract string GetEditId();
		public abstract void   SetCurrentEdit();

		public abstract IFilterDTO GetDtoFromCurrentEdit(FilterType filterType);

		public virtual event Action EditCreated;
		public virtual event Action PresetAdded;

		public abstract bool CreateEditIfNeed(ToolDescription toolDescription);

		public abstract void CleanCurrentEdit(bool isNeedClean = true);

		public virtual void RemoveCurrentEdit() { }

		public virtual void ResetEditData() { }

		public abstract void SendAnalyticsEvent(AnalyticsEventsEnum analyticsEvent, object additionalData = null);

		public virtual void ExpandEdit() { }

		/// <summary>
		/// A null or empty id from the subclass means there is no working edit, so nothing is
		/// finished.
		/// </summary>
		public void CollapseEdit()
		{
			string editId = GetEditId();
			if (!string.IsNullOrEmpty(editId))
				FinishCurrentEdit();
		}

		public virtual void ResurrectAndApplyEdit(string editId)
		{
			_composerStorage.CurrentImageComposer?.CurrentLayer?.ResurrectAndApplyEdit(editId);
		}

		public void EnableCurrentEdit()
		{
			_composerStorage.CurrentImageComposer?.CurrentLayer?.EnableCurrentEdit();
		}

		public void DisableCurrentEdit()
		{
			_composerStorage.CurrentImageComposer?.CurrentLayer?.DisableCurrentEdit();
		}

		/// <summary>
		/// A missing edit id is sent as an empty string, so the composer always gets a non-null id;
		/// without a current layer the call is skipped.
		/// </summary>
		public void PreProcessTool(ToolDescription toolDescription)
		{
			IImageComposer composer = _composerStorage.CurrentImageComposer;
			if (composer?.CurrentLayer != null)
				composer.PreProcessTool(toolDescription, composer.CurrentLayer.Id, GetEditId() ?? string.Empty);
		}

		public void CancelProcessTool(ToolDescription toolDescription)
		{
			IImageComposer composer = _composerStorage.CurrentImageComposer;
			if (composer?.CurrentLayer != null)
				composer.CancelProcessTool(toolDescription, composer.CurrentLayer.Id, GetEditId() ?? string.Empty);
		}

		public virtual bool TrySetRawEdit(FilterType filterType)
		{
			return false;
		}

		public virtual Dictionary<string, List<IParameter>> GetModeCurrentEdit(ToolDescription toolDescription)
		{
			return _composerStorage.CurrentImageComposer?.CurrentLayer?.GetParametersForCurrentEdit();
		}

		public virtual bool GetCurrentEditHasMask()
		{
			// With no composer or layer, the edit is reported as having no mask.
			bool? hasMask = _composerStorage.CurrentImageComposer?.CurrentLayer?.GetCurrentEditHasMask();
			return hasMask ?? false;
		}

		public virtual bool GetCurrentEditHasDefaultParameters()
		{
			// With no composer or layer, the edit is reported as still at its defaults, i.e.
			// unchanged.
			bool? hasDefaultParameters = _composerStorage.CurrentImageComposer?.CurrentLayer?.GetCurrentEditHasDefaultParameters();
			return hasDefaultParameters ?? true;
		}

		public virtual bool GetEditHasDefaultParameters(string editId)
		{
			bool? hasDefaultParameters = _composerStorage.CurrentImageComposer?.CurrentLayer?.GetEditHasDefaultParameters(editId);
			return hasDefaultParameters ?? true;
		}

		/// <summary>
		/// The base ignores the tool description; subclasses override this to create an edit before
		/// the value is written.
		/// </summary>
		public virtual void SetEffectParameter(ToolDescription toolDescription, string effectName, string paramName, float value, float oldValue, bool isPreview)
		{
			SetEffectParameter(effectName, paramName, value, oldValue, isPreview);
		}

		public void SetEffectParameter(string effectName, string paramName, float value, float oldValue, bool isPreview)
		{
			_composerStorage.CurrentImageComposer?.SetEffectParameter(effectName, paramName, value, oldValue, isPreview);
		}

		public virtual void SetEffectParameters(ToolDescription        toolDescription, List<Tuple<string, string, float>> parameters,
		                                        List<Tuple<string, string, float>> oldParameters,
		                                        bool                               isPreview)
		{
			_composerStorage.CurrentImageComposer?.SetEffectParameters(parameters, oldParameters, isPreview);
		}

		public void DumpState()
		{
			_composerStorage.CurrentImageComposer?.DumpState();
		}

		public void StartDumpStates()
		{
			_composerStorage.CurrentImageComposer?.StartDumpStates();
		}

		public void StopDumpStates()
		{
			_composerStorage.CurrentImageComposer?.StopDumpStates();
		}

		public virtual void SetEffectOptionalDataParameter(ToolDescription toolDescription, string effectName, string paramName, object optionalData, object oldOptionalData,
		                                                   bool isPreview)
		{
			// A string is taken as a file path and replaced by whatever the cache returns for it;
			// with no cache manager it becomes null. Any other object passes through unchanged,
			// and the float value and old value are sent as 0.
			if (optionalData is string s)
				optionalData = CurrentCacheManager?.AddFileToCache(s);

			_composerStorage.CurrentImageComposer?.SetEffectParameter(effectName, paramName, 0, 0, optionalData, oldOptionalData, isPreview);
		}

		/// <summary>
		/// The reset needs a layer id, but DumpState runs either way. isNeedClean is only acted on
		/// by overrides.
		/// </summary>
		public virtual void ResetCurrentEdit(ToolDescription toolDescription, bool isNeedClean)
		{
			string layerId = _composerStorage.CurrentImageComposer?.CurrentLayer?.Id;
			if (!string.IsNullOrEmpty(layerId))
				_composerStorage.CurrentImageComposer?.ResetCurrentEdit(layerId);

			DumpState();
		}

		public virtual void Erase()
		{
			_composerStorage.CurrentImageComposer?.CurrentLayer?.EraseMasked();
		}

		public virtual void EraseWires()
		{
			_composerStorage.CurrentImageComposer?.CurrentLayer?.EraseWires();
		}

		public virtual void EraseDust()
		{
			_composerStorage.CurrentImageComposer?.CurrentLayer?.EraseDust();
		}

		public virtual void RestoreMasked()
		{
			_composerStorage.CurrentImageComposer?.CurrentLayer?.RestoreMasked();

			// The analytics event is sent even when there was no layer to restore.
			SendAnalyticsEvent(AnalyticsEventsEnum.LayerMaskRestore);
		}

		public void DisableHighResolution()
		{
			_composerStorage.CurrentImageComposer?.DisableHighResolution();
		}

		public void EnableHighResolution()
		{
			_composerStorage.CurrentImageComposer?.EnableHighResolution();
		}

		/// <summary>
		/// Used by subclasses to point the composer at a specific edit; null is passed through
		/// as-is.
		/// </summary>
		protected void SetCurrentEdit(IEditModel editModel)
		{
			_composerStorage.CurrentImageComposer?.SetCurrentEdit(editModel);
		}

		public void FinishCurrentEdit()
		{
			IImageComposer composer = _composerStorage.CurrentImageComposer;
			ILayerModel layer = composer?.CurrentLayer;
			// A non-null layer implies a non-null composer, so the call below cannot hit a null
			// composer.
			if (layer != null)
				composer.FinishCurrentEdit(layer.Id);
		}


		public void RecordEditAction(Func<Task> undo, Func<Task> redo)
		{
			_composerStorage.CurrentImageComposer?.RecordEditAction(undo, redo);
		}

		/// <summary>
		/// Builds the display text for an effect's optional data; only string paths get a name, any
		/// other value yields an empty string. The result can be null when a lookup or the cache
		/// manager is missing.
		/// </summary>
		private string SetOptionalDataInfo(object optionalData, string effectID, IReadOnlyCollection<PrettyName> prettyNames)
		{
			string optionalDataInfo = string.Empty;
			if (optionalData != null)
			{
				if (optionalData is string optionalDataPath)
				{
					if (prettyNames != null)
					{
						// The pretty name of the matching effect is used only when the cache has
						// no original name for this file name.
						var fileName = CurrentCacheManager?.GetOriginalNameToResourceByCacheName(Path.GetFileName(optionalDataPath));
						if (string.IsNullOrEmpty(fileName))
							optionalDataInfo = prettyNames.FirstOrDefault(x => x.EffectID == effectID)?.Name;
					}

					if (string.IsNullOrEmpty(optionalDataInfo))
					{
						// These two effects are named from the sky-texture lookup; every other
						// effect uses the generic name lookup.
						if (effectID == "MIPLSkyReplacementEffect" || effectID == "MIPLColorTransferEffect")
							optionalDataInfo = CurrentCacheManager?.GetSkyTextureNameByKey(Path.GetFileName(optionalDataPath));
						else
						{
							var info = CurrentCacheManager?.GetNameByKey(Path.GetFileName(optionalDataPath));
							// Null or empty results are kept as they are; otherwise the extension
							// is dropped, e.g. "clouds.jpg" becomes "clouds".
							optionalDataInfo = string.IsNullOrEmpty(info) ? info : Path.GetFileNameWithoutExtension(info);
						}
					}
				}
			}

			return optionalDataInfo;
		}

		/// <summary>
		/// Returns an empty dictionary rather than null when the edit or the layer is missing, and
		/// reads the parameters by edit id from the current layer.
		/// </summary>
		private Dictionary<string, List<IParameter>> GetEditParameters(IEditModel edit)
		{
			ILayerModel layerModel = _composerStorage.CurrentImageComposer?.CurrentLayer;
			if (edit == null || layerModel == null)
				return new Dictionary<string, List<IParameter>>();

			return layerModel.GetEditParameters(edit.Id);
		}

		/// <summary>
		/// Always returns a fresh DTO from the factory. It is filled only when a composer, the
		/// edit, its parameters and a current edit on the layer all exist; otherwise the caller
		/// gets factory defaults.
		/// </summary>
		protected IFilterDTO GetFilterFromEdit(FilterType filterType, IEditModel editModel)
		{
			IFilterDTO filterDTO     = _filtersDTOFactory.CreateFilter(filterType);
			IImageComposer composer = _composerStorage.CurrentImageComposer;
			if (composer != null && editModel != null)
			{
				Dictionary<string, List<IParameter>> layerParameters = GetEditParameters(editModel);
				IEditModel currentEdit                               = composer?.CurrentLayer?.GetCurrentEdit();
				if (layerParameters != null && currentEdit != null)
				{
					foreach (var effect in filterDTO.GetFullListEffects().OfType<EffectDTO>())
						if (layerParameters.TryGetValue(effect.EffectName, out var parameters))
						{
							// Precondition: an effect listed in the layer parameters must contain
							// a parameter with the DTO's parameter name, since First throws
							// otherwise.
							IParameter parameter = parameters.First(x => x.GetName() == effect.ParamName);
							effect.SetMiplValueToModel(parameter.GetValue());
							effect.SetDefaultValueToModel(parameter.GetDefaultValue());
							effect.OptionalData = parameter.GetOptionalData();
							// The pretty names come from the layer's current edit, not from
							// editModel, so both should be the same edit for the names to match.
							effect.OptionalDataInfo = SetOptionalDataInfo(effect.OptionalData, effect.EffectName,
							                                              currentEdit.PrettyNames);
						}
				}
			}

			return filterDTO;
		}

		/// <summary>
		/// Switches the current edit to editId when it differs, builds its DTO, and pushes the
		/// matching parameters to the composer as preview values. The previous edit is restored at
		/// the end; if there was none, SetCurrentEditById clears the current edit instead.
		/// </summary>
		public void SetParametersForEdit(string editId, FilterType filterType, Dictionary<string, List<IParameter>> parameters,
		                                 IEffectModel        additionalEffect)
		{
			string currentEdit          = GetEditId();
			bool   needChangeCurrentEdit = currentEdit != editId;
			if (needChangeCurrentEdit)
				SetCurrentEditById(editId);

			IFilterDTO filterDTO = GetDtoFromCurrentEdit(filterType);

			List<Tuple<string, string, float>> effectParams = new List<Tuple<string, string, float>>();
			List<(string effectName, string paramName, object optionalData)> optionalDataEffects = new List<(string effectName, string paramName, object optionalData)>();

			if (parameters != null)
			{
				foreach (var parameter in parameters)
				{
					foreach (var effectParam in parameter.Value)
					{
						// This query is lazy and is re-run by HasItems, ForEachNullSafe and First.
						// Incoming parameters that match no DTO effect by both effect name and
						// parameter name are dropped.
						IEnumerable<EffectDTO> effectDtOs =
							filterDTO.Effects
							         .Where(x => x.EffectName == parameter.Key && x.ParamName == effectParam.GetName())
							         .OfType<EffectDTO>();

						if (effectDtOs.HasItems())
						{
							float value = effectParam.GetValue();

							effectDtOs.ForEachNullSafe(e =>
							{
								e.SetMiplValueToModel(value);
								e.SetDefaultValueToModel(effectParam.GetDefaultValue());
							});

							// Every matching DTO gets the value, but only the first decides
							// whether it goes to the optional-data list or to the float batch.
							EffectDTO effect = effectDtOs.First();

							if (effect.EffectType == EffectType.OptionalData)
							{
								var optionalData = effectParam.GetOptionalData();
								effect.OptionalData = optionalData;

								optionalDataEffects.Add((effect.EffectName, effect.ParamName, optionalData));
							}
							else
							{
								effectParams.Add(new Tuple<string, string, float>(effect.EffectName, effect.ParamName, value));
							}
						}
					}
				}

				// additionalEffect must be non-null whenever parameters is non-null. The first
				// float entry whose parameter name equals its ParamName, whatever the effect, is
				// forced to 100, e.g. ("A", "p", 35) becomes ("A", "p", 100).
				var indexOfCutout = effectParams.FindIndex(x => x.Item2 == additionalEffect.ParamName);
				if (indexOfCutout != -1)
				{
					var tupleOfCutout = effectParams[indexOfCutout];
					effectParams[indexOfCutout] = new Tuple<string, string, float>(tupleOfCutout.Item1, tupleOfCutout.Item2, 100);
				}

				// The float batch is applied before the optional-data values, all as preview with
				// no old values.
				_composerStorage.CurrentImageComposer?.SetEffectParameters(effectParams, null, true);

				optionalDataEffects.ForEachNullSafe(optionalData =>
				{
					_composerStorage.CurrentImageComposer?.SetEffectParameter(optionalData.effectName, optionalData.paramName,
					                                                        0, 0, optionalData.optionalData, null, true);
				});
			}

			if (needChangeCurrentEdit)
				SetCurrentEditById(currentEdit);
		}

		/// <summary>
		/// An empty id clears the working edit through the subclass. Otherwise the edit is looked
		/// up on the current layer, and an id that is not found sets a null current edit.
		/// </summary>
		private void SetCurrentEditById(string editId)
		{
			if (string.IsNullOrEmpty(editId))
			{
				CleanCurrentEdit();
				return;
			}

			var editModel = _composerStorage?.CurrentImageComposer?.CurrentLayer?.GetEdits()?.Where(edit => edit.Id == editId)?.FirstOrDefault();
			SetCurrentEdit(editModel);
		}
	}
}
