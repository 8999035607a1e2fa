/*
 * Presents one preset model as an item in the presets list. It mirrors the model's name, favorite
 * flag and picture, and keeps its own strength value. Commands and context-menu actions are
 * forwarded to the owning PresetsListViewModel, which does the storage and document work. The
 * model's ImageSourceChanged event feeds PictureSource, so the picture follows the model from
 * construction on. Only user presets get a context menu (update, delete, rename, show in folder,
 * export); for other presets PopupMenuLayerSettings stays null.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using Common.Core.Containers;
using static Common.Core.Containers.AppStorages;
using Common.Core.DataModels;
using Common.Core.Helpers.OperationsHelper;
using Common.Infrastructure.MenuItems;
using Common.MVVM;
using Common.MVVM.DataModels;
using Common.PresetsList.Models;
using Common.PresetsList.Views;
using Prism.Commands;
using Common.Localizer.Helpers;


namespace Common.PresetsList.ViewModels
{
    public class PresetItemViewModel : ObservableItem
    {
        #region private fields

        /// <summary>
        /// Owning list; IsFavorite and every command except show-in-folder call into it. It is not
        /// null-checked here, so a null parent fails only when one of those paths runs.
        /// </summary>
        private readonly PresetsListViewModel _parent;

        private BitmapSource _pictureSource;
        private ObservableCollection<ICommonMenuItem> _popupMenuLayerSettings;
        /// <summary>
        /// Strength in percent, starting at 100; the list sets it as the layer amount times 100, so
        /// 0.75 shows as 75.
        /// </summary>
        private int _amount = 100;

        private DelegateCommand _amountChangedCommand;
        private DelegateCommand _previewAmountChangedCommand;
        private DelegateCommand _updateWithCurrentSettingsCommand;
        private DelegateCommand _deleteCommand;
        private DelegateCommand _renameCommand;
        private DelegateCommand _showInFolderCommand;
        private DelegateCommand _exportCommand;

        #endregion

        #region ctor

        public PresetItemViewModel(PresetsListViewModel parent, PresetItemModel model)
        {
            Model = model ?? throw new ArgumentNullException(nameof(model));
            _parent = parent;

            // Keeps PictureSource in step with image updates that the model raises after
            // construction.
            Model.ImageSourceChanged += OnImageSourceChanged;

            // Must run after Model is assigned, because the menu is built only when
            // Model.IsUserPreset is true.
            InitPresetMenuModel();
        }

        #endregion

        #region public properties

        public bool IsUserPreset => Model.IsUserPreset;

        public PresetItemModel Model { get; }

        public BitmapSource PictureSource
        {
            get => _pictureSource;
            set
            {
                if (_pictureSource != value)
                {
                    _pictureSource = value;
                    RaisePropertyChanged(() => PictureSource);
                }
            }
        }

        public ObservableCollection<ICommonMenuItem> PopupMenuLayerSettings
        {
            get => _popupMenuLayerSettings;
            set
            {
                _popupMenuLayerSettings = value;
                RaisePropertyChanged(() => PopupMenuLayerSettings);
            }
        }

        public string Name
        {
            get => Model.DTO.Name;
            set
            {
                // Only changes the DTO and the displayed text; saving the new name is done by the
                // list before this setter runs.
                Model.DTO.Name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        public int Amount
        {
            get => _amount;
            set
            {
                if (value != _amount)
                {
                    _amount = value;
                    RaisePropertyChanged(() => Amount);
                }
            }
        }

        public bool IsFavorite
        {
            get => Model.DTO.IsFavorite;
            set
            {
                // The DTO is updated before the parent is told. In the Favorite group, the parent
                // then removes this item from the list when value is false.
                Model.DTO.IsFavorite = value;
                _parent.UpdateFavorite(Model.DTO, value);
                RaisePropertyChanged(() => IsFavorite);
            }
        }

        /// <summary>
        /// Each command is created on first access and the same instance is returned afterwards, so
        /// bindings and menu items share one object.
        /// </summary>
        public DelegateCommand AmountChangedCommand =>
            _amountChangedCommand ?? (_amountChangedCommand = new DelegateCommand(AmountChangedCommandExecute));

        public DelegateCommand PreviewAmountChangedCommand =>
            _previewAmountChangedCommand ?? (_previewAmountChangedCommand = new DelegateCommand(PreviewAmountChangedCommandExecute));

        public DelegateCommand UpdateWithCurrentSettingsCommand =>
            _updateWithCurrentSettingsCommand ?? (_updateWithCurrentSettingsCommand = new DelegateCommand(UpdateWithCurrentSettingsCommandExecute));

        public DelegateCommand DeleteCommand =>
            _deleteCommand ?? (_deleteCommand = new DelegateCommand(DeleteCommandExecute));

        public DelegateCommand RenameCommand =>
            _renameCommand ?? (_renameCommand = new DelegateCommand(RenameCommandExecute));

        public DelegateCommand ShowInfolderCommand =>
            _showInFolderCommand ?? (_showInFolderCommand = new DelegateCommand(ShowInfolderCommandExecute));

        public DelegateCommand ExportCommand =>
            _exportCommand ?? (_exportCommand = new DelegateCommand(ExportCommandExecute));

        #endregion

        private void ExportCommandExecute()
        {
            // Suggests the preset extension and the model's filter, and appends the extension when
            // the user types a name without one.
            var saveFileDialog = new SaveFileDialog
            {
                Title = "Export look",
                DefaultExt = AppSettings.GetPresetExtension(false),
                Filter = Model.GetPresetDialogFilter(),
                AddExtension = true
            };
            // Cancelling the dialog copies nothing.
            if (saveFileDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            // The parent copies the preset file and offers an administrator restart if the copy
            // fails.
            _parent.CopyCustomPreset(Model.DTO, saveFileDialog.FileName);
        }

        #region public methods

        public void AmountChanged(int amount)
        {
            // An equal value returns early, so the model is not set again. This path updates only
            // the model and does not tell the parent, unlike AmountChangedCommandExecute.
            if (Amount == amount)
            {
                return;
            }

            Amount = amount;
            Model.SetAmount(Amount);
        }

        #endregion

        #region private methods

        // init
        private void InitPresetMenuModel()
        {
            // Built-in presets get no context menu.
            if (!Model.IsUserPreset)
            {
                return;
            }

            // Fills the field directly inside the constructor, before any binding can observe
            // PopupMenuLayerSettings.
            _popupMenuLayerSettings = new ObservableCollection<ICommonMenuItem>();
            var updateCurrentSettings =
                new MenuSelectableItem(TranslatorExtension.Translate("Update with Current Settings"), UpdateWithCurrentSettingsCommand);

            PopupMenuLayerSettings.Add(updateCurrentSettings);
            PopupMenuLayerSettings.Add(new MenuSeparator());

            var deleteLayerSettings = new MenuSelectableItem(TranslatorExtension.Translate("Delete"), DeleteCommand);
            var renameLayerSettings = new MenuSelectableItem(TranslatorExtension.Translate("Rename"), RenameCommand);
            var showInFolderLayerSettings = new MenuSelectableItem(TranslatorExtension.Translate("Show in Folder"), ShowInfolderCommand);

            PopupMenuLayerSettings.Add(deleteLayerSettings);
            PopupMenuLayerSettings.Add(renameLayerSettings);
            PopupMenuLayerSettings.Add(showInFolderLayerSettings);
            PopupMenuLayerSettings.Add(new MenuSeparator());

            var exportLayerSettings = new MenuSelectableItem(TranslatorExtension.Translate("Export"), ExportCommand);
            PopupMenuLayerSettings.Add(exportLayerSettings);
        }

        // commands
        private void AmountChangedCommandExecute()
        {
            try
            {
                // Commit path: the model takes the amount first, then the parent applies it. An
                // OperationCanceledException from either step is swallowed, and the amount already
                // set on the model stays.
                Model.SetAmount(Amount);
                _parent.UpdatePresetAmount(Model);
            }
            catch (OperationCanceledException)
            {}
        }

        private void PreviewAmountChangedCommandExecute()
        {
            // Preview path: same order as the commit path, but the parent only previews. There is
            // no cancellation handling here.
            Model.SetAmount(Amount);
            _parent.PreviewUpdateAmount(Model);
        }

        private void UpdateWithCurrentSettingsCommandExecute()
        {
            // The parent deletes this preset and recreates it from the current settings under the
            // same name, so this instance leaves the list and a new item takes its place.
            _parent.UpdatePreset(this);
        }

        // handlers
        private void OnImageSourceChanged(BitmapSource bitmap)
        {
            PictureSource = bitmap;
        }

        private void DeleteCommandExecute()
        {
            var deleteLookView = new DeleteLookView(this);
            // ShowView returns a nullable bool. Only true confirms the deletion; false or null
            // leaves the preset in place.
            if (deleteLookView.ShowView() == true)
            {
                _parent.DeletePreset(this);
            }
        }

        private void RenameCommandExecute()
        {
            // The parent shows the rename dialog, saves the name, and writes it back through Name.
            _parent.RenamePreset(this);
        }

        private void ShowInfolderCommandExecute()
        {
            Model.ShowInfolder();
        }


        #endregion
    }
}
