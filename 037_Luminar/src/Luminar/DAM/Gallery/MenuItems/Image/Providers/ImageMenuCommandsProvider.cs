/*
 * Exposes the Prism DelegateCommands that the gallery's image menus and context menus bind to.
 * Most wrap commands taken at construction from two mediator containers of the
 * CommandMediatorContainer singleton. They are either converted with ToDelegateCommand or built
 * around small Execute and CanExecute methods that forward to those commands. Most properties
 * create their command on first read and keep it in a matching field. The provider also subscribes
 * to ImageFirstlyChanged. It raises CanExecuteChanged on the reset command after that event, after
 * a paste and after a reset, so the reset entry's enabled state is checked again.
 */
using System;
using System.Collections.Generic;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Infrastructure.Enums;
using Prism.Commands;
using Common.Infrastructure.Interfaces;
using Common.Core.Interfaces;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Abstract;
using Common.Infrastructure.Mediators.CommandManagers;
using Common.Infrastructure.MenuItems;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;

namespace Luminar.DAM.Gallery.MenuItems.Image.Providers
{
    public class ImageMenuCommandsProvider
    {
        #region [  FIELDS  ]

        /// <summary>
        /// Managers resolved once in the constructor; the forwarding methods below call into them,
        /// except the export pair, which looks its command up on each call.
        /// </summary>
        private readonly AttributesCommandManager _attributesCommands;
        private readonly NodeCommandManager _nodeCommands;
        private readonly GalleryCommandManager _galleryCommands;
        private readonly ImageCommandManager _imageCommands;
        private readonly PanelsVisibiltyCommandManager _panelsVisibilityCommands;
        /// <summary>
        /// Set only by the three-argument constructor; with the one-argument constructor it stays
        /// null and PublishToWebPageCommand does nothing.
        /// </summary>
        private readonly IWebPagesManager _webPagesManager;
        private readonly GalleryManager _galleryManager;

        /// <summary>
        /// Backing fields for the properties that cache their command: a field stays null until its
        /// property builds the command.
        /// </summary>
        private DelegateCommand _deleteFromTrashCommand;
        private DelegateCommand _recoverFromTrashCommand;
        private DelegateCommand<ICommonMenuItem> _setRatingContextMenuCommand;
        private DelegateCommand<ICommonMenuItem> _setFlagContextMenuClickCommand;
        private DelegateCommand<ICommonMenuItem> _selectColorCommand;
        private DelegateCommand<ICommonMenuItem> _selectColorContextMenuCommand;
        private DelegateCommand _moveToTrashCommand;
        private DelegateCommand _createCollectionCommand;
        private DelegateCommand _goToFolderCommand;
        private DelegateCommand _goToDayNodeCommand;
        private DelegateCommand _showInFolderCommand;
        private DelegateCommand _copyAdjustment;
        private DelegateCommand _pasteAdjustment;
        private DelegateCommand _syncAdjustment;
        private DelegateCommand _resetAdjustment;
        private DelegateCommandBase _deleteFromAlbumCommand;
        private DelegateCommand<ICommonMenuItem> _removeFromOpenedImagesCommand;
        private DelegateCommand _exportImageCommand;
        private DelegateCommand _rotateLeftCommand;
        private DelegateCommand _rotateRightCommand;
        private DelegateCommand _flipHorizontalCommand;
        private DelegateCommand _flipVerticalCommand;
        private DelegateCommand _createVirtualCopyCommand;
        private DelegateCommand _publishToWebPageCommand;
        private DelegateCommand _histogramCommand;

        #endregion

        #region [  PROPERTIES  ]

        /// <summary>
        /// Built on first read and then returned as the same instance, so CanExecuteChanged raised
        /// on it reaches the controls already bound to it.
        /// </summary>
        public DelegateCommand RotateLeftCommand => _rotateLeftCommand ?? (_rotateLeftCommand = _imageCommands.RotateLeft.ToDelegateCommand());

        public DelegateCommand RotateRightCommand => _rotateRightCommand ?? (_rotateRightCommand = _imageCommands.RotateRight.ToDelegateCommand());

