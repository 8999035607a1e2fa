/*
 * Base view model for one overlay entry. It keeps the overlay model and its file name and is
 * enabled by default. Its context menu is built once, on first read, from an overridable
 * GetContextMenu that returns an empty array here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Infrastructure.ApplicationEnvironment;
using Common.MVVM;
using Common.Infrastructure.MenuItems;
using Common.Web.Licensing;
using Luminar5.Core.Overlays.Models;
using Unity;

namespace Luminar5.UI.ViewModels.RightPanel.Overlays.Base
{
    public abstract class BaseOverlayViewModel : ObservableItem, IDisposable
    {
        private IReadOnlyCollection<ICommonMenuItem> _contextMenuItems;
        public IOverlayModel OverlayModel { get; }
        public string Name { get; }
        public virtual bool IsEnable => true;
        public IReadOnlyCollection<ICommonMenuItem> ContextMenuItems => _contextMenuItems ??= GetContextMenu();
        [Dependency]
        public ILicenseChecker LicenseChecker { get; set; }
        
        protected BaseOverlayViewModel(IOverlayModel overlayModel)
        {
            // BuildUp runs first, so LicenseChecker is injected before the rest of the
            // constructor. A null model or a null FileInfo throws on the following lines.
            IOContainer.Instance.BuildUp(GetType(), this);
            OverlayModel = overlayModel;
            Name = overlayModel.FileInfo.Name;
        }

        public virtual IReadOnlyCollection<ICommonMenuItem> GetContextMenu()
        {
            return Enumerable.Empty<ICommonMenuItem>().ToArray();
        }

        public virtual void Dispose()
        {
        }
    }
}
