/*
 * Adds a LUT loader item to a filter's controls and ties it to the filter's "Texture" optional
 * data. Each call to GetFilterItems builds a new LutLoaderViewModel and puts it first in the item
 * list. The loader receives the texture data model and the file, dialog, licensing and dispatch
 * services this class holds. Reset and Delete run the base behavior and then reset the most
 * recently built loader; they do nothing to it if no items have been built yet.
 */
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Filters.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Events; 
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Filters;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.Filters.Edits;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models;
using Luminar.Filters.Models.Effects;
using Luminar.Filters.ViewModels;
using Luminar.Filters.ViewModels.BaseEffects;
using Prism.Events; 
using System.IO.Abstractions;

namespace Luminar4.Filters.Models.Filters
{
    public class LutMappingFilterModel : FilterModel
    {
        private readonly IPathsProvider _pathsProvider;
        private readonly IDialogCreator _dialogCreator;
        private readonly IEventAggregator _eventAggregator;
        private readonly IDispatcher _dispatcher;
        private readonly IEditsManager _editsManager;
        private readonly IFileSystem _fileSystem;
        private readonly IExtensionsManager _extensionsManager;
        private readonly IAssetsLoader _assetsLoader;
        private readonly ILicenseChecker _licenseChecker;
        private readonly IApplicationInfo _applicationInfo;

        /// <summary>
        /// Null until GetFilterItems runs, and replaced by a fresh loader on each call, so Reset
        /// and Delete reach only the latest one.
        /// </summary>
        private LutLoaderViewModel? _lutLoaderViewModel;

        public LutMappingFilterModel(
            IFilterDTO filter,
            IEffectsFactory effectsFactory,
            IPathsProvider pathsProvider,
            IDialogCreator dialogCreator,
            IDispatcher dispatcher,
            IEditsManager editsManager,
            IMaskManager maskManager,
            IFiltersAvailabilityProvider filtersAvailabilityProvider,
            IFileSystem fileSystem, 
            IExtensionsManager extensionsManager,
            IAssetsLoader assetsLoader,
            ILicenseChecker licenseChecker, 
            IEventAggregator eventAggregator,
            IDescriptionInfoProvider descriptionInfoProvider,
            IFreemiumFeatureHelper freemiumFeaturesHelper,
            IApplicationInfo applicationInfo) 
            : base(filter, effectsFactory, editsManager, maskManager, filtersAvailabilityProvider, eventAggregator, descriptionInfoProvider, freemiumFeaturesHelper)
        {
            _pathsProvider = pathsProvider;
            _dialogCreator = dialogCreator;
            _eventAggregator = eventAggregator;
            _dispatcher = dispatcher;
            _editsManager = editsManager;
            _fileSystem = fileSystem;
            _extensionsManager = extensionsManager;
            _assetsLoader = assetsLoader;
            _licenseChecker = licenseChecker;
            _applicationInfo = applicationInfo;
        }
        public override void Reset()
        {
            // The base reset runs first, then the loader's own reset; the ?. skips the loader when
            // no items have been built.
            base.Reset();
            _lutLoaderViewModel?.Reset();
        }

        public override void Delete()
        {
            base.Delete();
            // Deletion clears the loader in the same way as Reset, after the base deletion.
            _lutLoaderViewModel?.Reset();
        }
        public override List<IFilterItem> GetFilterItems()
        {
            List<IFilterItem> parametersList = base.GetFilterItems();

            OptionalDataModel<string> textureModel = GetTextureModel();
            // The loader receives the texture model plus the path, dialog, event, file-system,
            // asset, extension, license, dispatcher and application-info services stored by the
            // constructor.
            _lutLoaderViewModel = new LutLoaderViewModel(textureModel, _pathsProvider, _dialogCreator, _eventAggregator, _fileSystem, _assetsLoader, _extensionsManager, _licenseChecker, _dispatcher, _applicationInfo);

            // Index 0 places the loader above every base item.
            parametersList.Insert(0, _lutLoaderViewModel);
            return parametersList;
        }



        private OptionalDataModel<string> GetTextureModel()
        {
            // Defaults to an empty string when no texture is stored. A null result throws a plain
            // Exception, so GetFilterItems fails instead of building a loader without data.
            OptionalDataModel<string>? textureModel = GetOptionalData<string>("Texture", string.Empty);
            if (textureModel == null)
                throw new Exception("textureModel is null in LutMappingFilterModel");

            return textureModel;
        }
    }
}