        public DelegateCommand FlipHorizontalCommand => _flipHorizontalCommand ??= _imageCommands.FlipHorizontal.ToDelegateCommand();

        public DelegateCommand FlipVerticalCommand => _flipVerticalCommand ??= _imageCommands.FlipVertical.ToDelegateCommand();

        public DelegateCommand CreateVirtualCopyCommand => _createVirtualCopyCommand ??= _attributesCommands.CreateVirtualCopyCommand.ToDelegateCommand();

        public DelegateCommand HistogramCommand => _histogramCommand ??= _panelsVisibilityCommands.HistogramPanelVisibilityChange.ToDelegateCommand();

        /// <summary>
        /// Opens the new web page window with the selected images (videos left out).
        /// </summary>
        public DelegateCommand PublishToWebPageCommand => _publishToWebPageCommand ??= new DelegateCommand(PublishToWebPageExecute);

        /// <summary>
        /// Prism calls these CanExecute delegates again only when RaiseCanExecuteChanged is called
        /// on the DelegateCommand that holds them.
        /// </summary>
        public DelegateCommand CopyAdjustmentCommand => _copyAdjustment ?? (_copyAdjustment = new DelegateCommand(CopyAdjustmentExecute, CopyAdjustmentCanExecute));

        public DelegateCommand SyncAdjustmentCommand => _syncAdjustment ?? (_syncAdjustment = new DelegateCommand(SyncAdjustmentExecute, SyncAdjustmentCanExecute));
        /// <summary>
        /// Reset is the only command whose CanExecuteChanged this class raises: after a paste,
        /// after a reset and on ImageFirstlyChanged.
        /// </summary>
        public DelegateCommand ResetAdjustmentCommand => _resetAdjustment ?? (_resetAdjustment = new DelegateCommand(ResetAdjustmentExecute, ResetAdjustmentCanExecute));
        public DelegateCommand PasteAdjustmentCommand => _pasteAdjustment ?? (_pasteAdjustment = new DelegateCommand(PasteAdjustmentExecute, PasteAdjustmentCanExecute));
        public DelegateCommand DeleteFromTrashCommand => _deleteFromTrashCommand ?? (_deleteFromTrashCommand = new DelegateCommand(DeleteFromTrashExecute));

        public DelegateCommand RecoverFromTrashCommand => _recoverFromTrashCommand ?? (_recoverFromTrashCommand = new DelegateCommand(RecoverFromTrashExecute));

        public DelegateCommand ShowInExplorerCommand => _showInFolderCommand ?? 
                                                                                  (_showInFolderCommand =  new DelegateCommand(ShowInExplorerExecute));

        public DelegateCommand GoToFolderCommand => _goToFolderCommand ?? _nodeCommands.GoToFolder.ToDelegateCommand();
        public DelegateCommand GoToDayNodeCommand => _goToDayNodeCommand ?? (_goToDayNodeCommand = _nodeCommands.GoToDayNode.ToDelegateCommand());

        public DelegateCommand CreateCollectionCommand => _createCollectionCommand ?? (_createCollectionCommand = new DelegateCommand(CreateCollectionCommandExecute,CreateCollectionCanExecute));

        public DelegateCommand MoveToTrashCommand => _moveToTrashCommand ?? _attributesCommands.MoveToTrash.ToDelegateCommand();

        public DelegateCommand<ICommonMenuItem> SelectColorCommand => _selectColorCommand ?? (_selectColorCommand = new DelegateCommand<ICommonMenuItem>(SelectColorExecute));

        public DelegateCommand<ICommonMenuItem> SelectColorContextMenuCommand => _selectColorContextMenuCommand ?? (_selectColorContextMenuCommand = new DelegateCommand<ICommonMenuItem>(SelectColorContextMenuExecute));

        public DelegateCommand<ICommonMenuItem> SetRatingContextMenuCommand => _setRatingContextMenuCommand ?? (_setRatingContextMenuCommand = new DelegateCommand<ICommonMenuItem>(SetRatingContextMenuExecute));

