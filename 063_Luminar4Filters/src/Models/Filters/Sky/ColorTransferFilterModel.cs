/*
 * A texture filter for color transfer. It supplies its own resource provider, loader, model and
 * textures view model to TextureFilterModel and records the texture's parameter name while doing
 * so. When the user picks another texture, it re-reads the effect DTO for that parameter and this
 * effect name and pushes it into the effect models, so the sliders follow the new texture.
 * Expanding refreshes the texture list before the base classes wire up events.
 */
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Storages.Files;
using Common.Filters.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Filters;
using Common.Settings;
using Common.Web.Interfaces;
using Luminar.Filters.Edits;
using Luminar.Filters.Models.Effects;
using Luminar4.Filters.Models.Textures;
using Luminar4.Filters.ViewModels.Textures;
using MiplWrapper;
using Prism.Events;
using System.IO.Abstractions;

namespace Luminar4.Filters.Models.Filters.Sky
{
    public class ColorTransferFilterModel : TextureFilterModel
    {
        #region Consts

        /// <summary>
        /// Effect name that UpdateSliders pairs with _paramName to find the DTO to reapply.
        /// </summary>
        private const string EffectName = "MIPLColorTransferEffect";

        #endregion

        #region Private fields

        private readonly IPathsProvider _pathsProvider;
        private readonly IDialogCreator _dialogCreator;
        private readonly IPreviewLoader _previewLoader;
        private readonly IPathValidator _pathValidator;
        private readonly IEditsManager _editsManager;
        private readonly ITexturesStorage _storage;
        private readonly IProcessingStatusReporter _processingReporter;
        private readonly IImageComposerStorage _composerStorage;
        private readonly IExtensionsManager _extensionsManager;
        private readonly IFileSystem _fileSystem;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// _model and _paramName are set only in GetTexturesViewModel, so UpdateSliders needs
        /// GetFilterItems to have run first.
        /// </summary>
        private ColorTransferTexturesModel _model;
        private string _paramName;

        #endregion

        #region Ctor

        public ColorTransferFilterModel(IFilterDTO filter, ITexturesStorage storage, IEffectsFactory effectsFactory,
            IDispatcher dispatcher, IPathsProvider pathsProvider, IDialogCreator dialogCreator, IPreviewLoader previewLoader,
            IPathValidator pathValidator, IEditsManager editsManager, IMaskManager maskManager, IImageComposerStorage composerStorage,
            IFiltersAvailabilityProvider filtersAvailabilityProvider, IExtensionsManager extensionsManager,
            IFileSystem fileSystem, IEventAggregator eventAggregator, IDescriptionInfoProvider descriptionInfoProvider,
            IProcessingStatusReporter processingReporter, Common.Web.Interfaces.IFreemiumFeatureHelper freemiumFeatureHelper)
            : base(filter, effectsFactory, editsManager, maskManager, filtersAvailabilityProvider, 
                  eventAggregator, descriptionInfoProvider, freemiumFeatureHelper)
        {
            _pathsProvider = pathsProvider;
            _dialogCreator = dialogCreator;
            _previewLoader = previewLoader;
            _pathValidator = pathValidator;
            _editsManager = editsManager;
            _composerStorage = composerStorage;
            _extensionsManager = extensionsManager;
            _fileSystem = fileSystem;
            _eventAggregator = eventAggregator;
            _storage = storage;
            _processingReporter = processingReporter;
        }

        #endregion

        #region Overrides of TextureFilterModel

        /// <summary>
        /// The null checks cover expansion before GetFilterItems has created the view model;
        /// base.StartExpand runs last and attaches the TextureChanged handler.
        /// </summary>
        public override void StartExpand()
        {
            RaiseCheckInitItems();
            TexturesViewModel?.UpdateModel();
            TexturesViewModel?.PreloadThumbnails();

            base.StartExpand();
        }

        /// <summary>
        /// The resource argument is not used; the sliders are refreshed from the current effect DTO
        /// instead.
        /// </summary>
        protected override void OnTextureChanged(ResourceInfo resource)
        {
            UpdateSliders();
        }

        #endregion

        #region Overides of TextureFilterModel

        #region Overrides of TextureFilterModel

        /// <summary>
        /// TextureFilterModel.GetFilterItems calls this with the result of GetTexture(); each call
        /// builds a new provider, loader and model.
        /// </summary>
        protected override TexturesViewModel GetTexturesViewModel(ITextureDataModel datamodel)
        {
            _paramName = datamodel.ParamName;
            var resourceProvider = new ColorTransferResourcesProvider(_pathsProvider);
            var loader = new TextureLoader(_dialogCreator, resourceProvider, _pathValidator);
            _model = new ColorTransferTexturesModel(datamodel, CommonSettings.Instance, resourceProvider, _editsManager,
                _extensionsManager, _fileSystem);
            return new ColorTransferTexturesViewModel(_model, _storage, loader, _previewLoader,
                _eventAggregator, _processingReporter);
        }

        #endregion
        #region Private methods

        private void UpdateSliders()
        {
            var effect = GetEffectDTO(_paramName, EffectName);
            UpdateEffect(effect);
        }

        #endregion
        #endregion

    }
}
