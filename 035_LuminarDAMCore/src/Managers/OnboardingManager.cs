/*
 * Reports that onboarding is needed only for a standalone run whose library holds no images, nodes
 * or collections; the three dependencies arrive by Unity constructor injection.
 */
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces.Plugin;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Managers;
using Unity;

namespace Luminar.DAM.Core.Managers
{
    public class OnboardingManager : IOnboardingManager
    {
        private readonly IPluginHelper _pluginHelper;
        private readonly INodeManager _nodeManager;
        private readonly IImagesManager _imagesManager;

        [InjectionConstructor]
        public OnboardingManager(
            INodeManager nodeManager,
            IImagesManager imagesManager,
            IPluginHelper pluginHelper)
        {
            _pluginHelper = pluginHelper;
            _nodeManager = nodeManager.OrThrowIfNull(nameof(nodeManager));
            _imagesManager = imagesManager.OrThrowIfNull(nameof(imagesManager));
        }

        public bool CheckOnboardingNeeded()
        {
            var isPluginMode = _pluginHelper.IsPluginMode;
            var hasImages = _imagesManager.HasImages();
            // HasCollections is queried only when HasNodes returns false, because || stops at the
            // first true operand.
            var hasCollections = _nodeManager.HasNodes() || _nodeManager.HasCollections();

            // For example, plugin mode alone, or a single image, node or collection, yields false.
            return !isPluginMode && !hasCollections && !hasImages;
        }
    }
}
