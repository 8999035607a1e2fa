/*
 * Extends the shared file menu with loading of purchased templates, album and subfolder commands
 * built from _nodeCommands, a lite-version flag mirrored from the license checker and
 * trial-dependent purchase visibility. The album button header follows the gallery's
 * multi-selection count: with three items selected it reads as the translated "New Album with
 * Selection (3)", and with zero or one it falls back to the default header.
 */
using Common.Core.Common.Errors;
using Common.Infrastructure.Common.Errors;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.Pictures;
using Common.Infrastructure.Interfaces.Tracking;
using Common.Localizer.Helpers;
using Common.MVVM.Commands;
using Common.Web.Licensing;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Mediators.Navigation;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Gallery.Services.Picture;
using Luminar.DAM.Infrastructure.ViewModels.BrowserQuick;
using Luminar.UI.Notifications.ViewModels;
using LuminarAI.Core.Models.SpecialOffers;
using LuminarAI.UI.ViewModels.FileMenu;
using Luminar4.Filters.Types;
using Luminar5.UI.Licensing;
using Luminar5.UI.Native;
using Luminar5.Core.Templates.PurchasedTemplates;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using AsyncCommand = Common.MVVM.Commands.AsyncCommand;
using DelegateCommand = Prism.Commands.DelegateCommand;
using FileMenuViewModel = Luminar.DAM.TopMenu.ViewModels.FileMenuViewModel;

namespace Luminar5.UI.ViewModels.TopMenu
{
    internal class L5FileMenuViewModel : FileMenuViewModel
    {
        private readonly IPurchasedTemplatesLoader _purchasedTemplatesLoader;
        private readonly ILicenseChecker _licenseChecker;

        /// <summary>
        /// These commands are created on first access and cached; RaiseCommandsCanExecute reads the
        /// getters, so it may be the call that creates them.
        /// </summary>
        private ICommand _loadPurchasedTemplatesCommand;
        private DelegateCommand _newAlbumCommand;
        private DelegateCommand _newSubFolderCommand;

        /// <summary>
        /// Both headers are translated once per instance; the second is a format string whose {0}
        /// receives the selection count.
        /// </summary>
        private readonly string defaultAlbumButtonHeader = TranslatorExtension.Translate("New Album...");
        private readonly string albumButtonWithSelectionHeader = TranslatorExtension.Translate("New Album with Selection ({0})");

        private string _createNewAlbumHeader;
        private bool _isLiteVersion;

        public string CreateNewAlbumHeader
        {
            get => _createNewAlbumHeader;
            set => SetProperty(ref _createNewAlbumHeader, value);
        }

        public bool IsLiteVersion
        {
            get => _isLiteVersion;
            set => SetProperty(ref _isLiteVersion, value);
        }

        public ICommand LoadPurchasedTemplatesCommand
        {
            get
            {
                // The async command is built once, and errors from loading templates go to the log
                // error handler instead of propagating.
                return _loadPurchasedTemplatesCommand ??= new AsyncCommand(OnLoadPurchasedTemplatesAsync, ErrorHandlersFactory.GetLogErrorHandler());
            }
        }

        public DelegateCommand NewAlbumCommand
        {
            get
            {
                return _newAlbumCommand ??= _nodeCommands.CreateCollection.ToDelegateCommand(null);
            }
        }

        public DelegateCommand NewSubFolderCommand
        {
            get
            {
                return _newSubFolderCommand ??= _nodeCommands.CreateSubFolder.ToDelegateCommand();
            }
        }

        /// <summary>
        /// The header starts at the default text. If the mediator container or its gallery event
        /// group is null, selection changes are never received and the header stays at the default.
        /// </summary>
        public L5FileMenuViewModel(IPurchasedTemplatesLoader purchasedTemplatesLoader, IEventMediatorContainer eventMediatorContainer, ILicenseChecker licenseChecker)
        {
            _purchasedTemplatesLoader = purchasedTemplatesLoader;
            _licenseChecker = licenseChecker;
            CreateNewAlbumHeader = defaultAlbumButtonHeader;
            _licenseChecker.IsLiteVersionChanged += OnIsLiteVersionChanged;

            if (eventMediatorContainer != null)
            {
                var events = eventMediatorContainer.GetEvents<GalleryEventsGroup>();
                events?.MultiSelectCountChanged.Subscribe(OnGalleryMultiSelectChanged);
            }
        }

        private void OnIsLiteVersionChanged(bool isLiteVersion)
        {
            IsLiteVersion = isLiteVersion;
        }

        /// <summary>
        /// Only counts above one switch the header; 0 and 1 both give the default, and 4 gives the
        /// selection header formatted with 4.
        /// </summary>
        private void OnGalleryMultiSelectChanged(int count)
        {
            CreateNewAlbumHeader = count > 1 ?
                string.Format(albumButtonWithSelectionHeader, count) : defaultAlbumButtonHeader;
        }

        /// <summary>
        /// The base commands are raised first, then the two node commands this class adds.
        /// </summary>
        protected override void RaiseCommandsCanExecute()
        {
            base.RaiseCommandsCanExecute();
            NewAlbumCommand.RaiseCanExecuteChanged();
            NewSubFolderCommand.RaiseCanExecuteChanged();
        }

        private Task OnLoadPurchasedTemplatesAsync()
        {
            return _purchasedTemplatesLoader.LoadPurchasedTemplateCollectionAsync();
        }

        /// <summary>
        /// After the base handles the trial change, purchase visibility is set from the license
        /// checker's current trial state.
        /// </summary>
        protected override void OnTrialChanged()
        {
            base.OnTrialChanged();
            PurchaseVisible = _licenseChecker.IsTrial;
        }
    }
}
