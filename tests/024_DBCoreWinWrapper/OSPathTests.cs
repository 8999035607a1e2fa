/*
 * Checks that OSPath's GetFileName returns the last component of the stored path. It returns null
 * when the path is null, and an empty string when the path ends in a separator.
 */
using System.IO;
using DBCoreWinWrapper;
using Xunit;

namespace Tests.DBCoreWinWrapper
{
    public class OSPathTests
    {
        [Fact]
        public void GetFileName_GivesTheFileNameOfTheKeptPath()
        {
            var path = new OSPath(Path.Combine("catalog", "resources", "photo.jpg"));

            Assert.Equal("photo.jpg", path.GetFileName());
        }

        [Fact]
        public void GetFileName_GivesNullForNoPath_AndEmptyAfterASeparator()
        {
            Assert.Null(new OSPath(null).GetFileName());
            Assert.Equal("", new OSPath("resources" + Path.DirectorySeparatorChar).GetFileName());
        }
    }
}
