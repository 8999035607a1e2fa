/*
 * Checks which catalogue path the creator returns at start, based on the last path in the
 * settings. With no last path it returns the default path, and with an existing file it returns
 * that path. Otherwise it returns the path the not-found dialog gives. Each case runs through
 * Create, which swaps the static IOContainer for one holding only the settings mock.
 */
using System.IO;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces.Dialogs;
using Luminar.DAM.Core.Logics;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Infrastructure.Interfaces;
using Moq;
using Unity;
using Xunit;

namespace Tests.LuminarDAMCore
{
    /// <summary>
    /// The catalogue opened at start: a new one in the default folder on the first start, the last
    /// one while it exists, else the one the user picks in the not-found dialog.
    /// </summary>
    [Collection("IOContainer")]
    public class CatalogPathCreatorTests
    {
        /// <summary>
        /// xUnit makes a new class instance for each test, so each test gets a fresh dialog mock
        /// and VerifyNoOtherCalls sees only that test's calls.
        /// </summary>
        private readonly Mock<ICatalogDialog> _dialog = new Mock<ICatalogDialog>();

        private string Create(string lastCatalogPath)
        {
            var settings = new Mock<IDAMSettings>();
            settings.Setup(s => s.LastCatalogPath).Returns(lastCatalogPath);
            // The paths mock answers only when the argument is null; this default path is what the
            // first-start case expects back.
            var paths = Mock.Of<IDAMPathsProvider>(p => p.CreateDefaultDBCatalogFilePath(null) == "/pictures/Catalog/Catalog.luminar");
            // The static container is shared by the tests of the IOContainer collection, so the
            // old one is kept and put back in finally even when creation throws.
            var previous = IOContainer.Instance;
            IOContainer.Instance = new UnityContainer().RegisterInstance(settings.Object);
            try
            {
                return new CatalogPathCreator(paths, null, _dialog.Object, null).CreateAsync().Result;
            }
            finally
            {
                IOContainer.Instance = previous;
            }
        }

        [Fact]
        public void FirstStartCreatesTheDefaultCatalogue()
        {
            Assert.Equal("/pictures/Catalog/Catalog.luminar", Create(null));
            _dialog.VerifyNoOtherCalls();
        }

        [Fact]
        public void TheLastCatalogueOpensWhileItExists()
        {
            // GetTempFileName creates an empty file, so the last path exists; finally deletes it.
            var path = Path.GetTempFileName();
            try
            {
                Assert.Equal(path, Create(path));
                _dialog.VerifyNoOtherCalls();
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void AMissingCatalogueIsReplacedByTheUsersChoice()
        {
            // The missing-catalogue folder is never created, so the file does not exist and the
            // creator falls back to the dialog.
            var missing = Path.Combine(Path.GetTempPath(), "missing-catalogue", "Gone.luminar");
            _dialog.Setup(d => d.ShowCatalogWasNotFoundDialog(missing)).Returns("/other/Other.luminar");

            Assert.Equal("/other/Other.luminar", Create(missing));
        }
    }
}
