/*
 * Builds the top toolbar's import menu, whose three entries add a referenced folder, open images
 * and import images, each bound to a command from the DAM command mediator. The constructor
 * creates the import model and then runs Init. Init must resolve the mediator and build the
 * commands before InitMenuCollection wraps them in menu items. When the model raises
 * MenuEnabledChanged, IsMenuEnabled copies the model's flag and each menu command re-queries
 * CanExecute, so bound controls refresh.
 */
using Common.Infrastructure.Mediators;
using Common.Localizer.Helpers;
using Common.MVVM;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Models;
using Prism.Commands;
using System;
using System.Collections.ObjectModel;
using System.IO;
using Common.Web.Helpers;
using Common.Infrastructure.Logics.Special;
using Luminar.DAM.Core.Models.Nodes;

namespace Luminar.UI.ViewModels.TopToolBar
{
    public class ImportViewModel : ObservableItem
    {
        private const string AddFolderAutomationID = "toolbar_button_add_folder";
        private const string EditImageAutomationID = "toolbar_button_edit_image";

        /// <summary>
        /// The Sample Images folder under the user's Pictures folder, passed as the parameter of
        /// AddRefFolderByPath for AddSampleImagesCommand.
        /// </summary>
        private readonly string _sampleImagesPath =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), "Sample Images");
        private readonly string _addFolderText = TranslatorExtension.Translate("Add Folder");
        private readonly string _editImageText = TranslatorExtension.Translate("Add Image");
        /// <summary>
        /// Pack URIs that point at images embedded in the UI assembly's resources.
        /// </summary>
        private const string AddRefFolderImagePath = "pack://application:,,,/LuminarAI.UI;component/Resources/add_folder_img@2x.png";
        private const string AddPhotoImagePath = "pack://application:,,,/LuminarAI.UI;component/Resources/add_image_img@2x.png";

        private readonly TopToolBarImportModel _importModel;
        private IDAMCommandMediatorContainer _damMediatorContainer;

        private bool _isMenuEnabled;
        private ObservableCollection<ImportMenuItem> _menuItemsCollection;
        private ImportMenuItem _editSingleImageMenuItem;
        private ImportMenuItem _addRefFolderMenuItem;
        private DelegateCommand _addReferencedFolderCommand;

        public ImportViewModel()
        {
            _importModel = new TopToolBarImportModel();

            Init();
        }

        public bool IsMenuEnabled
        {
            get { return _isMenuEnabled; }
            set { SetProperty(ref _isMenuEnabled, value); }
        }

        public ObservableCollection<ImportMenuItem> ImportMenuItemsCollection
        {
            get { return _menuItemsCollection; }
            set { SetProperty(ref _menuItemsCollection, value); }
        }

        public DelegateCommand AddReferencedFolderCommand
        {
            get
            {
                // Created on first access, which happens in InitMenuCollection. Later reads return
                // the same instance, so RaiseCanExecuteChanged in OnMenuEnabledChanged reaches the
                // command held by the menu item.
                return _addReferencedFolderCommand ??
                    (_addReferencedFolderCommand = new DelegateCommand(AddReferencedFolderCommandExecute, AddReferencedFolderCommandCanExecute));
            }
        }

        public DelegateCommand OpenImagesCommand { get; private set; }

        public DelegateCommand AddSampleImagesCommand { get; private set; }

        /// <summary>
        /// Opens the import dialog for the catalogue's folders.
        /// </summary>
        public DelegateCommand ImportImagesCommand { get; private set; }

        private void Init()
        {
            _damMediatorContainer = CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>();

            OpenImagesCommand = _damMediatorContainer.DamFilesCommands.OpenImages.ToDelegateCommand();
            AddSampleImagesCommand = _damMediatorContainer.NodeCommands.AddRefFolderByPath.ToDelegateCommand(_sampleImagesPath);
            // Executing passes null to the mediator's ImportImages command, and availability is
            // read from that command's CanExecute on each query.
            ImportImagesCommand = new DelegateCommand(() => _damMediatorContainer.NodeCommands.ImportImages.Execute(null),
                _damMediatorContainer.NodeCommands.ImportImages.CanExecute);

            // Starts enabled before the subscription. The model's flag is copied only when a
            // change event arrives, so until then the menu shows as enabled whatever the model
            // holds.
            IsMenuEnabled = true;
            _importModel.MenuEnabledChanged += OnMenuEnabledChanged;

            InitMenuCollection();
        }

        private void InitMenuCollection()
        {
            ImportMenuItemsCollection = new ObservableCollection<ImportMenuItem>();

            // On a repeat call the two cached items are reused in a fresh collection, while the
            // Import Images entry is created anew each time.
            if (_addRefFolderMenuItem == null)
            {
                _addRefFolderMenuItem = new ImportMenuItem(_addFolderText, AddReferencedFolderCommand, AddRefFolderImagePath, AddFolderAutomationID);
            }
            if (_editSingleImageMenuItem == null)
            {
                _editSingleImageMenuItem = new ImportMenuItem(_editImageText, OpenImagesCommand, AddPhotoImagePath, EditImageAutomationID);
            }

            ImportMenuItemsCollection.Add(_addRefFolderMenuItem);
            ImportMenuItemsCollection.Add(_editSingleImageMenuItem);
            ImportMenuItemsCollection.Add(new ImportMenuItem(TranslatorExtension.Translate("Import Images"), ImportImagesCommand, null, null));
        }

        private void OnMenuEnabledChanged()
        {
            IsMenuEnabled = _importModel.IsMenuEnabled;

            // Each command re-evaluates its CanExecute against the mediator, which lets buttons
            // grey out or re-enable after the model's change.
            OpenImagesCommand.RaiseCanExecuteChanged();
            AddReferencedFolderCommand.RaiseCanExecuteChanged();
            ImportImagesCommand.RaiseCanExecuteChanged();
        }

        private void AddReferencedFolderCommandExecute()
        {
            // The cast gives the null argument the FolderNodeModel type for the mediator's
            // AddRefFolder command.
            _damMediatorContainer.NodeCommands.AddRefFolder.Execute((FolderNodeModel)null);
            // The analytics event is sent right after the add-folder request is executed, with a
            // null and an empty argument.
            Analytics.Send(AnalyticsEventsEnum.ImportStart, null, "");
        }

        private bool AddReferencedFolderCommandCanExecute()
        {
            return _damMediatorContainer.NodeCommands.AddRefFolder.CanExecute();
        }
    }
}
