/*
 * Checks CloudImportManager's import of cloud edit states and resources into a real catalogue
 * opened by CatalogueFixture. The nested Import subclass overrides GetDbManager to return the
 * fixture's database, so the manager writes to the same catalogue the test then queries. A state
 * seen for the first time is stored with its ExtId as Guid, and its StateInfo is written to a file
 * of that name in the cache folder. A state or resource already known by cloud id keeps its Guid
 * and takes the cloud's UpdatedAt.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using Common.Web.Cloud.DataModels;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Xunit;

namespace Tests.LuminarDAMCore
{
    /// <summary>
    /// The cloud's edit states and resources taken into a catalogue made in the test: new ones are
    /// created with their state files, known ones get the cloud's times.
    /// </summary>
    public class CloudImportTests : IDisposable
    {
        private readonly string _root = Directory.CreateTempSubdirectory("cloud-import-").FullName;

        public void Dispose() => Directory.Delete(_root, true);

        private sealed class Import : CloudImportManager
        {
            private readonly CatalogueFixture _catalogue;

            public Import(CatalogueFixture catalogue) : base(null, catalogue.Paths, new FileSystem())
            {
                _catalogue = catalogue;
            }

            protected override IDBManager GetDbManager() => _catalogue.DB;
        }

        /// <summary>
        /// Each call makes a new ExtId, so a second State("s1", ...) differs from the first s1 in
        /// ExtId. That lets the test show that a known state keeps its first Guid.
        /// </summary>
        private static CloudState State(string id, long updatedAt) => new CloudState
        {
            Id = id, ExtId = Guid.NewGuid().ToString(), Version = "7", StateInfo = "{exposure:" + id + "}",
            ResourceIds = new List<string> { "r1" }, UpdatedAt = updatedAt
        };

        [Fact]
        public async Task CloudStatesAndResources_NewAreCreated_KnownGetTheCloudsTimes()
        {
            var catalogue = await CatalogueFixture.OpenAsync(_root);
            // The cache folder is made before importing, because the new state's file is expected
            // there.
            Directory.CreateDirectory(catalogue.CatalogPaths.GetCacheFolderPath());
            var import = new Import(catalogue);
            var first = (await import.AddOrUpdateCloudStatesAsync(new List<CloudState> { State("s1", 100) })).Single();

            var second = State("s2", 300);
            // The second batch holds s1 again with time 200 and a new s2 with time 300. The
            // results come back in input order, so states[0] is s1.
            var states = (await import.AddOrUpdateCloudStatesAsync(new List<CloudState> { State("s1", 200), second })).ToList();

            var known = await catalogue.DB.GetImageStateByCloudIdAsync("s1");
            // s1 keeps the Guid from its first import, takes time 200 and is marked Synced.
            Assert.Equal((first.Guid, 200L, (int)CloudSyncStatus.Synced), (known.Guid, known.UpdatedAt, known.SyncStatus));
            Assert.Equal(first.Guid, states[0].Guid);
            // The new s2 takes its ExtId as Guid, along with the cloud's version and time.
            Assert.Equal(("s2", second.ExtId, "7", 300L), (states[1].CloudId, states[1].Guid, states[1].StateVersion, states[1].UpdatedAt));
            Assert.Equal("{exposure:s2}", File.ReadAllText(Path.Combine(catalogue.CatalogPaths.GetCacheFolderPath(), second.ExtId)));
            Assert.Equal("s2", (await catalogue.DB.GetImageStateByCloudIdAsync("s2")).CloudId);

            var resource = new CloudResource { Id = "r1", FileName = "mask.png", UpdatedAt = 50 };
            Assert.True(await import.AddOrUpdateCloudResourcesAsync(new List<CloudResource> { resource }));
            resource.UpdatedAt = 60;
            // The same resource id is imported again with a later time, and the stored record is
            // expected to take 60.
            Assert.True(await import.AddOrUpdateCloudResourcesAsync(new List<CloudResource> { resource }));
            Assert.Equal(60, (await catalogue.DB.GetResourceByCloudIdAsync("r1")).UpdatedAt);
            await catalogue.CloseAsync();
        }
    }
}
