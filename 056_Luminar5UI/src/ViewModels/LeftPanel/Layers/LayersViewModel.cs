/*
 * Keeps a top-first list of layer rows in sync with the layers model and the current image
 * composer. Almost every change (composer init or reinit, preset applied, navigation, layer added,
 * removed or moved) rebuilds the whole list through ResetLayers. Composer callbacks are marshalled
 * to the dispatcher first. Selection flows both ways: setting CurrentLayer pushes the layer to the
 * composer, and composer current-layer changes pull the matching row back, with id comparisons on
 * both sides stopping the loop. When there are no layers, a single preview-only row shows the base
 * image. Merging works on the multi-selection gathered from the view.
 */
namespace Luminar5.UI.ViewModels.LeftPanel.Layers
{
   using Common.Core.Events.EventArgs;
   using Common.Core.Helpers;
   using Common.Core.Interfaces;
   using Common.Core.Interfaces.Instruments;
   using Common.Core.Images.Bitmap;
   using Common.Core.Images.Converter;
   using Common.Core.Images.ImageFile;
   using Common.Core.Models.Argument;
   using Common.Core.Models.History;
   using Common.Enums.Analytics;
   using Common.ImageProcessing.Primitives;
   using Common.Infrastructure;
   using Common.Infrastructure.ApplicationEnvironment;
   using Common.Infrastructure.Common.Errors;
   using Common.Infrastructure.Events.EventArgs;
   using Common.Infrastructure.Events.LayersEvents;
   using Common.Infrastructure.Events.ModelEvents;
   using Common.Infrastructure.Extensions;
   using Common.Infrastructure.Helpers;
   using Common.Infrastructure.ImageProcessing;
   using Common.Infrastructure.ImageProcessing.Composer;
   using Common.Infrastructure.ImageProcessing.Dto;
   using Common.Infrastructure.ImageProcessing.Layers;
   using Common.Infrastructure.Interfaces;
   using Common.Infrastructure.Interfaces.Dialogs;
   using Common.Infrastructure.Layers;
   using Common.Infrastructure.Logics.Special;
   using Common.Infrastructure.Models.Edits.Interfaces.AdjustmentLogics;
   using Common.Infrastructure.PipeMessage.Logger;
   using Common.Infrastructure.RenderServer;
   using Common.Infrastructure.Settings;
   using Common.Localizer.Helpers;
   using Common.MVVM.Commands;
   using Common.MVVM.Interfaces;
   using Common.UI.DataModels;
   using Common.UI.ImageCollections.Models;
   using Common.Infrastructure.MenuItems;
   using Common.Utility;
   using Common.Utility.Extensions;
   using Common.Web.Helpers;
   using Luminar5.Core.Layers;
   using Luminar5.Core.Overlays.Factories;
   using Luminar5.Core.Overlays.Serialization;
   using Luminar5.UI.Utils;
   using Luminar5.UI.Events.ArrangePanel;
   using Luminar5.UI.Intefaces;
   using Luminar5.UI.Models;
   using Luminar5.UI.Utils.Messages.Render;
   using Luminar5.UI.ViewModels.LeftPanel.Base;
   using Luminar5.UI.ViewModels.RightPanel;
   using Luminar5.UI.ViewModels.RightPanel.Adjustments;
   using Luminar5.UI.ViewModels.RightPanel.Overlays.Factories;
   using Luminar5.UI.ViewModels.RightPanel.Templates.Navigation;
   using Luminar.Tools;
   using Microsoft.WindowsAPICodePack.Taskbar;
   using Prism.Commands;
   using Prism.Events;
   using System;
   using System.Collections.Generic;
   using System.Collections.ObjectModel;
   using System.IO;
   using System.Linq;
   using System.Windows;
   using System.Windows.Input;
   using System.Windows.Media.Imaging;
   using UICommon.Settings;

   public class LayersViewModel : BaseLayersTabContent, ILayersViewModelBehavior
   {
      private readonly LayersModel _layersModel;

