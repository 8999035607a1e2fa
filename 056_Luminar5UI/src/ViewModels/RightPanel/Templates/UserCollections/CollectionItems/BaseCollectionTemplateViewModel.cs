/*
 * An abstract view model for one template inside a user collection. It adds a context menu and an
 * open or closed flag for that menu to the shared template view model. The menu list is built on
 * the first read of ContextMenuItems by calling the overridable GetContextMenu, and that cached
 * list is reused on later reads. GetContextMenu returns an empty list here. Dispose disposes every
 * cached menu item before running the base disposal.
 */
using System;
using System.Collections.Generic;
using Common.Core.Images.Base;
using Common.Core.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.ImageProcessing;
using Common.ImageProcessing.Base;
using Common.Infrastructure.MenuItems;
using Common.Web.Licensing;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Library.Interfaces;
using Luminar5.Core.Templates.Dialogs;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.UserTemplates;
using Luminar5.UI.Helpers;
using Luminar5.UI.ViewModels.RightPanel.Templates;
using Luminar5.UI.ViewModels.RightPanel.Templates.Base;
using Luminar5.UI.ViewModels.RightPanel.Templates.ContextMenu;
using Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections;
using Common.Web.Interfaces;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections.CollectionItems
{
          public abstract class BaseCollectionTemplateViewModel : BaseTemplateViewModel, IDraggedElement
    {
               /// <summary>
               /// Cache behind ContextMenuItems. It stays null until the getter first runs, so
               /// Dispose only reaches menu items that were actually built.
               /// </summary>
               private List<ICommonMenuItem>? _contextMenuItems;
        private bool _contextMenuOpen;

        protected IUserTemplateContextMenuFactory ContextMenuFactory { get; }

        public List<ICommonMenuItem>? ContextMenuItems
        {
            get
            {
                // If GetContextMenu returns null, the cache stays null and the next read calls
                // GetContextMenu again.
                if (_contextMenuItems == null)
                {
                    _contextMenuItems = GetContextMenu();
                }

                return _contextMenuItems;
            }
        }

        protected BaseCollectionTemplateViewModel(INewTemplateModel model,
            IDispatcher dispatcher,
            IUserTemplateContextMenuFactory contextMenuFactory,
            ITemplateDialog templateDialog,
            ITemplatesCreator templatesCreator,
            ITemplateAnalyticsHelper templateAnalyticsHelper,
            IImageComposerStorage composerStorage,
            IPresetsHandler presetHandler,
            ILicenseChecker licenseChecker,
            IFreemiumFeatureHelper freemiumFeatureHelper,
            IPreviewImageFactory previewImageFactory,
            IPreviewManager previewManager)
            : base(model, dispatcher, templateDialog, templatesCreator, templateAnalyticsHelper, composerStorage, presetHandler, licenseChecker, freemiumFeatureHelper, previewImageFactory, previewManager)
        {
            Name = model.Name;
            ContextMenuFactory = contextMenuFactory;
        }

        /// <summary>
        /// Subclasses override this to supply their menu entries. It runs lazily from the
        /// ContextMenuItems getter, not in the constructor.
        /// </summary>
        public virtual List<ICommonMenuItem>? GetContextMenu()
        {
            return new List<ICommonMenuItem>();
        }

        public bool IsContextMenuOpen
        {
            get => _contextMenuOpen;
            // Goes through SetProperty so that bindings on IsContextMenuOpen are notified of the
            // change.
            set => SetProperty(ref _contextMenuOpen, value);
        }

        public override void Dispose()
        {
            // Only menu items that were already built through ContextMenuItems are disposed here,
            // and they are disposed before the base class tears down.
            _contextMenuItems?.ForEachNullSafe(x => x.Dispose());

            base.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
