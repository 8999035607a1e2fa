using System;
using Common.Core.DataModels;
using Luminar.Filters.Interfaces;
using Luminar4.Filters.Models.Textures;
using Prism.Commands;

namespace Luminar4.Filters.ViewModels.Textures
{
    /// <summary>
    /// The tile of a texture list that adds a texture of the user's: the file picked is copied to
    /// the custom textures' folder, becomes the filter's texture and joins the list.
    /// </summary>
    public class AddTextureViewModel : ITextureItem
    {
        private readonly ITexturesModel _model;
        private readonly TextureLoader _textureLoader;
        private readonly bool _isEndPosition;
        private DelegateCommand _addTextureCommand;

        public AddTextureViewModel(ITexturesModel model, TextureLoader textureLoader, bool isEndPosition)
        {
            _model = model;
            _textureLoader = textureLoader;
            _isEndPosition = isEndPosition;
        }

        /// <summary>
        /// Raised with the added texture and whether the tile stands at the end of the list.
        /// </summary>
        public event Action<ResourceInfo, bool> NewTextureAdded;

        public string Name => string.Empty;

        public string Category => string.Empty;

        public string FullName => _model.GetCustomTextureFolderPath();

        public bool IsCustom => true;

        public DelegateCommand AddTextureCommand => _addTextureCommand ??= new DelegateCommand(AddTextureCommandExecute);

        private void AddTextureCommandExecute()
        {
            if (_textureLoader.TryLoadCustomTexture(_textureLoader.GetTexturesExtensions(), out var pathToSourceFile, out var pathToOutputFile))
            {
                var resourceInfo = _model.LoadCustomTexture(pathToSourceFile, pathToOutputFile);
                NewTextureAdded?.Invoke(resourceInfo, _isEndPosition);
            }
        }
    }
}