      private readonly IDispatcher _dispatcher;

      private readonly IRenderManager _renderManager;
      private readonly IOverlaysDeserializer _overlaysDeserializer;
      private readonly IApplicationInfo _applicationInfo;
      private LayerViewModel _currentLayer;
      private readonly ILayersTabNavigator _tabNavigator;

      private readonly IOverlaysStorage _overlaysStorage;
      private readonly Common.Core.Interfaces.IPreviewLoader _previewLoader;
      private readonly Common.Core.Interfaces.ILayerManipulator _layerCreator;
      private readonly IEventAggregator _eventAggregator;
      private readonly IImageComposerStorage _composerStorage;
      private readonly IInstrumentCollapser _instrumentCollapser;
      private readonly IDialogCreator _dialogCreator;
      private readonly IImageOperationManager _historyService;
      private readonly OverlayCategoryViewModelsFactory _overlayCategoryViewModelsFactory;
      private ObservableCollection<LayerViewModel> _layers;
      /// <summary>
      /// Size requested for every layer thumbnail.
      /// </summary>
      private readonly IntSize _previewSize = new IntSize(128, 128);
      private DelegateCommand _newLayerCommand;
      private DelegateCommand<object> _selectionChangedCommand;
      private DelegateCommand<ItemMoveParameters> _orderChangedCommand;
      private AddNewLayerViewModel _newLayerViewModel;
      /// <summary>
      /// Cached base-image thumbnail, reused for the base layer's row so the file is not reloaded
      /// on each rebuild.
      /// </summary>
      private BitmapSource _baseLayerPreview;
      /// <summary>
      /// Every row in the view's current selection, including the current layer; it is rebuilt on
      /// each selection change and read by MergeLayers.
      /// </summary>
      private List<LayerViewModel> _selectedLayers = new List<LayerViewModel>();
      public ICommand NewLayerCommand
      {
         get { return this._newLayerCommand ?? (this._newLayerCommand = new DelegateCommand(this.NewLayerCommandExecute)); }
      }

      public DelegateCommand<object> SelectionChangedCommand
      {
         get { return this._selectionChangedCommand ?? (this._selectionChangedCommand = new DelegateCommand<object>(this.OnSelectionChanged)); }
      }

      public DelegateCommand<ItemMoveParameters> OrderChangedCommand
      {
         get { return this._orderChangedCommand ?? (this._orderChangedCommand = new DelegateCommand<ItemMoveParameters>(this.OrderChangedCommandExecute)); }
      }

      public ObservableCollection<LayerViewModel> Layers
      {
         get { return this._layers; }
         set { this.SetProperty(ref this._layers, value); }
      }

      /// <summary>
      /// OnCurrentLayerChanged runs on every set, even when SetProperty saw no change; its own id
      /// check keeps that from reaching the composer twice.
      /// </summary>
      public LayerViewModel CurrentLayer
      {
         get { return this._currentLayer; }
         set
         {
            this.SetProperty(ref this._currentLayer, value);
            this.OnCurrentLayerChanged(value);
         }
      }

