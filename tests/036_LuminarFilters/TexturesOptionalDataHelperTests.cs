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
            public string Value { get; set; }
            public string OptionalDataInfo { get; set; }
        }

        [Fact]
        public void OptionalData_PacksCategoryAndName_AndReadsThemBack()
        {
            var data = TexturesOptionalDataHelper.GetOptionalDataInfo(new ResourceInfo("/t/paper.jpg", "Paper:01", "Grunge"));
            Assert.Equal("Grunge:Paper:01", data);

            var info = TexturesOptionalDataHelper.GetResourceInfo(new Texture { Value = "/t/paper.jpg", OptionalDataInfo = data });
            Assert.Equal(("/t/paper.jpg", "Paper:01", "Grunge"), (info.FilePath, info.Name, info.Category));
        }

        [Fact]
        public void ResourceInfo_FromDataWithoutSeparator_HasNoNameOrCategory()
        {
            var info = TexturesOptionalDataHelper.GetResourceInfo(new Texture { Value = "/t/x.jpg", OptionalDataInfo = "Paper" });

            Assert.Equal("/t/x.jpg", info.FilePath);
            Assert.Null(info.Name);
            Assert.Null(info.Category);
        }
    }
}
