/*
 * Drives the looks panel. It holds the item view models for the selected group, the current
 * selection and the empty-list message, and relays work to a PresetsListModel built from the
 * injected services. Init wires the shared preset commands (set, next, previous, create) to local
 * methods, subscribes to the model's document, layer, history, group and preview events, and loads
 * the group the model reports as selected. Most of those events follow one sequence: rebuild the
 * list for the active group, pick the item that matches the current layer, then pass the item
 * models back through ChangeDocumentAsync. Setting SelectedItem reports the selection to the
 * model; changing SelectedIndex refreshes whether the overlay command can run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Common.Core.DataModels;
using Common.Core.DataModels.Parameters;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Logics;
using Common.Infrastructure.MenuItems;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Abstract;
using Common.MVVM;
using Common.MVVM.DataModels;
using Common.PresetsList.Models;
using Common.PresetsList.Views;
using Common.Settings;
using Prism.Commands;
using Common.Localizer.Helpers;
using Unity;
using Common.Core.Containers;
using static Common.Core.Containers.AppStorages;
using Common.Core.Helpers.OperationsHelper;

namespace Common.PresetsList.ViewModels
{
    // View Model
    public class PresetsListViewModel : ObservableItem
    {
        #region private fields

        /// <summary>
        /// Every storage, selection and document operation goes through this model. The item view
        /// models reach it only through this class.
        /// </summary>
        private readonly PresetsListModel    _model;

        private  DelegateCommand           _overlayPresetCommand;

        private ObservableCollection<ICommonMenuItem> _popupMenuLooksSettings;
        /// <summary>
        /// Assigned in Init together with its callbacks. UpdatePresetsFromCurrentLayerAsync and
        /// UpdateListName read its SelectedGroup, so it must exist before those run.
        /// </summary>
        private GroupPresetsViewModel        _groupPresetsViewModel;

        /// <summary>
        /// -1 means nothing is selected. Init, deletion, document unload and a failed layer match
        /// all set it to -1.
        /// </summary>
        private  int                   _selectedIndex;
        private  PresetItemViewModel   _selectedItem;
        /// <summary>
        /// Message shown under an empty list; it is the empty string whenever there is nothing to
        /// show.
        /// </summary>
        private string                 _emptyListName;

        #endregion

        #region public properties
        /// <summary>
        /// Unity builds the view model through this constructor. Init is async void and not
        /// awaited, so the constructor returns before the first group's presets are loaded.
        /// </summary>
        [InjectionConstructor]
        public PresetsListViewModel(IPresetsService presetsService, IPresetsManager presetsManager,
            ILayersManager layersManager)
        {
            _model = new PresetsListModel(presetsService, presetsManager, layersManager, AppSettings.ProcessingSettings);
            Init();
        }

        /// <summary>
        /// Created once in Init. UpdatePresetItems clears and refills it rather than replacing it,
        /// so views bound to the collection keep their binding.
        /// </summary>
        public ObservableCollection<PresetItemViewModel> PresetItems { get; set; }

        public ObservableCollection<ICommonMenuItem> PopupMenuLooksSettings
        {
            get => _popupMenuLooksSettings;
            set
            {
                _popupMenuLooksSettings = value;
                RaisePropertyChanged(() => PopupMenuLooksSettings);
            }
        }

        public string EmptyListName
        {
            get => _emptyListName;
            set
            {
                if (_emptyListName != value)
                {
                    _emptyListName = value;
                    RaisePropertyChanged(() => EmptyListName);
                }
            }
        }

        public GroupPresetsViewModel GroupPresetsViewModel
        {
            get => _groupPresetsViewModel;
            set
            {
                if (_groupPresetsViewModel != value)
                {
                    _groupPresetsViewModel = value;
                    RaisePropertyChanged(() => GroupPresetsViewModel);
                }
            }
        }

        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                // Only a real change raises the notification and refreshes the overlay command.
                // SelectedItem is not touched here.
                if (_selectedIndex != value)
                {
                    _selectedIndex = value;
                    RaisePropertyChanged(() => SelectedIndex);
                    OnSelectedPresetChanged();
                }
            }
        }

        public PresetItemViewModel SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    // The model is told before the change is raised; a null item reports a null
                    // model, which clears the model's selection. SelectPreset does not wait for
                    // the model to finish.
                    SelectPreset(_model, _selectedItem);
                    RaisePropertyChanged(() => SelectedItem);
                }
            }
        }

        public DelegateCommand OverlayPresetCommand =>
            _overlayPresetCommand ?? (_overlayPresetCommand =
                new DelegateCommand(OverlayPresetCommandExecute, OverlayPresetCommandCanExecute));

        #endregion

        #region internal methods

        internal void RenamePreset(PresetItemViewModel itemViewModel)
        {
            // A fresh dialog view model from the container is seeded with the current name.
            var viewModel = IOContainer.Instance.Resolve<RenamePresetViewModel>();
            viewModel.Name = itemViewModel.Name;

            var renameView = new RenamePresetView { DataContext = viewModel };
            var result = renameView.ShowView();

            // Closing the dialog without confirming (null or false) leaves the name unchanged.
            if (!result.HasValue || !result.Value)
            {
                return;
            }

            // Illegal characters are replaced before the name reaches storage.
            var newName = viewModel.Name.ReplaceIllegalChartersInPresetName();

            // When the model reports failure, the item keeps its old name and the user is offered
            // a restart with administrator rights.
            if (_model.RenamePreset(itemViewModel.Model, newName))
            {
                itemViewModel.Name = newName;
            }
            else
            {
                AskAdminPermission(_model);
            }
        }

        internal void UpdateFavorite(IFiltersGroupDTO preset, bool value)
        {
            _model.UpdateFavorite(preset, value);

            // if we remove look from favorites, it is removed from the list
            if (!value && _model.GetSelectedPresetGroup() == (int)PresetGroupEnum.Favorite)
            {
                // The item is matched by Uuid; a missing item is simply skipped.
                var itemForDelete = PresetItems.FirstOrDefault(i => i.Model.DTO.Uuid.Equals(preset.Uuid));
                if (itemForDelete != null)
                {
                    PresetItems.Remove(itemForDelete);
                }
            }
        }

        internal void CopyCustomPreset(IFiltersGroupDTO preset, string newPlacePath)
        {
            // A false result from the copy leads to the administrator prompt.
            if (!_model.CopyCustomPreset(preset, newPlacePath))
            {
                AskAdminPermission(_model);
            }
        }

        internal void DeletePreset(PresetItemViewModel itemModel)
        {
            // Removes the stored preset, then clears the selection and drops the item from the
            // list.
            _model.DeleteCustomPreset(itemModel.Model.DTO);
            OnDeletePreset(this, itemModel);
        }

        internal async void UpdatePreset(PresetItemViewModel itemViewModel)
        {
            // Delete comes first, then the preset is recreated under the same name from the
            // current settings. If the model returns null, the preset stays deleted and nothing is
            // inserted.
            _model.DeleteCustomPreset(itemViewModel.Model.DTO);
            OnDeletePreset(this, itemViewModel);
            var updatedPresetModel = await _model.UpdatePresetAsync(itemViewModel.Model.DTO.Name);
            if (updatedPresetModel != null)
            {
                // The new item goes back at the position the model reports.
                PresetItems.Insert(updatedPresetModel.Position, new PresetItemViewModel(this, updatedPresetModel));
            }
        }

        internal void PreviewUpdateAmount(PresetItemModel itemModel)
        {
            // Previews the item's amount without committing it; UpdatePresetAmount is the
            // committing counterpart.
            _model.PreviewUpdateAmount(itemModel);
        }

        internal void UpdatePresetAmount(PresetItemModel itemModel)
        {
            _model.UpdatePresetAmount(itemModel);
        }

        #endregion

        #region private methods

        // init
        private async void Init()
        {
            // Created before any handler is attached, so every later handler finds a collection.
            PresetItems = new ObservableCollection<PresetItemViewModel>();

            // These commands live in a shared mediator; assigning ActionExecute routes their
            // execution to this list.
            var presetsManager = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().PresetsCommands;

            presetsManager.SetPreset.ActionExecute = SelectPresetByIndex;
            presetsManager.SelectNext.ActionExecute = SelectNext;
            presetsManager.SelectPrevious.ActionExecute = SelectPrevious;
            presetsManager.CreatePreset.ActionExecute = CreatePreset;

            _model.DocumentLoaded += OnDocumentLoaded;
            _model.DocumentUnloaded += OnDocumentUnloaded;
            _model.CurrentLayerCanged += OnCurrentLayerChanged;
            _model.FiltersAmountChanged += OnFiltersAmountChanged;
            _model.FiltersInLayerCanged += OnFiltersInLayerChanged;
            _model.GroupPresetChanged += OnGroupPresetChanged;
            _model.RequestPreviewUpdate += OnRequestPreviewUpdate;
            _model.HistoryStepChanged += OnHistoryStepChanged;

            // The group panel reports selection changes and pack deletions back through these two
            // callbacks.
            _groupPresetsViewModel = new GroupPresetsViewModel(_model)
            {
                SelectedGroupChanged = SelectedGroupChanged,
                DeleteGroup = DeletePresetsPack
            };

            // The menu label depends on which application is running.
            var overlayPreset = ApplicationHelper.Instance.IsAurora
                    ? TranslatorExtension.Translate("+ Overlay Aurora HDR Look")
                    : TranslatorExtension.Translate("+ Overlay Luminar Look");
            PopupMenuLooksSettings = new ObservableCollection<ICommonMenuItem>
            {
                new MenuSelectableItem(overlayPreset, OverlayPresetCommand)
            };

            var id = _model.GetSelectedPresetGroup();
            var items = await _model.CreateOrUpdateGroupPresetAsync(id);
            UpdatePresetItems(this, _model, items, id);
            // _selectedIndex starts at 0, so setting -1 is a real change. It raises the
            // notification and disables the overlay command.
            SelectedIndex = -1;
        }

        private async void OnHistoryStepChanged(bool canUpdate)
        {
            // Nothing is refreshed when the model reports that the step cannot be applied.
            if (canUpdate)
            {
                await UpdatePresetsFromCurrentLayerAsync(this, _model, SelectedItem);
                TrySelectPresetForLayer();
            }
        }
        
        private async void OnRequestPreviewUpdate()
        {
            await UpdatePresetsFromCurrentLayerAsync(this, _model, SelectedItem);
            // Passes the models of the rebuilt list, not the list that existed before the event.
            await _model.ChangeDocumentAsync(GetModels(PresetItems));
        }

        private async void CreatePreset((string name, bool onlySelectedMask) param)
        {
            var createdModel = await _model.CreatePresetAsync(param.name, param.onlySelectedMask);
            if (createdModel != null)
            {
                var createdItem = new PresetItemViewModel(this, createdModel);
                // An out-of-range position is appended instead. For example, Position 5 with 3
                // items adds the item at index 3.
                if (createdModel.Position >= 0 && createdModel.Position < PresetItems.Count)
                {
                    PresetItems.Insert(createdModel.Position, createdItem);
                }
                else
                {
                    PresetItems.Add(createdItem);
                }

                // The new preset becomes the selection wherever it landed.
                SelectedIndex = PresetItems.IndexOf(createdItem);
            }
        }

        private void OnFiltersInLayerChanged(ILayer layer)
        {
            TrySelectPresetForLayer();
        }

        private void OnFiltersAmountChanged(FiltersAmountChangedParameters parameters)
        {
            if (parameters != null && SelectedItem != null)
            {
                // Scaled by 100 and truncated by the cast: an amount of 0.756 becomes 75.
                SelectedItem.Amount = (int)(parameters.Amount * 100);
            }
        }

        private async void OnCurrentLayerChanged(ILayer layer)
        {
            await UpdatePresetsFromCurrentLayerAsync(this, _model, SelectedItem);
            TrySelectPresetForLayer();
            await _model.ChangeDocumentAsync(GetModels(PresetItems));
        }

        private async void OnDocumentLoaded(IImageDocument document)
        {
            // A null document is ignored.
            if (document == null)
            {
                return;
            }

            // Lets the preview refresh once the image reaches a valid initial state.
            // OnDocumentUnloaded removes this handler.
            document.ImageStorage.ImageState.ImageLoadStateChanged += OnImageLoadStateChanged;

            await UpdatePresetsFromCurrentLayerAsync(this, _model, SelectedItem);
            TrySelectPresetForLayer();
            await _model.ChangeDocumentAsync(GetModels(PresetItems));
        }

        private async void OnDocumentUnloaded(IImageDocument document)
        {
            // Each link is null-checked because unloading may pass a document without storage or
            // state.
            if (document?.ImageStorage?.ImageState != null)
            {
                document.ImageStorage.ImageState.ImageLoadStateChanged -= OnImageLoadStateChanged;
            }

            // Selection is cleared before the model learns about the change.
            SelectedIndex = -1;
            await _model.ChangeDocumentAsync(GetModels(PresetItems));
        }

        private void OnImageLoadStateChanged(ImageLoadState state)
        {
            if (state.IsValidInitialState)
            {
                RequestToUpdatePreview(_model, GetModels(PresetItems));
            }
        }

        private void TrySelectPresetForLayer()
        {
            // The model looks up, among the current items, the preset applied to the current
            // layer.
            var preset = _model.GetPresetForCurrentLayer(PresetItems);
            if (preset != null)
            {
                SelectedIndex = PresetItems.IndexOf(preset);
                // The matched item's amount is overwritten with the amount stored for the layer.
                SelectedItem.Amount = _model.GetPresetAmountForLayer();
            }
            else
            {
                SelectedIndex = -1;
            }
        }

        private static IEnumerable<PresetItemModel> GetModels(IEnumerable<PresetItemViewModel> viewModels)
        {
            // The projection is lazy, so it reflects PresetItems as it is when the consumer
            // enumerates it.
            return viewModels.Select(i => i.Model);
        }

        private static async void SelectPreset(PresetsListModel model, PresetItemViewModel presetItem)
        {
            await model.PresetSelectedAsync(presetItem?.Model);
        }

        private void SelectPrevious()
        {
            // Clamped at 0, so from -1 the first item becomes selected: Max(-2, 0) = 0.
            SelectedIndex = Math.Max(SelectedIndex - 1, 0);
        }

        private void SelectNext()
        {
            // Clamped at the last index. On an empty list Count - 1 is -1, so the selection stays
            // at -1.
            SelectedIndex = Math.Min(SelectedIndex + 1, PresetItems.Count - 1);
        }

        private void SelectPresetByIndex(int index)
        {
            // Indexes outside the list are ignored.
            if (index < 0 || index > PresetItems.Count - 1)
            {
                return;
            }

            // Setting the index that is already selected toggles it off.
            if (SelectedIndex != index)
            {
                SelectedIndex = index;
            }
            else
            {
                SelectedIndex = -1;
            }
        }

        private async void OnGroupPresetChanged((int groupId, IEnumerable<GroupPreset> groupsPreset, string copyTo) param)
        {
            // A null group list means no change at all.
            if (param.groupsPreset != null)
            {
                _groupPresetsViewModel.SetGroupsPreset(param.groupsPreset);

                // The list is rebuilt, the choice saved and the import message shown only when the
                // reported group differs from the model's selected group.
                if (param.groupId != _model.GetSelectedPresetGroup())
                {
                    CommonSettings.Instance.SetLastSelectedGroupPresetId(param.groupId);
                    await UpdatePresetsFromCurrentLayerAsync(this, _model, SelectedItem);
                    _model.UpdatePreviews(GetModels(PresetItems));

                    // A non-empty copyTo path triggers a message naming the added pack by its file
                    // name without extension.
                    if (!string.IsNullOrEmpty(param.copyTo))
                    {
                        var message = ApplicationHelper.Instance.IsAurora
                            ? "'" + Path.GetFileNameWithoutExtension(param.copyTo) + "'" + TranslatorExtension.Translate(
                                " has been successfully added.\\nYou can access these Aurora HDR looks from the Aurora HDR looks panel.")
                            : "'" + Path.GetFileNameWithoutExtension(param.copyTo) + "'" +
                              TranslatorExtension.Translate(
                                  " has been successfully added.\\nYou can access these Luminar looks from the Luminar looks panel.");

                        var caption = ApplicationHelper.Instance.AppInfo.AppName;
                        MessageBox.Show(message, caption);
                    }
                }
            }
        }

        private static async Task UpdatePresetsFromCurrentLayerAsync(PresetsListViewModel viewModel,
                                                                     PresetsListModel model,
                                                                     PresetItemViewModel presetItem)
        {
            var currentGroupId =  viewModel.GroupPresetsViewModel.SelectedGroup.IdGroup;
            // Favorite and All are kept as they are. Any other group is replaced by the group the
            // model reads from the document.
            var id = (currentGroupId == (int)PresetGroupEnum.Favorite ||
                      currentGroupId == (int)PresetGroupEnum.All)
                      ? currentGroupId
                      : model.GetSelectedPresetGroupFromDocument();
            // UpdatePresetItems handles a null result by keeping the current items.
            var items = await model.CreateOrUpdateGroupPresetAsync(id);
            UpdatePresetItems(viewModel, model, items, id);
        }

        private static void OnDeletePreset(PresetsListViewModel listViewModel, PresetItemViewModel itemViewModel)
        {
            if (listViewModel.PresetItems == null)
            {
                return;
            }

            if (itemViewModel == null)
            {
                return;
            }

            // Selection is cleared first, even when the item turns out not to be in the list.
            listViewModel.SelectedIndex = -1;
            var viewItem = listViewModel.PresetItems.FirstOrDefault(item => item.Equals(itemViewModel));

            if (viewItem == null)
            {
                return;
            }

            listViewModel.PresetItems.Remove(viewItem);
            // Refreshes the empty-list message, since the removal may have emptied the list.
            UpdateListName(listViewModel);
        }

        private static void RequestToUpdatePreview(PresetsListModel model, IEnumerable<PresetItemModel> list)
        {
            model.UpdatePreviewPreset(list);
        }

        // events
        private async void SelectedGroupChanged(int idGroup)
        {
            // The group choice is saved before the group's presets are loaded.
            CommonSettings.Instance.SetLastSelectedGroupPresetId(idGroup);
            var items = await _model.CreateOrUpdateGroupPresetAsync(idGroup);
            UpdatePresetItems(this, _model, items, idGroup);
        }

        private static void UpdatePresetItems(PresetsListViewModel viewModel, 
                                                PresetsListModel model, 
                                                IEnumerable<PresetItemModel> itemModels,
                                                int groupID)
        {
            // A null result keeps the current items, but the group highlight and message are still
            // refreshed.
            if (itemModels != null)
            {
                viewModel.PresetItems.Clear();
                foreach (var itemModel in itemModels)
                {
                    var viewModelItem = new PresetItemViewModel(viewModel, itemModel);
                    viewModel.PresetItems.Add(viewModelItem);
                }
            }

            viewModel.GroupPresetsViewModel.SelectGroupInUi(groupID);
            UpdateListName(viewModel);
        }

        private static void UpdateListName(PresetsListViewModel viewModel)
        {
            // A non-empty list, or no selected group, means no message.
            if (viewModel.PresetItems.Count > 0 || viewModel.GroupPresetsViewModel.SelectedGroup == null)
            {
                viewModel.EmptyListName = string.Empty;
                return;
            }
            
            // Only the User and Favorite groups have an empty-list message; any other group clears
            // it.
            switch (viewModel.GroupPresetsViewModel.SelectedGroup.IdGroup)
            {
                case (int)PresetGroupEnum.User:
                    viewModel.EmptyListName = ApplicationHelper.Instance.IsAurora ?
                        TranslatorExtension.Translate("You have no custom user Aurora HDR looks") :
                        TranslatorExtension.Translate("You have no custom user Luminar Looks");
                    break;
                case (int)PresetGroupEnum.Favorite:
                    viewModel.EmptyListName = ApplicationHelper.Instance.IsAurora ? 
                        TranslatorExtension.Translate("You have no favorite Aurora HDR looks") :
                        TranslatorExtension.Translate("You have no favorite Luminar Looks");
                    break;
                default:
                    viewModel.EmptyListName = string.Empty;
                    break;
            }
        }

        private void DeletePresetsPack(GroupPreset @group)
        {
            // Only the model is told; no list update or message happens here.
            _model.DeleteCustomPresetsGroup(@group);
        }

        private void OnSelectedPresetChanged()
        {
            // Lets bound menu items re-query OverlayPresetCommandCanExecute after the selection
            // changes.
            OverlayPresetCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Overlay preset
        /// </summary>
        private void OverlayPresetCommandExecute()
        {
            try
            {
                // A cancelled overlay is swallowed silently.
                _model.OverlayPreset();
            }
            catch (OperationCanceledException)
            {}
        }

        private bool OverlayPresetCommandCanExecute()
        {
            // The overlay is enabled only while some index is selected.
            return SelectedIndex >= 0;
        }

        // ask to restart as administrator
        private static void AskAdminPermission(PresetsListModel model)
        {
            // OK restarts the application with administrator rights; Cancel does nothing.
            if (MessageBox.Show(string.Format(TranslatorExtension.ReplaceAppName(TranslatorExtension.Translate("You need to run <AppName> as Administrator. Application will restart and system may ask you Administrator password to perform this action."))),
                "",
                MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                model.RestartAppWithAdminRights();
            }
        }
        #endregion
    }
}
