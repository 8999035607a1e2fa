/*
 * Checks the round trip of a texture's resource info through its optional data string.
 * GetOptionalDataInfo joins category and name with a colon, and GetResourceInfo splits at the
 * first colon, so a name that itself holds a colon, such as Paper:01, comes back whole.
 */
using Common.Core.DataModels;
using Luminar.Filters.Helpers;
using Luminar.Filters.Models.Effects;
using Xunit;

namespace Tests.LuminarFilters
{
    public class TexturesOptionalDataHelperTests
    {
        private class Texture : ITextureDataModel
        {
            /// <summary>
            /// Only Value and OptionalDataInfo are read by the helper here; the other members
            /// return nothing.
            /// </summary>
            public event System.Action ValueChanged { add { } remove { } }
            public string Name => null;
            public string ParamName => null;
            public string EffectName => null;
            public string Value { get; set; }
            public string OptionalDataInfo { get; set; }
            public string GetParentFilterName() => null;
            public void UpdateTexture(ResourceInfo resourceInfo, bool saveToHistory = true) { }
        }

        [Fact]
        public void OptionalData_PacksCategoryAndName_AndReadsThemBack()
        {
            var data = TexturesOptionalDataHelper.GetOptionalDataInfo(new ResourceInfo("/t/paper.jpg", "Paper:01", "Grunge"));
            Assert.Equal("Grunge:Paper:01", data);

            // The file path comes back from the texture's Value, and the name and category come
            // from the packed data.
            var info = TexturesOptionalDataHelper.GetResourceInfo(new Texture { Value = "/t/paper.jpg", OptionalDataInfo = data });
            Assert.Equal(("/t/paper.jpg", "Paper:01", "Grunge"), (info.FilePath, info.Name, info.Category));
        }

        [Fact]
        public void ResourceInfo_FromDataWithoutSeparator_HasNoNameOrCategory()
        {
            // Data without a colon gives only the path, with a null name and a null category.
            var info = TexturesOptionalDataHelper.GetResourceInfo(new Texture { Value = "/t/x.jpg", OptionalDataInfo = "Paper" });

            Assert.Equal("/t/x.jpg", info.FilePath);
            Assert.Null(info.Name);
            Assert.Null(info.Category);
        }
    }
}