        public DelegateCommand<ICommonMenuItem> SetFlagContextMenuClickCommand => _setFlagContextMenuClickCommand ?? (_setFlagContextMenuClickCommand = new DelegateCommand<ICommonMenuItem>(SetFlagContextMenuExecute));

        /// <summary>
        /// Typed as DelegateCommandBase but holding a DelegateCommand&lt;ICommonMenuItem&gt;, so
        /// the binding passes the clicked menu item as the parameter.
        /// </summary>
        public DelegateCommandBase DeleteFromAlbumCommand => _deleteFromAlbumCommand ?? (_deleteFromAlbumCommand = new DelegateCommand<ICommonMenuItem>(DeleteFromAlbumExecute));
        public DelegateCommandBase RemoveFromOpenedImagesCommand => _removeFromOpenedImagesCommand ?? (_removeFromOpenedImagesCommand = new DelegateCommand<ICommonMenuItem>(RemoveFromOpenedImagesCommandExecute));
        public DelegateCommand ExportImageCommand => _exportImageCommand??(_exportImageCommand = new DelegateCommand(ExportImageCommandExecute, GetExportImageCommandCanExecute));

        public DelegateCommand DeleteFromLostEditsCommand => _attributesCommands.DeleteFromLostEdits.ToDelegateCommand();

        public DelegateCommand LocateImageWithFolderCommand => _attributesCommands.LocateImageWithNewFolder.ToDelegateCommand();

        #endregion

        #region [  CTOR  ]

        public ImageMenuCommandsProvider(IEventMediatorContainer eventMediatorContainer)
        {
            // Both mediator containers come from the process-wide CommandMediatorContainer
            // singleton, not from the injected event container.
            var damMediatorContainer = CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>();

            _attributesCommands = damMediatorContainer.AttributesCommands;
            _nodeCommands = damMediatorContainer.NodeCommands;
            _galleryCommands = damMediatorContainer.GalleryCommands;

            var commonMediatorContainer = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();

            _imageCommands = commonMediatorContainer.ImageCommands;
            _panelsVisibilityCommands = commonMediatorContainer.PanelsVisibilityCommands;

            // The handler reads ResetAdjustmentCommand, which builds that command if nothing has
            // read it yet.
            eventMediatorContainer.GetEvents<ImageModelEventsGroup>().ImageFirstlyChanged.Subscribe(OnImageFirstlyChanged);
        }

        /// <summary>
        /// With the web pages manager and the gallery manager the publish command can run.
        /// </summary>
        public ImageMenuCommandsProvider(IEventMediatorContainer eventMediatorContainer, IWebPagesManager webPagesManager, GalleryManager galleryManager)
            : this(eventMediatorContainer)
        {
            // Runs after the one-argument constructor through the this call, so the mediator
            // lookups and the event subscription are already in place.
            _webPagesManager = webPagesManager;
            _galleryManager = galleryManager;
        }

        /// <summary>
        /// Only the reset command is told to query its CanExecute again when an image first
        /// changes.
        /// </summary>
        private void OnImageFirstlyChanged(IDAMImageModel model) => ResetAdjustmentCommand.RaiseCanExecuteChanged();

        #endregion

        #region [  METHODS  ]

        #region [  COMMANDS METHODS  ]

        /// <summary>
        /// Resolves the common mediator container on every call instead of keeping a field; Execute
        /// and CanExecute both forward to its FilesCommands.Export.
        /// </summary>
        private void ExportImageCommandExecute() => CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().FilesCommands.Export.Execute();
        private bool GetExportImageCommandCanExecute() => CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().FilesCommands.Export.CanExecute();

        private void CreateCollectionCommandExecute()
        {
            // Passes null as the parameter of the node manager's CreateCollection command.
            _nodeCommands.CreateCollection.Execute(null);
        }

        private bool CreateCollectionCanExecute()
        {
            return _nodeCommands.CreateCollection.CanExecute();
        }

