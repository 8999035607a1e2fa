/*
 * Supplies the Luminar 5 versions of three loading hooks from BaseMainContentModel, for a
 * container file, a template collection and an assets collection. Each hook passes its path
 * straight to a loader injected through the constructor. The base class decides when each hook
 * runs.
 */
using System;
using Common.Web.Licensing;
using Common.Settings.Application;
using Common.Web.Interfaces;
using Unity;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.ApplicationEnvironment;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Models.MainContent;
using Luminar.DAM.Infrastructure.Interfaces;
using System.Threading.Tasks;
using Luminar4.MainContent.Mediators;
using Luminar5.Core.LuminarContainer;
using Luminar5.Core.Templates.PurchasedTemplates;

namespace Luminar5.UI.Models
{
    public class L5MainContentModel : BaseMainContentModel
    {
        private readonly IPurchasedTemplatesLoader _templatesLoader;
        private readonly ILuminarZipArchiveLoader _luminarZipArchiveLoader;
        private readonly IAssetsLoader _assetsLoader;

        /// <summary>
        /// Unity fills this property after the constructor returns, so it is still null inside the
        /// constructor.
        /// </summary>
        [Dependency]
        public DialogMediatorCommandManager DialogCommandManager { get; set; }

        public event Action<bool> HistogramVisibilityChanged;

        /// <summary>
        /// Every argument except the three loaders goes to the base constructor, and the loaders
        /// are kept for the overrides below.
        /// </summary>
        public L5MainContentModel(MainContainer container, IDAMPathsProvider pathsProvider, IPluginManager pluginManager, IPluginHelper pluginHelper,
            IArgumentsProvider argumentsProvider, IWindowHelper windowHelper, IAppSettings appSettings, IPurchasedTemplatesLoader templatesLoader,
            ILuminarZipArchiveLoader luminarZipArchiveLoader, IAssetsLoader assetsLoader, ILicenseChecker licenseChecker,
            IDispatcher dispatcher) : base(container, pathsProvider, pluginManager, pluginHelper, argumentsProvider, windowHelper, appSettings, licenseChecker, dispatcher)
        {
            _templatesLoader = templatesLoader;
            _luminarZipArchiveLoader = luminarZipArchiveLoader;
            _assetsLoader = assetsLoader;
        }

        protected override async Task LoadLuminarContainerAsync(string containerPath)
        {
            // Unlike the other two hooks, this await uses FreeContext rather than KeepContext.
            await _luminarZipArchiveLoader.LoadAsync(containerPath).FreeContext();
        }

        protected override async Task LoadTemplateCollectionAsync(string templateCollectionPath)
        {
            // The cast reaches this method through ITemplatesLoader, so a loader that does not
            // implement that interface throws InvalidCastException here.
            await ((ITemplatesLoader)_templatesLoader).LoadTemplateCollectionAsync(templateCollectionPath).KeepContext();
        }

        protected override async Task LoadAssetsCollectionAsync(string assetsCollectionPath)
        {
            // Any exception from the loader reaches the base class caller.
            await _assetsLoader.InstallAssetFromDiskAsync(assetsCollectionPath).KeepContext();
        }
    }
}
