using Common.Core.Interfaces;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.Plugin;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Storages;

namespace Luminar.DAM.Core.Managers
{
    /// <summary>
    /// The navigator of the cloud catalogue: it shows the phone's images, whatever node the local
    /// catalogue keeps in the settings.
    /// </summary>
    public class CloudNodeNavigator : NodeNavigator
    {
        public CloudNodeNavigator(DAMStorage storage, ITaskManager taskManager, IRightPanelNavigationModel rightPanelNavigationModel, IPluginHelper pluginHelper,
            IImageImportingManager imageUpdatingManager)
            : base(storage, taskManager, rightPanelNavigationModel, pluginHelper, imageUpdatingManager)
        {
        }

        public override void SetCurrentNodeFromSettings()
        {
            SetLuminarMobileAsCurrentNode();
        }
    }
}
