/*
 * Builds the history step label for a texture change from the filter name and the texture file
 * name without its extension, taken from the model's OptionalDataInfo.
 */
using System.IO;
using Common.Infrastructure.Interfaces.History;
using Luminar.Filters.Models.Effects;

namespace Luminar4.Filters.History
{
    public class TextureHistoryNameBuilder : IHistoryNameBuilder
    {
        private readonly string _filterName;
        private readonly ITextureDataModel _model;

        public TextureHistoryNameBuilder(string filterName, ITextureDataModel model)
        {
            _filterName = filterName;
            _model = model;
        }

        #region Implementation of IHistoryNameBuilder

        public string GetStepName()
        {
            // For example, filter "Sky" with "textures/blue.jpg" gives "Sky: blue"; an empty or
            // null path gives just "Sky".
            string textureName = Path.GetFileNameWithoutExtension(_model.OptionalDataInfo);
            if (!string.IsNullOrEmpty(textureName))
            {
                return _filterName + ": " + textureName;
            }

            return _filterName;
        }

        #endregion
    }

}
