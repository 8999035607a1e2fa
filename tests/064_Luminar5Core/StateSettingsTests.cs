/*
 * Round-trips the state settings through a file in a State subfolder of a temporary root. Save
 * writes it, and a fresh instance's Load reads it back and returns true. Load returns false and
 * leaves the current values when the file is missing or malformed.
 */
using System;
using System.IO;
using Luminar.DAM.Infrastructure.Interfaces;
using Luminar5.Core.Settings;
using Moq;
using Xunit;

namespace Tests.Luminar5Core
{
    /// <summary>
    /// The program's state (catalogue, panels) kept between launches in the state settings file.
    /// </summary>
    public class StateSettingsTests : IDisposable
    {
        private readonly string _root = Directory.CreateTempSubdirectory("state-settings-tests").FullName;
        private readonly IDAMPathsProvider _paths;

        public StateSettingsTests()
        {
            // The State folder is not created here. The first test's Save succeeds anyway, and the
            // second test's first Load finds nothing.
            _paths = Mock.Of<IDAMPathsProvider>(x => x.GetStateSettingsFilePath() == Path.Combine(_root, "State", "state.xml"));
        }

        public void Dispose() => Directory.Delete(_root, true);

        [Fact]
        public void SavedStateIsReadBackAtTheNextLaunch()
        {
            // Covers a string, a bool and an int property.
            var settings = new L5StateSettings(_paths) { CatalogPath = @"C:\Catalogs\Main.luminarcat", IsHistogramVisible = true, LaunchNumber = 3 };
            settings.Save();

            var next = new L5StateSettings(_paths);
            Assert.True(next.Load());
            Assert.Equal(@"C:\Catalogs\Main.luminarcat", next.CatalogPath);
            Assert.True(next.IsHistogramVisible);
            Assert.Equal(3, next.LaunchNumber);
        }

        [Fact]
        public void AMissingOrBrokenStateFileKeepsTheCurrentValues()
        {
            var settings = new L5StateSettings(_paths) { CatalogPath = "current" };
            // At this point neither the State folder nor the file exists.
            Assert.False(settings.Load());

            Directory.CreateDirectory(Path.Combine(_root, "State"));
            // This is truncated XML with unclosed elements.
            File.WriteAllText(_paths.GetStateSettingsFilePath(), "<L5StateSettings><CatalogPath>");
            Assert.False(settings.Load());
            Assert.Equal("current", settings.CatalogPath);
        }
    }
}
