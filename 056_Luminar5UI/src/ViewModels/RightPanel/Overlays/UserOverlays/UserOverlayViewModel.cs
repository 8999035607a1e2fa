/*
 * Tile for an overlay the user added. It is enabled unless the license is freemium and the current
 * image is a tutorial. It re-raises that state when overlay locks change or a composer is
 * initialised. Its context menu offers to show the file in Explorer or remove it.
 */
using System.Collections.Generic;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.ImageProcessing;
using Common.UI.Colors;
using Common.UI.DataModels;
using Common.Infrastructure.MenuItems;
using Luminar5.Core.Overlays.Models;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Base;
using Prism.Events;
using System.Windows;
using System.Windows.Media.Imaging;
using Common.Localizer.Helpers;
using Common.UI.DataModels.Abstract;
using Common.Web.Licensing;

namespace Luminar5.UI.ViewModels.RightPanel.Overlays.UserOverlays
{
    /// <summary>
    /// User overlay view model.
    /// </summary>
    internal class UserOverlayViewModel : BaseOverlayViewModel
    {
        private const string RemoveIconPath = "pack://application:,,,/LuminarAI.UI;component/Resources/remove_icon@2x.png";
        /// <summary>
        /// Read on every IsEnable evaluation. Without freemium the tile is always enabled. On
        /// freemium, a tutorial image disables it, while a missing composer yields null, which is
        /// not true, so the tile stays enabled.
        /// </summary>
        private readonly IImageComposerStorage _composerStorage;
        
        /// <inheritdoc />
        public override bool IsEnable => !LicenseChecker.IsFreemium || _composerStorage.CurrentImageComposer?.IsImageTutorial != true;
        
        /// <inheritdoc />
        public UserOverlayViewModel(IOverlayModel overlayModel, IImageComposerStorage composerStorage) : base(overlayModel)
        {
            // This and the composer subscription are removed in Dispose, which the category calls
            // when it discards or rebuilds its children.
            overlayModel.UpdateOverlaysLocks += OverlayModelOnUpdateOverlaysLocks;
            _composerStorage = composerStorage;
            composerStorage.ComposerInit += OnComposerInit;
        }

        private void OnComposerInit(bool isRaw)
        {
            // The isRaw flag is ignored; any composer initialisation can change whether the
            // current image is a tutorial, so IsEnable is re-evaluated.
            RaisePropertyChanged(nameof(IsEnable));
        }

        /// <inheritdoc />
        public override IReadOnlyCollection<ICommonMenuItem> GetContextMenu()
        {
            // Builds new menu items, including a new icon bitmap, on each call.
            return new ICommonMenuItem[]
            {
                new SelectableMenuItem(TranslatorExtension.Translate("Show in Explorer"),
                    _ => { OverlayModel.ShowInExplorer(); }),
                new MenuSeparator(),
                CreateRemoveItem()
            };
        }

        private SelectableMenuItem CreateRemoveItem()
        {
            var bitmap = new BitmapImage(new System.Uri(RemoveIconPath));
            // Freezing makes the bitmap immutable, which WPF requires before it can be used from
            // threads other than the one that created it.
            bitmap.Freeze();

            var item = new SelectableMenuItem(TranslatorExtension.Translate("Remove"),
                _ => { OverlayModel.DeleteWithDialog(); });
            item.Image = bitmap;
            item.ImageWidth = 12;
            item.ImageHeight = 14;
            item.ForegroundColor = ColorsConverter.FromHex("#DF7F64");

            return item;
        }

        private void OverlayModelOnUpdateOverlaysLocks()
        {
            RaisePropertyChanged(nameof(IsEnable));
        }

        /// <inheritdoc />
        public override void Dispose()
        {
            OverlayModel.UpdateOverlaysLocks -= OverlayModelOnUpdateOverlaysLocks;
            _composerStorage.ComposerInit -= OnComposerInit;
            base.Dispose();
        }
    }
}
