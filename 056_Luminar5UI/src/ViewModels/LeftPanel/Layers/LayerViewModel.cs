/*
 * Represents one row of the layers panel, wrapping a single layer model and sending the row's
 * commands to the image composer and the layer manipulator. Each command first collapses the last
 * expanded instrument and then acts. Show and hide go through the history service as a do/undo
 * pair. Merge is handed to the behavior set by AddBehavior, because merging needs the panel's
 * multi-selection rather than this one row. A second constructor builds a row with no layer model,
 * used only to show a base-image preview; it has no commands and an empty context menu.
 */
namespace Luminar5.UI.ViewModels.LeftPanel.Layers
{
   using Common.Core.Interfaces;
   using Common.Core.Interfaces.Instruments;
   using Common.Core.Models.History;
   using Common.Enums.Analytics;
   using Common.Infrastructure.Common.Errors;
   using Common.Infrastructure.ImageProcessing;
   using Common.Infrastructure.ImageProcessing.Layers;
   using Common.Infrastructure.Logics.Special;
   using Common.Infrastructure.Pipeline.Mask;
   using Common.Localizer.Helpers;
   using Common.MVVM;
   using Common.MVVM.Commands;
   using Common.UI.DataModels;
   using Common.Infrastructure.MenuItems;
   using Common.Web.Helpers;
   using Luminar5.UI.Intefaces;
   using System;
   using System.Collections.ObjectModel;
   using System.Linq.Expressions;
   using System.Threading.Tasks;
   using System.Windows.Media.Imaging;

   /// <summary>
   /// Most members read _layerModel with null checks, because the preview-only row has no model.
   /// </summary>
   public class LayerViewModel : ObservableItem
   {
      private readonly ILayerModel _layerModel;
      private readonly IImageOperationManager _historyService;
      private readonly ILayerManipulator _layerManipulator;
      private readonly IImageComposerStorage _composerStorage;
      private readonly IInstrumentCollapser _instrumentCollapser;
      private readonly AsyncCommand _duplicateLayerCommand;
      private readonly AsyncCommand _removeLayerCommand;
      private readonly AsyncCommand _layerAvailabilityCommand;
      private readonly AsyncCommand _mergeLayersCommand;

      private ObservableCollection<ICommonMenuItem> _contextMenuItems;
      private ObservableCollection<ICommonMenuItem> _mergeContextMenuItems;
      private BitmapSource _preview;
      private ICommonMenuItem _availabilityMenuItem;
      private int _order;
      private bool _isMultiSelected;

      private ILayersViewModelBehavior _layersViewModelBehavior;

      /// <summary>
      /// Null for the preview-only row, so it never matches a real layer id in lookups.
      /// </summary>
      public string Id
      {
         get { return this._layerModel?.Id; }
      }

      public string Name { get; }

      /// <summary>
      /// Defaults to true when there is no model, so the preview-only row is never shown as hidden.
      /// </summary>
      public bool IsEnabled
      {
         get { return this._layerModel?.IsEnabled ?? true; }
      }

      public ObservableCollection<ICommonMenuItem> ContextMenuItems
      {
         get
         {
            // Built once and cached. The Remove entry depends on this row's own layer.
            return this._contextMenuItems ?? (this._contextMenuItems = this._layerModel != null
                  ? this.GetContextMenuItems()
                  : new ObservableCollection<ICommonMenuItem>());
         }
      }

      /// <summary>
      /// Built once on first read; its only entry runs the merge command.
      /// </summary>
      public ObservableCollection<ICommonMenuItem> MergeContextMenuItems
      {
         get
         {
            return this._mergeContextMenuItems ?? (this._mergeContextMenuItems = this.GetMergeContextMenuItems());
         }
      }

      public BitmapSource Preview
      {
         get { return this._preview; }
         set { this.SetProperty(ref this._preview, value); }
      }

      public int Order
      {
         get { return this._order; }
         set { this.SetProperty(ref this._order, value); }
      }

      public bool IsMultiSelected 
      { 
         get => _isMultiSelected;
         set => this.SetProperty(ref this._isMultiSelected, value);
      } 