      public LayersViewModel(LayersModel layersModel,
         IDispatcher dispatcher,
         ILayersTabNavigator tabNavigator,
         IOverlaysStorage overlaysStorage,
         OverlayCategoryViewModelsFactory overlayCategoryViewModelsFactory,
         Common.Core.Interfaces.IPreviewLoader previewLoader,
         Common.Core.Interfaces.ILayerManipulator layerCreator,
         IEventAggregator eventAggregator,
         IImageOperationManager historyService,
         IImageComposerStorage composerStorage,
         IInstrumentCollapser instrumentCollapser,
         IRenderManager renderManager,
         IOverlaysDeserializer overlaysDeserializer,
         IDialogCreator dialogCreator,
         IApplicationInfo applicationInfo)
      {
         // Composer and render-manager handlers get row updates only through ResetLayers or
         // UpdateLayerEnabled; the Prism layer events below also trigger rebuilds.
         layersModel.LayersCollectionChanged += this.OnLayersCollectionChanged;
         this._layersModel = layersModel;
         this._dispatcher = dispatcher;
         this._tabNavigator = tabNavigator;
         this._overlaysStorage = overlaysStorage;
         this._previewLoader = previewLoader;
         this._layerCreator = layerCreator;
         this._eventAggregator = eventAggregator;
         this._historyService = historyService;
         this._composerStorage = composerStorage;
         this._instrumentCollapser = instrumentCollapser;
         this._renderManager = renderManager;
         this._overlaysDeserializer = overlaysDeserializer;
         this._applicationInfo = applicationInfo;
         this._dialogCreator = dialogCreator;
         this._applicationInfo = applicationInfo;

         this._renderManager.StartLoadingImage += this.OnStartLoadingImage;

         this._composerStorage.ComposerInit += this.OnComposerInit;
         this._composerStorage.ComposerReinit += this.OnComposerReinit;
         this._composerStorage.ComposerCleaning += this.OnComposerCleaning;
         this._composerStorage.PresetApplied += this.OnPresetApplied;
         this._composerStorage.CurrentLayerChanged += this.OnComposerCurrentLayerChanged;
         this._composerStorage.LayerDisabled += this.UpdateLayerEnabled;
         this._composerStorage.LayerEnabled += this.UpdateLayerEnabled;

         this._overlayCategoryViewModelsFactory = overlayCategoryViewModelsFactory;

         this._eventAggregator.GetEvent<LayerRemoved>().Subscribe(this.UpdateLayersList);
         this._eventAggregator.GetEvent<LayerAdded>().Subscribe(this.OnLayerAdded);
         this._eventAggregator.GetEvent<LayerMoved>().Subscribe(this.OnLayerMoved);
      }

      /// <summary>
      /// Reselects only when the composer's current layer differs from the shown one, so a
      /// selection made here and echoed back by the composer is not applied twice.
      /// </summary>
      private void OnComposerCurrentLayerChanged(CurrentLayerChangedEventArgs e)
      {
         if (this.CurrentLayer?.Id != e.CurrentLayer?.Id)
         {
            this.SelectComposerCurrentLayer();
         }
      }

      private void OnPresetApplied()
      {
         this.ResetLayers();
      }

      public override void OnNavigateTo()
      {
         this.ResetLayers();
      }

      /// <summary>
      /// Shows the base-image placeholder as soon as an image starts loading, before any layer
      /// models exist.
      /// </summary>
      private void OnStartLoadingImage(string imageGuid, string imageFilePath)
      {
         this._baseLayerPreview = null;
         this.ShowPreviewForBaseLayer(imageFilePath);
      }

      /// <summary>
      /// An id that matches no row, or an empty id, leaves CurrentLayer null.
      /// </summary>
      private void SelectComposerCurrentLayer()
      {
         string layerId = this._layersModel.CurrentLayerId;
         if (!string.IsNullOrEmpty(layerId))
         {
            this.CurrentLayer = this.Layers?.FirstOrDefault(x => x.Id == layerId);
         }
         else
         {
            this.CurrentLayer = null;
         }
      }

      /// <summary>
      /// The model moves first; the rows are then re-sorted by Order, highest first, and the
      /// collection is replaced.
      /// </summary>
      private void MoveLayers(int sourceIdx, int destinationId)
      {
         this._layersModel.MoveLayers(sourceIdx, destinationId);
         this.Layers = this.Layers?.OrderByDescending(x => x.Order).ToObservableCollection();
      }

      /// <summary>
      /// The view reports top-first indexes, while the model counts the other way. With 3 rows,
      /// dragging from 0 to 2 gives source 2 and destination 0. A drop at the same place is
      /// ignored.
      /// </summary>
      private void OrderChangedCommandExecute(ItemMoveParameters parameters)
      {
         int sourceIdx = this.GetReversedIndex(parameters.FromIndex);
         int destinationIdx = this.GetReversedIndex(parameters.ToIndex);

         if (sourceIdx != destinationIdx)
         {
            this.MoveLayers(sourceIdx, destinationIdx);
         }
      }