        private void SelectColorExecute(ICommonMenuItem menuItem)
        {
            // Acts only when ItemData is an ImageColorType and ignores other data; a null menuItem
            // throws NullReferenceException on the ItemData read.
            if ((menuItem.ItemData is ImageColorType colorType))
            {
                _attributesCommands.SetColor.Execute(colorType);
            }
        }

        private void SetRatingContextMenuExecute(ICommonMenuItem menuItem)
        {
            // The rating must arrive as a boxed int: ItemData 3 sets rating 3, while a long or
            // string value is ignored.
            if (menuItem.ItemData is int rating)
            {
                _attributesCommands.SetRating.Execute(rating);
            }
        }

        private void SelectColorContextMenuExecute(ICommonMenuItem menuItem)
        {
            // Same forwarding as SelectColorExecute, kept as a separate command for the context
            // menu.
            if ((menuItem.ItemData is ImageColorType colorType))
            {
                _attributesCommands.SetColor.Execute(colorType);
            }
        }

        private void SetFlagContextMenuExecute(ICommonMenuItem menuItem)
        {
            // Acts only when ItemData is an ImageFlagType; other data is ignored.
            if (menuItem.ItemData is ImageFlagType flagType)
            {
                _attributesCommands.SetFlag.Execute(flagType);
            }
        }

        private void MoveToTrashExecute()
        {
            _attributesCommands.MoveToTrash.Execute();
        }

        private bool PasteAdjustmentCanExecute() => _galleryCommands.PasteAdjustment.CanExecute();
        private void CopyAdjustmentExecute() => _galleryCommands.CopyAdjustment.Execute();
        private bool CopyAdjustmentCanExecute() => _galleryCommands.CopyAdjustment.CanExecute();

        private void PasteAdjustmentExecute()
        {
            // The reset command is checked again only after the paste has run, so
            // ResetAdjustmentCanExecute sees the state the paste left behind.
            _galleryCommands.PasteAdjustment.Execute();
            ResetAdjustmentCommand.RaiseCanExecuteChanged();
        }

        private void SyncAdjustmentExecute() => _galleryCommands.SyncAdjustment.Execute();
        private bool SyncAdjustmentCanExecute() => _galleryCommands.SyncAdjustment.CanExecute();

        private void ResetAdjustmentExecute()
        {
            _galleryCommands.ResetAdjustment.Execute();
            // Raised after the reset has run, so the reset entry's enabled state is evaluated
            // against the state the reset left.
            ResetAdjustmentCommand.RaiseCanExecuteChanged();
        }

        private bool ResetAdjustmentCanExecute() => _galleryCommands.ResetAdjustment.CanExecute();

        /// <summary>
        /// Protected, unlike the other handlers, so a subclass can call it.
        /// </summary>
        protected void ShowInExplorerExecute()
        {
            _attributesCommands.ShowInExplorer.Execute();
        }

        private void DeleteFromTrashExecute()
        {
            _attributesCommands.DeleteFromTrash.Execute();
        }

        private void RecoverFromTrashExecute()
        {
            _attributesCommands.RecoverFromTrash.Execute();
        }

        private void DeleteFromAlbumExecute(ICommonMenuItem menuItem)
        {
            _nodeCommands.RemoveFromCollection.Execute(new List<IDAMImageModel>());
        }

        private void RemoveFromOpenedImagesCommandExecute(ICommonMenuItem menuItem)
        {
            _nodeCommands.RemoveFromOpenedImages.Execute(new List<IDAMImageModel>());
        }

        private void PublishToWebPageExecute()
        {
            // A null web pages manager makes this do nothing. A null gallery manager still opens
            // the window, with an empty image list. The first argument is always null.
            _webPagesManager?.ShowNewWebPageInfoWindow(null, _galleryManager?.GetFilteredMultiselectedImageModels() ?? new List<IDAMImageModel>());
        }

        private void GoToFolderExecute()
        {
            _nodeCommands.GoToFolder.Execute();
        }
        #endregion

        #endregion
    }
}
