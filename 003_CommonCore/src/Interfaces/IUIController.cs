using System.Collections.Generic;
using System.Windows.Media.Imaging;
using Common.Core.DataModels;
using Common.Core.DataModels.History;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Models.FlipRotate;
using MiplWrapper;

namespace Common.Core.Interfaces
{
	/// <summary>
	/// Notifications from the core to the UI. Most members only raise a change and take the new
	/// value or ids.
	/// </summary>
	public interface IUIController
	{
		void DevelopParametersChanged(double value, DevelopParametersEnum type);
		void HistoryCurrentStepChanged(string fileName);
		void HistoryStepsChanged(IEnumerable<IHistoryStepInfo> list);
		void HistoryUserChangedStep(bool canUpdate);
		void ImageMappingModeChanged(ImageMappingModes mode);
		void RaiseCropOperationFinished();
		void RaiseCurrentDocumentChanged(IImageDocument imageDocument);
		/// <summary>
		/// Изменился ТИП Текущего Layout-a (Layer <--> LayerGroup)
		/// </summary>
		/// <param name="filter">Новое значение текущего филтра, может быть равным нулю</param>
		void RaiseCurrentFilterChanged(IFilterDTO filter);

		void RaiseCurrentLayerChanged(ILayer layer);

		/// <summary>
		/// Изменился ТИП Текущего Layout-a (Layer <--> LayerGroup)
		/// </summary>
		void RaiseCurrentLayoutChanged(ILayout layout);

		/// <summary>
		/// изменилось имя документа или его загрузили в Editor
		/// </summary>
		void RaiseDocumentContentChanged();

		void RaiseEffectUpdated(uint layerID, uint filterID, IEffectDTO updatedEffect);
		void RaiseFilterChanged(ILayer layer, IFilterDTO filter);
		void RaiseFilterMaskChanged(uint idFilter, BitmapSource imageMask);
		void RaiseFilterMoved(uint layerID, uint filterID, uint movedOverFilterID);
		void RaiseFilterRemoved(uint layerID, uint removedFilterID);
		void RaiseFiltersAmountChanged(ILayer layer, double amount);
		/// <summary>
		/// scrollToFilter defaults to null.
		/// </summary>
		void RaiseFiltersGroupChanged(uint layerID, IFiltersGroupDTO presetData, IFilterDTO scrollToFilter = null);
		void RaiseFiltersInLayerChanged(ILayer layer);
		void RaiseFilterUpdated(uint layerID, IFilterDTO updatedFilter);
		void RaiseFlipRotateChanged(FlipRotateInfo flipRotateInfo);

		/// <summary>
		/// Зактываем попап
		/// </summary>
		void RaiseHideProgress();

		void RaiseImageLoadStateChanged(ImageLoadState state);
		void RaiseEditingEnabledChanged(bool state);
		/// <summary>
		/// afterLayerID gives the position of the new layer, matching the insertAfterId overload of
		/// AddAdjustmentLayer.
		/// </summary>
		void RaiseLayerAdded(ILayer layer, uint afterLayerID);
		void RaiseLayerBlendModeChanged(ILayer layer, MiplBlendMode blendMode);
		void RaiseLayerEnabledChanged(ILayer layer);
		void RaiseLayerMaskChanged(uint idLayer, BitmapSource imageMask);
		void RaiseLayerMoved(uint layerID, uint movedOverLayerID);
		void RaiseLayerNameChanged(uint layerID, string name);
		/// <summary>
		/// Opacity arrives here as a double. SetLayerOpacity takes a float.
		/// </summary>
		void RaiseLayerOpacityChanged(ILayer layer, double opacite);
		void RaiseLayerPreviewImageChanged(uint uid);
		void RaiseLayerRemoved(uint removedLayerID);
		void RaiseReinitBrush(uint filterId);

		/// <summary>
		/// Показываем попап "Please wait for loading"
		/// </summary>
		void RaiseShowProgress(string message);

		void RaiseWorkspacesListChanged();
		/// <summary>
		/// StartDocumentLoad and StopDocumentLoad form a pair; StartHistoryStepChange and
		/// StopHistoryStepChange form another.
		/// </summary>
		void StartDocumentLoad();
		void StartHistoryStepChange();
		void StopDocumentLoad();
		void StopHistoryStepChange();
		void UpdatePresetsPreview();
		void RaiseRenderStarted();
		void RaiseRenderFinished();

		void LoadNewGroupPreset();

		/// <summary>
		/// The mask of the current edit changed in the image composer.
		/// </summary>
		void RaiseFilterMaskChanged();
	}
}
