/*
 * Abstract base for texture pickers whose drop-down title and selection follow an ITexturesModel.
 * The constructor subscribes to the model's ValueChanged event. Each change updates the title and
 * selection, then raises TextureChanged for listeners.
 */
using Common.Core.DataModels;
using Common.Core.ViewModels;
using Common.Filters;
using Common.Infrastructure.Helpers;
using Luminar.Filters;
using Luminar.Filters.Helpers;
using Luminar.Filters.ViewModels.BaseEffects;
using Luminar4.Filters.Models.Textures;
using System.IO;
using System;

namespace Luminar4.Filters.ViewModels.Textures
{
    public abstract class TexturesViewModel : DropDownButtonViewModel
    {
        public abstract string HeaderText { get; }
        public abstract bool IsTextureObjectSelected { get; }

        public ITexturesModel Model { get; }

        public event Action<ResourceInfo> TextureChanged;

        protected TexturesViewModel(ITexturesModel model)
        {
            Model = model;
            Model.ValueChanged += OnValueChanged;
            // The HeaderText and UpdateSelection overrides run here, before the derived
            // constructor body has executed.
            UpdateHeader();
        }

        public virtual void PreloadThumbnails() { }

        public virtual void UpdateModel() { }

        /// <summary>
        /// async void: awaits the model's check and resets the menu items only when the custom
        /// items changed.
        /// </summary>
        protected override async void OnUpdateItems()
        {
            if (await Model.CheckIsCustomItemsChangedAsync())
            {
                ResetMenuItems();
            }
        }

        protected abstract void ResetSelections();

        protected abstract void UpdateSelection(string textureName);

        private void OnValueChanged(ResourceInfo resourceInfo)
        {
            UpdateHeader(resourceInfo);
            TextureChanged?.Invoke(resourceInfo);
        }

        internal void Reset()
        {
            UpdateHeader();
            // The header runs first and already passes the model's texture name to
            // UpdateSelection; the derived class then resets its selections.
            ResetSelections();
        }

        protected void UpdateHeader()
        {
            var textureName = Model.TextureName;
            // Falls back to HeaderText when GetName returns null for the texture name.
            Title = textureName.GetName() ?? HeaderText;

            UpdateSelection(textureName);
        }

        protected void UpdateHeader(ResourceInfo resourceInfo)
        {
            // The title comes from the texture name, then the file name without its extension,
            // then HeaderText; an empty TextureName with FilePath "skies/dawn.jpg" gives "dawn".
            // The selection key is the texture name, or the file path when the name is empty.
            var textureName = Model.TextureName;
            if (!string.IsNullOrEmpty(textureName))
            {
                Title = textureName.GetName();
            }
            else if (!string.IsNullOrEmpty(resourceInfo.FilePath))
            {
                Title = Path.GetFileNameWithoutExtension(resourceInfo.FilePath);
            }
            else
            {
                Title = HeaderText;
            }

            UpdateSelection(!string.IsNullOrEmpty(textureName) ? textureName : resourceInfo.FilePath);
        }
    }
}