      /// <summary>
      /// Row for a real layer: it sets Order to -1 and creates the four command objects that the
      /// menu entries use.
      /// </summary>
      public LayerViewModel(ILayerModel layerModel,
         BitmapSource preview,
         IImageOperationManager historyService,
         ILayerManipulator layerManipulator,
         IImageComposerStorage composerStorage,
         IInstrumentCollapser instrumentCollapser): this(historyService, layerManipulator, composerStorage, instrumentCollapser)
      {
         this._layerModel = layerModel;
         this.Preview = preview;
         this._order = -1;

         // Name is the original resource name that the cache manager maps to the layer's file
         // name, used only when the current composer is the Luminar5 ImageComposer and a non-empty
         // name comes back; otherwise it is the file name itself.
         var layerFileName = this._layerModel.GetLayerFileName();
         var originalName = (composerStorage.CurrentImageComposer as Luminar5.Core.ImageProcessing.ImageComposer)?.CacheManager.GetOriginalNameToResourceByCacheName(layerFileName);
         this.Name = string.IsNullOrEmpty(originalName) ? layerFileName : originalName;
         this._duplicateLayerCommand = new AsyncCommand(this.DuplicateLayerExecuteAsync);
         this._removeLayerCommand = new AsyncCommand(this.RemoveLayerExecuteAsync);
         this._mergeLayersCommand = new AsyncCommand(this.MergeLayersExecuteAsync);
         this._layerAvailabilityCommand = new AsyncCommand(this.AvailabilityExecuteAsync);
      }

      /// <summary>
      /// Preview-only row: it has no layer model and no commands, and Order is 0.
      /// </summary>
      public LayerViewModel(BitmapSource preview,
         IImageOperationManager historyService,
         ILayerManipulator layerManipulator,
         IImageComposerStorage composerStorage,
         IInstrumentCollapser instrumentCollapser): this(historyService, layerManipulator, composerStorage, instrumentCollapser)
      {
         this.Preview = preview;
         this._order = 0;
      }

      /// <summary>
      /// Only the first behavior is kept and later calls are ignored, so MergeLayers goes to the
      /// owning panel that called this first.
      /// </summary>
      public void AddBehavior(ILayersViewModelBehavior layersViewModelBehavior)
      {
         if (this._layersViewModelBehavior == null)
         {
            this._layersViewModelBehavior = layersViewModelBehavior;
         }
      }

      /// <summary>
      /// Shared constructor that only stores the services; both public constructors chain to it.
      /// </summary>
      private LayerViewModel(IImageOperationManager historyService,
         ILayerManipulator layerManipulator,
         IImageComposerStorage composerStorage,
         IInstrumentCollapser instrumentCollapser)
      {
         this._historyService = historyService;
         this._layerManipulator = layerManipulator;
         this._composerStorage = composerStorage;
         this._instrumentCollapser = instrumentCollapser;
      }

      public void SetCurrentLayer()
      {
         // The preview-only row has no layer to select, so nothing is sent to the composer or to
         // analytics.
         if (this._layerModel != null)
         {
            this._composerStorage.CurrentImageComposer?.SetCurrentLayer(this._layerModel);

            Analytics.Send(AnalyticsEventsEnum.Layer_Selected, AnalyticsEventCategory.Layers);
         }
      }

      /// <summary>
      /// Chooses the direction from the layer's state at the moment of the click: an enabled layer
      /// gets a recorded disable, a disabled one a recorded enable.
      /// </summary>
      private async Task AvailabilityExecuteAsync()
      {
         await this._instrumentCollapser.CollapseLastExpandedAsync();

         if (this._layerModel.IsEnabled)
         {
            this.DisableLayerExecute();
         }
         else
         {
            this.EnableLayerExecute();
         }
      }

      private void DisableLayer(string layerId)
      {
         this._composerStorage.CurrentImageComposer?.DisableLayer(layerId, this.Name);
      }

      private void EnableLayer(string layerId)
      {
         this._composerStorage.CurrentImageComposer?.EnabledLayer(layerId, this.Name);
      }

