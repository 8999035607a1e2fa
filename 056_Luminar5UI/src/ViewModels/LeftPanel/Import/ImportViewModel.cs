/*
 * Builds the two-entry import menu (add folder, add image) and the commands behind it, all drawn
 * from the DAM command mediator container. The constructor runs Init. Init fetches the container
 * first, because every command and menu item reads it, and then wraps the mediator's commands. The
 * add-folder entry runs the mediator's AddRefFolder and then sends an analytics event.
 * AddSampleImagesCommand adds a fixed sample-images folder by path.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Mediators;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.Web.Helpers;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Models.Nodes;
using Prism.Commands;

namespace Luminar5.UI.ViewModels.LeftPanel.Import
{
    public class ImportViewModel : ObservableItem
    {
        private const string AddFolderAutomationID = "toolbar_button_add_folder";
        private const string EditImageAutomationID = "toolbar_button_edit_image";
        private const string AddRefFolderImagePath = "pack://application:,,,/LuminarAI.UI;component/Resources/add_folder_img@2x.png";
        private const string AddPhotoImagePath = "pack://application:,,,/LuminarAI.UI;component/Resources/add_image_img@2x.png";
        /// <summary>
        /// Resolves to a "Sample Images" folder under the current user's Pictures folder, computed
        /// once per instance.
        /// </summary>
        private readonly string _sampleImagesPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), "Sample Images");
        /// <summary>
        /// Both labels are translated once, when the instance is created.
        /// </summary>
        private readonly string _addFolderText = TranslatorExtension.Translate("Add Folder");
        private readonly string _editImageText = TranslatorExtension.Translate("Add Image");
        
        private IDAMCommandMediatorContainer _container;
        
        private ObservableCollection<ImportMenuItem> _menuItemsCollection;
        private ImportMenuItem _editSingleImageMenuItem;
        private ImportMenuItem _addRefFolderMenuItem;
        private DelegateCommand _addReferencedFolderCommand;
        
        public ImportViewModel()
        {
            Init();
        }

        public ObservableCollection<ImportMenuItem> ImportMenuItemsCollection
        {
            get => _menuItemsCollection;
            set => SetProperty(ref _menuItemsCollection, value);
        }

        /// <summary>
        /// Created lazily on first access. That access happens in InitMenuCollection, after
        /// _container is set, so the execute and can-execute methods always find the container.
        /// </summary>
        public DelegateCommand AddReferencedFolderCommand =>
            _addReferencedFolderCommand ?? (_addReferencedFolderCommand = new DelegateCommand(AddReferencedFolderCommandExecute, AddReferencedFolderCommandCanExecute));

        public DelegateCommand OpenImagesCommand { get; private set; }
        public DelegateCommand AddSampleImagesCommand { get; private set; }

        private void Init()
        {
            // Must come first, since the commands below and InitMenuCollection all read
            // _container.
            _container = CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>();
            OpenImagesCommand = _container.DamFilesCommands.OpenImages.ToDelegateCommand();
            AddSampleImagesCommand = _container.NodeCommands.AddRefFolderByPath.ToDelegateCommand(_sampleImagesPath);
            InitMenuCollection();
        }

        private void InitMenuCollection()
        {
            // A fresh collection replaces any earlier one, while the null checks below let a
            // repeated call reuse the same two item instances.
            ImportMenuItemsCollection = new ObservableCollection<ImportMenuItem>();
            
            if (_addRefFolderMenuItem == null)
            {
                _addRefFolderMenuItem = new ImportMenuItem(_addFolderText, AddReferencedFolderCommand, AddRefFolderImagePath, AddFolderAutomationID);
            }

            if (_editSingleImageMenuItem == null)
            {
                _editSingleImageMenuItem = new ImportMenuItem(_editImageText, OpenImagesCommand, AddPhotoImagePath, EditImageAutomationID);
            }

            // Adding in this order puts the add-folder entry before the add-image entry in the
            // menu.
            ImportMenuItemsCollection.Add(_addRefFolderMenuItem);
            ImportMenuItemsCollection.Add(_editSingleImageMenuItem);
        }

        private void AddReferencedFolderCommandExecute()
        {
            _container.NodeCommands.AddRefFolder.Execute(null);
            // Each execution is followed by a UIAccess analytics event with no payload.
            Analytics.Send(Common.Infrastructure.Logics.Special.AnalyticsEventsEnum.UIAccess, null);
        }

        private bool AddReferencedFolderCommandCanExecute()
        {
            // Enablement simply mirrors the mediator's AddRefFolder command.
            return _container.NodeCommands.AddRefFolder.CanExecute();
        }
    }
}
