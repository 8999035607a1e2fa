/*
 * Represents a single overlay: its file, preview texture and default opacity, blend and scale
 * settings, together with the actions a user can take on it. Deleting removes the file from disk.
 * On success the overlay's Guid and path are reported through the reporter; on failure an error
 * dialog is shown. Lock-state changes from both the freemium helper and the extensions manager are
 * forwarded through a single UpdateOverlaysLocks event.
 */
using Common.Core.Interfaces;
using System;
using System.IO;
using System.IO.Abstractions;
using Common.Core.Helpers;
using Common.Files.Helpers;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Interfaces.Managers;
using Common.Web.Interfaces;
using Luminar.DAM.Core.Containers;
using Luminar5.Core.Overlays.Dialogs;
using Luminar5.Core.Overlays.Notifiers;
using MiplWrapper;

namespace Luminar5.Core.Overlays.Models
{
    internal class OverlayModel : IOverlayModel
    {
        private readonly IOverlayDialog _overlayDialog;
        private readonly MainContainer _mainContainer;
        private readonly IOverlaysReporter _reporter;

        public IFileInfo FileInfo { get; }
        public event Action UpdateOverlaysLocks;

        public Guid Guid { get; }

        public string LocalizedName { get; }
        public OverlayType Type { get; }
        public System.Windows.Media.Imaging.BitmapSource TexturePreview { get; }

        public float Opacity { get; }
        public IMiplBlendMode BlendMode { get; }
        public ScaleMode ScaleMode { get; }

        /// <summary>
        /// This is read on each access, so it follows the currently open node container and is null
        /// when there is none.
        /// </summary>
        public ICacheManager CurrentCacheManager => _mainContainer.CurrentNodeContainer?.CacheManager;

        public OverlayModel(
            Guid guid,
            string localizedName,
            OverlayType type,
            System.Windows.Media.Imaging.BitmapSource preview,
            IFileInfo fileInfo,
            float opacity,
            IMiplBlendMode blendMode,
            ScaleMode scaleMode,
            IOverlayDialog overlayDialog,
            IOverlaysReporter reporter,
            IExtensionsManager extensionsManager,
            IFreemiumFeatureHelper freemiumFeatureHelper, 
            MainContainer mainContainer)
        {
            FileInfo = fileInfo;
            _overlayDialog = overlayDialog;
            _mainContainer = mainContainer;
            _reporter = reporter;
            LocalizedName = localizedName;
            Type = type;
            Guid = guid;
            TexturePreview = preview;
            Opacity = opacity;
            BlendMode = blendMode;
            ScaleMode = scaleMode;
            // Both sources share one handler, so listeners see a single event whichever source
            // changed.
            freemiumFeatureHelper.UpdateFreemiumInfoForUser += ExtensionsManagerOnUpdateAssetsLocks;
            extensionsManager.UpdateAssetsLocks += ExtensionsManagerOnUpdateAssetsLocks;
        }

        private void ExtensionsManagerOnUpdateAssetsLocks()
        {
            UpdateOverlaysLocks?.Invoke();
        }

        public void ShowInExplorer()
        {
            CommonHelper.ShowInExplorer(FileInfo.FullName);
        }

        public void DeleteWithDialog()
        {
            // The file is deleted only after the user confirms in the dialog.
            if (_overlayDialog.DeleteDialog(LocalizedName))
            {
                ((IOverlayModel)this).Delete();
            }
        }

        /// <summary>
        /// Because this is an explicit interface method, OverlaysLoader can delete a replaced user
        /// overlay through IOverlayModel without showing the confirmation dialog.
        /// </summary>
        void IOverlayModel.Delete()
        {
            if (!TryDelete())
                _overlayDialog.SomethingWentWrongRemoveDialog();
        }

        private bool TryDelete()
        {
            var result = FileOperationsHelper.TryDeleteFile(FileInfo.FullName);
            // Reporting only after a successful delete means listeners never hear of an overlay
            // whose file is still on disk.
            if (result)               
                _reporter.DeleteOverlay(Guid, FileInfo.FullName);

            return result;
        }
    }
}