      /// <summary>
      /// Sends to the composer only when it does not already hold this layer as current. Clearing
      /// the selection (null) never clears it in the composer.
      /// </summary>
      private void OnCurrentLayerChanged(LayerViewModel layer)
      {
         if (layer != null && this._layersModel.CurrentLayerId != layer.Id)
         {
            layer?.SetCurrentLayer();
         }
      }

      private void OnComposerInit(bool isRaw)
      {
         this._dispatcher.BeginInvoke(this.ResetLayers);
      }

      private void OnComposerReinit()
      {
         this._dispatcher.BeginInvoke(this.ResetLayers);
      }

      /// <summary>
      /// The Clear delegate is bound to the collection that exists at this moment, so the
      /// dispatched call empties that instance even if Layers is replaced before it runs.
      /// </summary>
      private void OnComposerCleaning(IImageComposer imageComposer)
      {
         if (this.Layers != null)
         {
            this._dispatcher.BeginInvoke(this.Layers.Clear);
         }
      }

      private void OnLayersCollectionChanged()
      {
         this._dispatcher.BeginInvoke(this.ResetLayers);
      }

      // selected layers are from Observable collection which had different types of items - casts are required
      private void OnSelectionChanged(object parameter)
      {
         if (parameter == null)
         {
            return;
         }

         // Only a collection of objects is handled; any other parameter type leaves the previous
         // selection in place. The current layer is added to the list but not flagged
         // IsMultiSelected, so only the extra rows get the multi-select look.
         if (parameter is ObservableCollection<object> objCollection)
         {   
            _selectedLayers.Clear();
            this.Layers?.ForEachNullSafe(x => x.IsMultiSelected = false);
            foreach (var obj in objCollection)
            {
               if (obj != null)
               {
                  if (obj is LayerViewModel vm)
                  {
                     if (vm != CurrentLayer)
                     {
                        vm.IsMultiSelected = true;
                     }
                     _selectedLayers.Add(vm);
                  }
               }
            }
         }
      }

      /// <summary>
      /// Builds a fresh row for every model layer and reverses the order so the model's last layer
      /// is shown first. It then reselects the composer's current layer on the new instances,
      /// because the old rows are discarded. A null or empty result falls back to the base-image
      /// placeholder for the image being loaded.
      /// </summary>
      private void ResetLayers()
      {
         IReadOnlyCollection<ILayerModel> layers = this._layersModel.GetLayers();

         this.Layers = layers?.Select(x => this.CreateLayerViewModel(x)).Reverse().ToObservableCollection();

         this.SelectComposerCurrentLayer();

         if (this.Layers == null || this.Layers.Count == 0)
         {
            this.ShowPreviewForBaseLayer(this._renderManager.LoadingImageFilePath);
         }
      }

      /// <summary>
      /// The add-layer view model is created on first use and reused afterwards, so its state
      /// carries over between openings.
      /// </summary>
      private void NewLayerCommandExecute()
      {
         if (this._newLayerViewModel == null)
         {
            this._newLayerViewModel = new AddNewLayerViewModel(
               this._overlaysStorage,
               this._eventAggregator,
               this._overlayCategoryViewModelsFactory,
               this._overlaysDeserializer,
               this._dispatcher,              
               this._applicationInfo);
         }

         this._tabNavigator.Navigate(this._newLayerViewModel);
         Analytics.Send(AnalyticsEventsEnum.Luminar_New_Layers);
      }

      private void UpdateLayersList()
      {
         this.ResetLayers();
      }

      private void OnLayerAdded()
      {
         this.UpdateLayersList();
      }

