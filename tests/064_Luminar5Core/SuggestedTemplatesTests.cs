using System.Collections.Generic;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.SuggestedItems;
using Moq;
using Xunit;

namespace Tests.Luminar5Core
{
    /// <summary>
    /// Collections are matched to a picture by the weights of their own and their category's tags
    /// that the picture's classifications hold, each tag counted once.
    /// </summary>
    public class SuggestedTemplatesTests
    {
        [Fact]
        public void ATagOfBothCollectionAndCategory_IsCountedOnce()
        {
            var collection = Mock.Of<INewTemplateCollectionModel>(c => c.Tags == new[] { "sky", "sunset" });
            var category = Mock.Of<INewTemplateCategoryModel>(c => c.Tags == new[] { "sky" }
                && c.Children == new[] { collection });
            var matcher = new TagsMatcher(new Dictionary<string, float> { ["sky"] = 0.5f, ["sunset"] = 0.25f, ["sea"] = 1f });

            var matched = matcher.GetMatchedData(new[] { category });

            var bucket = Assert.Single(matched);
            Assert.Equal(0.75f, bucket.Key);
            Assert.Same(collection, Assert.Single(bucket.Value).Collection);
        }
    }
}
