/*
 * Abstract base for filters whose first item is a texture picker. GetFilterItems builds the
 * textures view model from the filter's texture data model through the subclass and puts it at the
 * front. Expanding and collapsing attach and detach TextureChanged to the subclass's
 * OnTextureChanged. Reset and Delete also reset the texture choice. History steps for the texture
 * effect are named after the chosen texture file.
 */
using Common.Core.DataModels;
using Common.Core.Interfaces.Filters;
using Common.Filters.Interfaces;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Interfaces.History;
using Common.Web.Interfaces;
using Luminar.Filters.Edits;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models;
using Luminar.Filters.Models.Effects;
using Luminar4.Filters.History;
using Luminar4.Filters.ViewModels.Textures;
using MiplWrapper;
using Prism.Events;
using System.Collections.Generic;
using Common.Core.Interfaces;

namespace Luminar4.Filters.Models.Filters.Sky
{
    public abstract class TextureFilterModel : FilterModel
    {
        #region Properties

        protected TexturesViewModel TexturesViewModel { get; private set; }

        /// <summary>
        /// False while no textures view model exists yet.
        /// </summary>
        protected bool IsAnyTextureSelected => TexturesViewModel?.IsTextureObjectSelected ?? false;

        /// <summary>
        /// Remembers whether the latest SetBlendMode call came from the user; it starts as false.
        /// </summary>
        public bool IsBlendModeChangedByUser { get; private set; }

        #endregion

        #region Ctor

        protected TextureFilterModel(IFilterDTO filter, IEffectsFactory effectsFactory, IEditsManager editsManager, 
            IMaskManager maskManager, IFiltersAvailabilityProvider filtersAvailabilityProvider, 
            IEventAggregator eventAggregator, IDescriptionInfoProvider descriptionInfoProvider, IFreemiumFeatureHelper freemiumFeatureHelper)
            : base(filter, effectsFactory, editsManager, maskManager, filtersAvailabilityProvider, eventAggregator, 
                  descriptionInfoProvider, freemiumFeatureHelper)
        {
        }

        #endregion

        #region Protected methods

        protected abstract void OnTextureChanged(ResourceInfo resource);

        protected abstract TexturesViewModel GetTexturesViewModel(ITextureDataModel datamodel);

        #endregion

        #region Public methods

        public override List<IFilterItem> GetFilterItems()
        {
            var items = base.GetFilterItems();

            var datamodel = GetTexture();
            TexturesViewModel = GetTexturesViewModel(datamodel);

            items.Insert(0, TexturesViewModel);

            return items;
        }

        public override void StartExpand()
        {
            // Before GetFilterItems has run there is no view model, so no handler is attached.
            if (TexturesViewModel != null)
            {
                TexturesViewModel.TextureChanged += OnTextureChanged;
            }

            base.StartExpand();
        }

        public override void StartCollapse()
        {
            if (TexturesViewModel != null)
            {
                TexturesViewModel.TextureChanged -= OnTextureChanged;
            }

            base.StartCollapse();
        }

        public override void Reset()
        {
            base.Reset();
            // TexturesViewModel is used without a null check here, so GetFilterItems must have run
            // before Reset.
            TexturesViewModel.Reset();
        }

        public override void SetBlendMode(MiplBlendMode blendMode, bool isChangedByUser = false)
        {
            base.SetBlendMode(blendMode, isChangedByUser);
            IsBlendModeChangedByUser = isChangedByUser;
        }

        public override void Delete()
        {
            base.Delete();
            // As with Reset, this needs the textures view model to exist.
            TexturesViewModel.Reset();
        }

        protected override IHistoryNameBuilder GetIHistoryStepBuilder(IEffectDTO effect)
        {
            var textureEffect = GetTexture();
            // Only the effect whose Name matches the texture data model gets the texture-aware
            // label; a null effect or any other effect uses the base builder.
            if (effect != null && effect.Name == textureEffect.Name)
                return new TextureHistoryNameBuilder(Name, textureEffect);

            return base.GetIHistoryStepBuilder(effect);
        }

        #endregion
    }
}
