/*
 * Checks the top bar's labels for a selected virtual copy, using a real catalogue in a temporary
 * folder. A virtual copy of an imported image is created in the database and wrapped in a mock
 * image model whose properties come from the copy's record. That mock is published as the selected
 * image on the aggregator the labels view-model subscribes to. Removing the original and raising
 * RawJpgAndVirtualCopyChanged makes the view-model check the copy again, and it is then no longer
 * shown as a virtual copy.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces;
using Luminar.DAM.Core.DAMEvents;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Infrastructure.Enums;
using Luminar.UI.ViewModels.TopToolBar;
using Moq;
using Prism.Events;
using Tests.LuminarDAMCore;
using Unity;
using Xunit;

namespace Tests.LuminarUI
{
    /// <summary>
    /// The top bar's labels of the selected image: its virtual copy label, read from a catalogue made
    /// in the test.
    /// </summary>
    public class SelectedImageLabelsTests : IDisposable
    {
        private readonly string _root = Directory.CreateTempSubdirectory("labels-").FullName;

        public void Dispose() => Directory.Delete(_root, true);

        [Fact]
        public async Task VirtualCopyLabel_Shows_UntilTheCopyIsTheLastOfItsImage()
        {
            var catalogue = await CatalogueFixture.OpenAsync(_root);
            var folder = catalogue.MakeFolder("Trip", "a.png");
            await catalogue.Importer.AddSilentNewFolderAsync(folder, catalogue.Nodes.RootFolder);
            var original = catalogue.Image(Path.Combine(folder, "a.png"));
            // One copy record is returned per input record, so Single picks the copy of the
            // original.
            var copyRecord = (await catalogue.DB.CreateVirtualCopiesAsync(new[] { original.DBImage }.ToList())).Single();
            // Registered in the global container the fixture set up, so code that resolves
            // IDBManager from it finds this catalogue's database.
            IOContainer.Instance.RegisterInstance<IDBManager>(catalogue.DB);
            var copy = new Mock<IDAMImageModel>();
            copy.SetupGet(x => x.DBImage).Returns(copyRecord);
            copy.SetupGet(x => x.IsVirtualCopy).Returns(copyRecord.UserAttributes.IsVirtualCopy);
            copy.SetupGet(x => x.VirtualCopyIndex).Returns(copyRecord.UserAttributes.VirtualCopyIndex);
            // NotBound keeps the raw and jpg label hidden, so only the virtual copy label is
            // tested.
            copy.SetupGet(x => x.RawJpgType).Returns(RawJpgType.NotBound);
            var events = new EventAggregator();
            var labels = new SelectedImageLabelsViewModel(events, new GalleryManager(), null);

            events.GetEvent<SelectedImageModelChanged>().Publish(new SelectedImageChangedParameters(copy.Object, null));
            Assert.True(labels.HasVisibleLabels);
            // The view-model shows the index one higher than the record's; a stored index of 1
            // shows as 2.
            Assert.Equal(copyRecord.UserAttributes.VirtualCopyIndex + 1, labels.VirtualCopyIndex);
            Assert.False(labels.IsRawJpgLabelVisible);

            // After this the copy is the last of its image.
            await catalogue.DB.RemoveImagesAsync(new[] { original });
            // The mock still reports IsVirtualCopy as it was set up, so the false below comes from
            // the view-model's own check after this event.
            copy.Raise(x => x.RawJpgAndVirtualCopyChanged += null);
            Assert.False(labels.IsVirtualCopy);
            await catalogue.CloseAsync();
        }
    }
}