      /// <summary>
      /// The displayed order, sorted by Order highest first, is compared with the model's id order;
      /// the list is rebuilt only when the two sequences differ.
      /// </summary>
      private void OnLayerMoved()
      {
         // Calculate current IDs order
         var layerIds = this.Layers?.OrderByDescending(l => l.Order).Select(l => l.Id) ?? Enumerable.Empty<string>();

         var layerModels = this._layersModel.GetLayers()?.Select(l => l.Id) ?? Enumerable.Empty<string>();

         // Compare with our current layercollection order
         if (!layerIds.SequenceEqual(layerModels))
         {
            this.ResetLayers();
         }
      }

      /// <summary>
      /// Needs at least two selected layers. The merge is tried unless every selected layer is
      /// disabled, so one enabled layer is enough. A warning is shown when the merge is skipped,
      /// when there is no composer, or when the composer returns false.
      /// </summary>
      public void MergeLayers()
      {
         if (_selectedLayers.Count < 2)
         {
            return;
         }

         var mergeLayersResult = false;
         var hasDisabledLayers = _selectedLayers.All(x => !x.IsEnabled);
         if (!hasDisabledLayers)
         {
            mergeLayersResult = _composerStorage?.CurrentImageComposer?.MergeLayers(_selectedLayers.Select(x => x.Id).ToList()) ?? false;
         }

         if (!mergeLayersResult)
         {
            _dialogCreator.MessageBox.ShowWarning(TranslatorExtension.Translate("Layers couldn’t be merged"), TranslatorExtension.Translate("Something went wrong while merging the layers. Please try again."));
         }
      }

      /// <summary>
      /// Converts between top-first view indexes and model indexes: with Count 5, index 0 becomes 4
      /// and index 4 becomes 0.
      /// </summary>
      private int GetReversedIndex(int index)
      {
         return this.Layers.Count - index - 1;
      }

      /// <summary>
      /// The base layer reuses the cached base-image thumbnail when there is one. Every row gets
      /// this panel as its behavior so its merge entry calls MergeLayers here.
      /// </summary>
      private LayerViewModel CreateLayerViewModel(ILayerModel layerModel)
      {
         BitmapSource preview = layerModel?.IsBaseLayer ?? false
            ? this._baseLayerPreview ?? this.GetBitmap(layerModel?.Path)
            : this.GetBitmap(layerModel?.Path);
         var vm = new LayerViewModel(
            layerModel,
            preview,
            this._historyService,
            this._layerCreator,
            this._composerStorage,
            this._instrumentCollapser);
         vm.AddBehavior(this);
         return vm;
      }

      /// <summary>
      /// Replaces the whole list with one preview-only row and selects it. If the thumbnail cannot
      /// be loaded, the list and selection are left as they were.
      /// </summary>
      private void ShowPreviewForBaseLayer(string imageFilePath)
      {
         this._baseLayerPreview = this.GetBitmap(imageFilePath);
         if (this._baseLayerPreview != null)
         {
            var layerViewModel = new LayerViewModel(this._baseLayerPreview, this._historyService, this._layerCreator, this._composerStorage, this._instrumentCollapser);
            
            this.Layers = new ObservableCollection<LayerViewModel>
            {
               layerViewModel,
            };

            this.CurrentLayer = layerViewModel;
         }
      }

      /// <summary>
      /// Returns null for an empty path or when the loader gives back something other than a
      /// BitmapPreviewImage. Freezing makes the bitmap read-only and usable from threads other than
      /// the one that created it.
      /// </summary>
      private BitmapSource GetBitmap(string path)
      {
         BitmapSource preview = null;
         if (!string.IsNullOrEmpty(path))
         {
            preview = (this._previewLoader.GetPreview(path, this._previewSize, true) as BitmapPreviewImage)?.Source;
            if (preview?.CanFreeze == true)
            {
               preview.Freeze();
            }
         }

         return preview;
      }

      /// <summary>
      /// Shared handler for layer enabled and disabled events; an id with no matching row is
      /// ignored.
      /// </summary>
      private void UpdateLayerEnabled(string layerId)
      {
         this.Layers?.FirstOrDefault(x => x.Id == layerId)?.UpdateIsEnabled();
      }
   }
}