      /// <summary>
      /// The id is copied into a local so that both the forward and back delegates always target
      /// this layer, however long the history keeps them. The back delegate is the exact opposite
      /// of the forward one.
      /// </summary>
      private void DisableLayerExecute()
      {
         var layerId = this._layerModel.Id;
         Func<Task> forwardFunc = () => { this.DisableLayer(layerId); return Task.CompletedTask; };
         Func<Task> backFunc = () => { this.EnableLayer(layerId); return Task.CompletedTask; };

         this._historyService.RecordAction(forwardFunc, backFunc);
      }

      /// <summary>
      /// Mirror of DisableLayerExecute: forward enables, back disables, both with the captured id.
      /// </summary>
      private void EnableLayerExecute()
      {
         var layerId = this._layerModel.Id;
         Func<Task> forwardFunc = () => { this.EnableLayer(layerId);   return Task.CompletedTask; };
         Func<Task> backFunc =    () => { this.DisableLayer(layerId);  return Task.CompletedTask; } ;

         this._historyService.RecordAction(forwardFunc, backFunc);
      }

      /// <summary>
      /// Does nothing when no behavior has been added, for example on a row that was not built by
      /// the panel.
      /// </summary>
      private async Task MergeLayersExecuteAsync()
      {
         await this._instrumentCollapser.CollapseLastExpandedAsync();

         this._layersViewModelBehavior?.MergeLayers();
      }

      private async Task RemoveLayerExecuteAsync()
      {
         await this._instrumentCollapser.CollapseLastExpandedAsync();

         this._layerManipulator.RemoveLayer(this._layerModel.Id, this.Name);
      }

      private async Task DuplicateLayerExecuteAsync()
      {
         await this._instrumentCollapser.CollapseLastExpandedAsync();

         this._layerManipulator.DublicateLayer(this._layerModel.Id, this.Name);
      }

      /// <summary>
      /// Label of the show/hide entry follows the current state, so "Hide Layer" appears while the
      /// layer is enabled.
      /// </summary>
      private string GetAvailabilityMenuItemName()
      {
         return this._layerModel.IsEnabled
            ? TranslatorExtension.Translate("Hide Layer")
            : TranslatorExtension.Translate("Show Layer");
      }

      private ObservableCollection<ICommonMenuItem> GetMergeContextMenuItems()
      {
         return new ObservableCollection<ICommonMenuItem>
            {
               new SelectableMenuItem(TranslatorExtension.Translate("Merge Layers"), this._mergeLayersCommand),
            };
      }

      /// <summary>
      /// The availability item is kept in a field so that UpdateIsEnabled can rename it later
      /// without rebuilding the menu. Entry order is show/hide, then Remove (only for non-base
      /// layers), then Duplicate.
      /// </summary>
      private ObservableCollection<ICommonMenuItem> GetContextMenuItems()
      {
         this._availabilityMenuItem = new SelectableMenuItem(this.GetAvailabilityMenuItemName(), this._layerAvailabilityCommand);

         var contextMenuItems = new ObservableCollection<ICommonMenuItem>
         {
            this._availabilityMenuItem,
         };

         // Checks this row's own layer, so the cached menu does not depend on which layer is
         // current. Remove is offered for every layer except the base layer.
         if (!this._layerModel.IsBaseLayer)
         {
            contextMenuItems.Add(new SelectableMenuItem(TranslatorExtension.Translate("Remove Layer"), this._removeLayerCommand));
         }

         contextMenuItems.Add(new SelectableMenuItem(TranslatorExtension.Translate("Duplicate Layer"), this._duplicateLayerCommand));

         return contextMenuItems;
      }

      /// <summary>
      /// Called when the composer reports that this layer was enabled or disabled. It raises
      /// IsEnabled and renames the show/hide entry, but only if the context menu has already been
      /// built; otherwise the label is built correctly on first read.
      /// </summary>
      internal void UpdateIsEnabled()
      {
         this.RaisePropertyChanged(nameof(this.IsEnabled));

         if (this._availabilityMenuItem != null)
         {
            this._availabilityMenuItem.Name = this.GetAvailabilityMenuItemName();
         }
      }
   }
}
