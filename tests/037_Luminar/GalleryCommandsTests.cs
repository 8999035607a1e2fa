/*
 * Tests the gallery's image commands against a real catalogue. CatalogueFixture opens it, and
 * three PNG files with set file times are imported into one folder. OpenAsync registers a
 * DAMCommandMediatorContainer in IOContainer and wraps the fixture in the Main and Catalogue
 * container subclasses, so the managers built over Main see it as the current catalogue. Each test
 * builds the managers it needs, sets the selection through GalleryManager and runs commands. It
 * then checks models, the catalogue's database or a reopened catalogue. UiThread is a one-thread
 * SynchronizationContext used to see where the paste and the reload run. The last test covers the
 * survey banner with a failing request.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Mediators;
using Common.Web.Licensing;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Documents;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.EventArgs;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Infrastructure.DataModels;
using Luminar.DAM.Infrastructure.Enums;
using Luminar.DAM.Gallery.MenuItems.Image.Providers;
using Luminar.DAM.Gallery.VIewModels;
using Moq;
using Tests.LuminarDAMCore;
using Unity;
using Xunit;

namespace Tests.LuminarGallery
{
    /// <summary>
    /// The gallery's image commands over a catalogue made in the test, handled as the program
    /// joins them: the menu's commands, the command managers, and the attributes and adjustment
    /// managers over the current catalogue.
    /// </summary>
    public class GalleryCommandsTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own catalogue root, and Dispose deletes it recursively.
        /// </summary>
        private readonly string _root = Directory.CreateTempSubdirectory("gallery-").FullName;

        public void Dispose() => Directory.Delete(_root, true);

        /// <summary>
        /// Stands in for the program's main container, with a mocked license checker and plugin
        /// helper.
        /// </summary>
        private sealed class Main : MainContainer
        {
            public Main() : base(Mock.Of<ILicenseChecker>(), Mock.Of<IPluginHelper>())
            {
            }

            /// <summary>
            /// Puts the fixture's images manager and database into a Catalogue container and makes
            /// that container current.
            /// </summary>
            public void Open(CatalogueFixture catalogue)
            {
                var container = new Catalogue(this, catalogue.Images);
                // DBManager is set through reflection on its property's setter rather than by a
                // plain assignment.
                typeof(LuminarContainer).GetProperty(nameof(LuminarContainer.DBManager)).SetValue(container, catalogue.DB);
                // Assigned last, so the container already holds both the images manager and the
                // database when it becomes current.
                Current = container;
            }
        }

        private sealed class Catalogue : LuminarContainer
        {
            /// <summary>
            /// Every dependency but the main container is null; only ImagesManager is filled in,
            /// from the fixture.
            /// </summary>
            public Catalogue(MainContainer main, IImagesManager images)
                : base(main, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null)
            {
                ImagesManager = images;
            }
        }

        /// <summary>
        /// Returns the command container too, so tests run its commands directly instead of
        /// resolving it again.
        /// </summary>
        private static async Task<(CatalogueFixture, IDAMImageModel[], Main, GalleryManager, IDAMCommandMediatorContainer)> OpenAsync(string root)
        {
            var catalogue = await CatalogueFixture.OpenAsync(root);
            var folder = catalogue.MakeFolder("Trip", "a.png", "b.png", "c.png");
            // Taken on these days (PNG files carry no capture time: the file's time stands in).
            File.SetLastWriteTime(Path.Combine(folder, "a.png"), new DateTime(2020, 5, 1));
            File.SetLastWriteTime(Path.Combine(folder, "b.png"), new DateTime(2022, 5, 1));
            File.SetLastWriteTime(Path.Combine(folder, "c.png"), new DateTime(2021, 5, 1));
            // Imports the folder under the root folder without any dialog.
            await catalogue.Importer.AddSilentNewFolderAsync(folder, catalogue.Nodes.RootFolder);
            // The models are looked up by path in the listed order, so images[0..2] are a, b and
            // c.
            var images = new[] { "a.png", "b.png", "c.png" }.Select(x => catalogue.Image(Path.Combine(folder, x))).ToArray();
            var commands = new DAMCommandMediatorContainer();
            IOContainer.Instance.RegisterInstance<IDAMCommandMediatorContainer>(commands)
                .RegisterInstance(Mock.Of<ICommonCommandMediatorContainer>());
            var main = new Main();
            main.Open(catalogue);
            return (catalogue, images, main, new GalleryManager(), commands);
        }

        [Fact]
        public async Task RatingFlagAndLabelCommands_ActOnTheSelectedImages_AndAreKeptInTheCatalogue()
        {
            var (catalogue, images, main, gallery, commands) = await OpenAsync(_root);
            // Built and not kept: the test needs it created over main and gallery, not a reference
            // to it.
            _ = new AttributesManager(main, gallery);
            gallery.AddImagesToMultiselectedCollection(images);

            // All three images are selected, so each of them gets rating 4.
            commands.AttributesCommands.SetRating.Execute(4);
            // After clearing the selection only a is selected, so the flag and colour below go to
            // a alone.
            gallery.ClearMultiselectedModels();
            gallery.SelectImage(images[0]);
            commands.AttributesCommands.SetFlag.Execute(ImageFlagType.Flagged);
            commands.AttributesCommands.SetColor.Execute(ImageColorType.Green);

            // Waits for the Picked shortcut to show an image before reading it, since the command
            // does not finish the write within this call.
            await CatalogueFixture.WaitUntilAsync(() => catalogue.Shortcut(DefaultSmartFiltersEnum.Picked).HasImages());
            Assert.Equal(new[] { images[0] }, catalogue.Shortcut(DefaultSmartFiltersEnum.Picked).Images);
            // Paths are kept so the same images can be found in the reopened catalogue.
            var paths = images.Select(x => x.GetImagePath()).ToArray();
            await catalogue.CloseAsync();

            // Reopening from the same root reads every value back from storage, not from the
            // models changed above.
            var reopened = await CatalogueFixture.OpenAsync(_root);
            var read = paths.Select(reopened.Image).ToArray();
            Assert.All(read, x => Assert.Equal(4, x.Rating));
            Assert.Equal((ImageFlagType.Flagged, ImageColorType.Green), (read[0].ImageFlag, read[0].ColorType));
            // b has the shared rating but no flag or colour, which shows those went only to the
            // selected image.
            Assert.Equal((ImageFlagType.Unmarked, ImageColorType.Uncolored), (read[1].ImageFlag, read[1].ColorType));
            reopened.Dispose();
        }

        [Fact]
        public async Task RatedImages_AreFilteredByRating_AndSortedByNameAndDate_InTheGallery()
        {
            var (catalogue, images, main, gallery, commands) = await OpenAsync(_root);
            _ = new AttributesManager(main, gallery);
            // a and c get rating 4, then b alone gets 2, so the ratings become 4, 2, 4.
            gallery.AddImagesToMultiselectedCollection(new[] { images[0], images[2] });
            commands.AttributesCommands.SetRating.Execute(4);
            gallery.ClearMultiselectedModels();
            gallery.SelectImage(images[1]);
            commands.AttributesCommands.SetRating.Execute(2);
            await CatalogueFixture.WaitUntilAsync(() => images.Select(x => x.Rating).SequenceEqual(new[] { 4, 2, 4 }));

            var node = catalogue.Folder(Path.GetDirectoryName(images[0].GetImagePath()));
            node.Select();
            GalleryImagesUpdatedArgs shown = null;
            // shown keeps the latest update; the asserts read it right after each setting call, so
            // they rely on the event being raised within that call.
            catalogue.Events.GalleryImagesUpdated += x => shown = x;
            string[] Names() => shown.ChildImages.Select(x => x.GetFileName()).ToArray();

            // With only 4-star images shown, b (2 stars) drops out, and descending names give c,
            // a.
            node.SetFilterSettings(new KeyValuePair<FilterTypeEnum, string>(FilterTypeEnum.Stars4, null), true);
            node.SetSortSettings(new SortSettingsDataModel(SortTypeEnum.FileName, ListSortDirection.Descending));
            Assert.Equal(new[] { "c.png", "a.png" }, Names());

            // With the filter off all three are shown, still in descending name order: c, b, a.
            node.SetFilterSettings(new KeyValuePair<FilterTypeEnum, string>(FilterTypeEnum.Stars4, null), false);
            Assert.Equal(new[] { "c.png", "b.png", "a.png" }, Names());
            // Ascending capture time follows the file times set in OpenAsync: a 2020, c 2021, b
            // 2022.
            node.SetSortSettings(new SortSettingsDataModel(SortTypeEnum.CaptureTime, ListSortDirection.Ascending));
            Assert.Equal(new[] { "a.png", "c.png", "b.png" }, Names());
            await catalogue.CloseAsync();
        }

        /// <summary>
        /// The program's UI thread: what is posted or sent to it runs on it, one at a time, as the
        /// dispatcher runs it.
        /// </summary>
        private sealed class UiThread : SynchronizationContext
        {
            /// <summary>
            /// Actions run in the order added; GetConsumingEnumerable blocks the thread while the
            /// queue is empty.
            /// </summary>
            private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
            private readonly Thread _thread;

            public UiThread()
            {
                // The thread makes itself the current context, so awaits inside queued work resume
                // on it.
                _thread = new Thread(() =>
                {
                    SetSynchronizationContext(this);
                    foreach (var action in _queue.GetConsumingEnumerable())
                    {
                        action();
                    }
                }) { IsBackground = true };
                // Background thread: the queue is never completed, so the loop never ends and must
                // not keep the process alive.
                _thread.Start();
            }

            public bool IsCurrent => Thread.CurrentThread == _thread;

            /// <summary>
            /// Queues the callback and returns at once, without waiting for it to run.
            /// </summary>
            public override void Post(SendOrPostCallback callback, object state) => _queue.Add(() => callback(state));

            public override void Send(SendOrPostCallback callback, object state)
            {
                // A Send from the UI thread runs inline, because queueing and waiting there would
                // make the thread wait for itself.
                if (IsCurrent)
                {
                    callback(state);
                    return;
                }
                // Blocks the calling thread until the callback has run on the UI thread; the event
                // is disposed after the wait.
                using var done = new ManualResetEventSlim();
                _queue.Add(() => { callback(state); done.Set(); });
                done.Wait();
            }
        }

        [Fact]
        public async Task CopiedEdits_ArePastedOntoTwoImages_KeptInTheCatalogue_AndTheOpenImageIsReloadedOnTheUiThread()
        {
            var (catalogue, images, main, gallery, commands) = await OpenAsync(_root);
            var ui = new UiThread();
            var reloadedOnUi = new TaskCompletionSource<bool>();
            var composers = new Mock<IImageComposerCreator>();
            // Only images[1] reports as loaded, so it is treated as the image open in the editor
            // and is the one reloaded.
            composers.Setup(x => x.IsImageLoaded(images[1])).Returns(true);
            // The editor's composer is built as the program builds it: it hands its histogram to
            // the UI thread and waits for it there.
            composers.Setup(x => x.CreateImageComposer(images[1], It.IsAny<Luminar.DAM.Infrastructure.Interfaces.IDAMCatalogPathsProvider>(),
                    It.IsAny<Common.Core.Interfaces.ICacheManager>(), It.IsAny<CancellationToken>(), true))
                .Callback(() => ui.Send(_ => reloadedOnUi.TrySetResult(ui.IsCurrent), null));
            // The loader shares the same composer creator, so the reload reaches the mocked
            // CreateImageComposer.
            var adjustments = new AdjustmentManager(main, gallery, composers.Object, new DAMLoader(main, composers.Object, gallery));
            // The "7" passed here is the version the last assert expects on the adjustment
            // manager.
            var edited = await catalogue.DB.CreateImageStateAsync("edits.state", "{exposure:1}", "h1", Guid.NewGuid().ToString(), false, "7", "", 1, null);
            images[0].AddStates(edited.ToSingleItemList());
            // Makes the new state current on a, the image whose edits are copied.
            images[0].SetCurrentState(new ImageStateArgs(edited, false, true));

            // Nothing has been copied yet, so paste is off.
            Assert.False(commands.GalleryCommands.PasteAdjustment.CanExecute());
            gallery.SelectImage(images[0]);
            commands.GalleryCommands.CopyAdjustment.Execute();
            // All three are selected, including a, the image the edits were copied from.
            gallery.AddImagesToMultiselectedCollection(images);
            Assert.True(commands.GalleryCommands.PasteAdjustment.CanExecute());
            var returned = new TaskCompletionSource();
            // Paste runs on the UI thread, and returned is set once Execute has returned there.
            ui.Post(_ => { commands.GalleryCommands.PasteAdjustment.Execute(); returned.SetResult(); }, null);

            // The composer callback uses Send and waits for the UI thread; if Execute waited for
            // that reload, neither would finish and this 5-second wait fails.
            Assert.True(returned.Task.Wait(TimeSpan.FromSeconds(5)), "The paste holds the UI thread.");
            // Completes only when CreateImageComposer is called for images[1], and its value says
            // whether the callback ran on the UI thread.
            Assert.True(await reloadedOnUi.Task.WaitAsync(TimeSpan.FromSeconds(5)));
            // The source image keeps the same state object, not a pasted copy.
            Assert.Same(edited, images[0].CurrentState);
            foreach (var image in images.Skip(1))
            {
                // Each other image gets a copy with the same name and data that is not marked
                // original, under a new Guid that the database also holds as current.
                Assert.Equal(("edits.state", "{exposure:1}", false), (image.CurrentState.Name, image.CurrentState.Data, image.CurrentState.IsOriginal));
                Assert.NotEqual(edited.Guid, image.CurrentState.Guid);
                Assert.Equal(image.CurrentState.Guid, (await catalogue.DB.GetCurrentImageStateAsync(image)).Guid);
            }
            // The manager takes its version from the pasted state, "7" here.
            Assert.Equal("7", adjustments.MiplStateVersion);
            await catalogue.CloseAsync();
        }

        [Fact]
        public async Task ResetInTheImageMenu_IsAskedAgain_OnceAPasteOntoAnUneditedImageIsWritten()
        {
            var (catalogue, images, main, gallery, _) = await OpenAsync(_root);
            var composers = new Mock<IImageComposerCreator>();
            _ = new AdjustmentManager(main, gallery, composers.Object, new DAMLoader(main, composers.Object, gallery));
            // The menu gets the event mediator from IOContainer and no web pages manager, which
            // this test does not use.
            var menu = new ImageMenuCommandsProvider(IOContainer.Instance.Resolve<Common.Infrastructure.Interfaces.IEventMediatorContainer>(), null, gallery);
            var edited = await catalogue.DB.CreateImageStateAsync("edits.state", "{exposure:1}", "h1", Guid.NewGuid().ToString(), false, "7", "", 1, null);
            images[0].AddStates(edited.ToSingleItemList());
            images[0].SetCurrentState(new ImageStateArgs(edited, false, true));
            gallery.SelectImage(images[0]);
            menu.CopyAdjustmentCommand.Execute();
            gallery.AddImagesToMultiselectedCollection(new[] { images[1] });
            // Reset is off before the paste, while images[1] has no edits.
            Assert.False(menu.ResetAdjustmentCommand.CanExecute());
            var enabled = new TaskCompletionSource();
            // Hooked before the paste so no change is missed; it completes only on a change after
            // which Reset can run.
            menu.ResetAdjustmentCommand.CanExecuteChanged += (_, _) =>
            {
                if (menu.ResetAdjustmentCommand.CanExecute())
                {
                    enabled.TrySetResult();
                }
            };

            menu.PasteAdjustmentCommand.Execute();

            // WaitAsync throws TimeoutException if Reset never turns on within 5 seconds.
            await enabled.Task.WaitAsync(TimeSpan.FromSeconds(5));
            // The model's current state must be the one written to the database.
            Assert.Equal(images[1].CurrentState.Guid, (await catalogue.DB.GetCurrentImageStateAsync(images[1])).Guid);
            await catalogue.CloseAsync();
        }

        [Fact]
        public async Task PublishMenuCommand_OpensANewWebPage_WithTheSelectedImages()
        {
            var (catalogue, images, _, gallery, _) = await OpenAsync(_root);
            var pages = new Mock<IWebPagesManager>();
            var menu = new ImageMenuCommandsProvider(IOContainer.Instance.Resolve<Common.Infrastructure.Interfaces.IEventMediatorContainer>(), pages.Object, gallery);
            gallery.AddImagesToMultiselectedCollection(new[] { images[0], images[2] });

            menu.PublishToWebPageCommand.Execute();

            // The list must hold the selected images in selection order, a then c, with null first
            // and an empty string last.
            pages.Verify(x => x.ShowNewWebPageInfoWindow(null, It.Is<List<IDAMImageModel>>(l => l.SequenceEqual(new[] { images[0], images[2] })), ""));
            await catalogue.CloseAsync();
        }

        [Fact]
        public void SurveyBanner_StaysHidden_WhenTheSurveyRequestFails()
        {
            var survey = new Mock<ISurveyService>();
            // The request fails at once with a faulted task, as when the service is offline.
            survey.Setup(x => x.GetCurrentSurveyAsync()).Returns(Task.FromException<Common.Web.DataModels.SurveyBannerData>(new System.Net.Http.HttpRequestException("offline")));
            // The UI thread: what the banner leaves for it to run is kept and run below.
            var posted = new List<Action>();
            // CallBase keeps the base behaviour of every member but Post, which only collects the
            // callback.
            var ui = new Mock<SynchronizationContext> { CallBase = true };
            ui.Setup(x => x.Post(It.IsAny<SendOrPostCallback>(), It.IsAny<object>())).Callback<SendOrPostCallback, object>((c, s) => posted.Add(() => c(s)));
            var previous = SynchronizationContext.Current;
            // The context is set only while the banner is built, so the banner picks up this
            // context; the test thread's own is restored right after.
            SynchronizationContext.SetSynchronizationContext(ui.Object);
            var banner = new SurveyBannerViewModel(survey.Object);
            SynchronizationContext.SetSynchronizationContext(previous);

            // Running the collected callbacks must not throw, so the failed request is handled
            // inside the banner.
            Assert.Null(Record.Exception(() => posted.ForEach(x => x())));
            Assert.False(banner.IsVisible);
        }
    }
}
