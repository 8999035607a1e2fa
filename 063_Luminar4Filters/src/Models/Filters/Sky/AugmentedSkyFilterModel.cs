/*
 * Sky filter model for augmented sky textures. It looks up the Haze, UseCorners and BlendType
 * effects by name and shows a move-texture button in place of the UseCorners item. Haze is enabled
 * only for two BlendType values. The textures view model it builds wires an
 * AugmentedSkyTexturesModel, a resource provider and a texture loader together. After a texture
 * change, reset, DTO load, enable change or deletion, the button is refreshed so it is enabled
 * only while a texture is selected; a texture change also starts moving the new texture.
 */
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Storages.Files;
using Common.Filters.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Localizer;
using Common.Localizer.Helpers;
using Common.Settings;
using Luminar.Filters.Edits;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models;
using Luminar.Filters.Models.Effects;
using Luminar.Filters.ViewModels.Buttons;
using Luminar4.Filters.Models.Textures;
using Luminar4.Filters.ViewModels.Textures;
using System.Collections.Generic;

namespace Luminar4.Filters.Models.Filters.Sky
{
    public class AugmentedSkyFilterModel : SkyFilterModel
    {
        #region Fields

        private readonly IPathsProvider _pathsProvider;

        private readonly EffectModel _hazeEffect;
        private readonly ComboBoxModel _blendTypeEffect;
        private readonly MoveTextureButtonViewModel _button;
        private readonly EffectModel _useCornersEffect;

        private AugmentedSkyTexturesModel _model;
        private readonly IDialogCreator _dialogCreator;
        private readonly IOnlineUrls _onlineUrls;
        private readonly IPathValidator _pathValidator;
        private readonly IPreviewLoader _previewLoader;
        private readonly IAnalyticsSender _analyticsSender;

        #endregion

        public AugmentedSkyFilterModel(FiltersGroupModel filtersGroup, IFilterDTO filter, IEffectsFactory effectsFactory,
            IDispatcher dispatcher, IPathsProvider pathsProvider, IDialogCreator dialogCreator, IOnlineUrls onlineUrls,
            IPathValidator pathValidator, IPreviewLoader previewLoader, IEditsManager editsManager, IMaskManager maskManager,
            IImageComposerStorage composerStorage, IAnalyticsSender analyticsDispatcher)
            : base(filtersGroup, filter, effectsFactory, dispatcher, editsManager, maskManager, composerStorage)
        {
            _pathsProvider = pathsProvider;
            _dialogCreator = dialogCreator;
            _onlineUrls = onlineUrls;
            _pathValidator = pathValidator;
            _previewLoader = previewLoader;

            // Effects are looked up by their parameter names within this filter.
            _hazeEffect = GetEffect("Haze");
            _useCornersEffect = GetEffect("UseCorners");
            _blendTypeEffect = GetEffect<ComboBoxModel>("BlendType");

            // Haze enablement is recomputed on every BlendType change.
            _blendTypeEffect.ValueChanged += OnBlendTypeChanged;

            // The button is bound to the UseCorners effect by its name.
            _button = new MoveTextureButtonViewModel(this, _useCornersEffect.Name);
            _analyticsSender = analyticsDispatcher;
        }


        #region Overrides

        public override List<IFilterItem> GetFilterItems()
        {
            var filterItems = base.GetFilterItems();

            // The button takes the list slot of the UseCorners item, so it appears where that item
            // would have been.
            filterItems.ReplaceItemWith(_button, item => item?.GetParamName() == "UseCorners");

            return filterItems;
        }

        protected override TexturesViewModel GetTexturesViewModel(ITextureDataModel datamodel)
        {
            // Uses the shared settings instance; the texture model is kept in _model.
            var settings = CommonSettings.Instance;
            var resourceProvider = new AugmentedSkyResourcesProvider(_pathsProvider);
            _model = new AugmentedSkyTexturesModel(datamodel, _blendTypeEffect, _useCornersEffect, settings, resourceProvider, _analyticsSender);
            // The loader and the texture model share one resource provider instance.
            var textureLoader = new TextureLoader(_dialogCreator, resourceProvider, _pathValidator);

            return new AugmentedSkyTexturesViewModel(_model, _onlineUrls, textureLoader, _previewLoader);
        }

        protected override void OnTextureChanged(ResourceInfo resource)
        {
            // The button's enabled state is refreshed for the new selection before the move
            // starts; the move task is not awaited.
            UpdateButtonEnabled();

            _button.StartMoveTextureAsync();
        }

        public override void StartExpand()
        {
            // Thumbnail preloading is started before the base expand runs.
            TexturesViewModel.PreloadThumbnails();
            base.StartExpand();
        }

        public override void StartCollapse()
        {
            // The move mode is ended by unchecking the button, then the base collapse runs.
            _button.Uncheck();
            base.StartCollapse();
        }

        private void OnBlendTypeChanged()
        {
            double currentValue = _blendTypeEffect.Value;

            // Matches with a 1e-05 tolerance: 1.000001 counts as 1 and enables Haze, while 2 or 3
            // disables it.
            bool isHazeEnabled = currentValue.IsCloseTo(1, 1e-05)
                              || currentValue.IsCloseTo(4, 1e-05);

            _hazeEffect.RaiseIsEnabledChanged(isHazeEnabled);
        }

        public override void Reset()
        {
            // The base reset runs first, so IsAnyTextureSelected reflects the reset state when the
            // button is refreshed.
            base.Reset();
            _button.Uncheck();
            UpdateButtonEnabled();
        }

        public override void SetDTO(IFilterDTO filter)
        {
            base.SetDTO(filter);
            UpdateButtonEnabled();
        }

        public override void UpdateEnabled(bool isEnable)
        {
            // After an enable change, any active move is ended and the button follows the texture
            // selection again.
            base.UpdateEnabled(isEnable);

            _button.Uncheck();
            UpdateButtonEnabled();
        }

        public override void Delete()
        {
            base.Delete();

            _button.Uncheck();
            UpdateButtonEnabled();
        }

        #endregion

        private void UpdateButtonEnabled()
        {
            // The button is usable only while some texture is selected.
            if (_button != null)
                _button.IsEnabled = IsAnyTextureSelected;
        }
    }
}
