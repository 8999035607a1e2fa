/*
 * Drives the document's undo history from end to end. A HistoryManager holds the step list and
 * hands each restore to the loader. A HistoryService over it and a small preview document writes
 * one step file per edit into the document's cache, and moves the current step on undo, redo or a
 * jump to a step id. CreateFirstStep must come before any AddStep. Step files are found through
 * the cache manager by each step's Guid. Setting the loader's error shows how the service handles
 * a failed restore.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.DataModels.History;
using Common.Core.Helpers.Files;
using Common.Core.Interfaces;
using Common.Core.Interfaces.History;
using Common.Core.Managers;
using Common.Core.Models.Document;
using Common.Core.Models.History;
using Common.Core.Models.Image;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Models.FlipRotate;
using MiplWrapper;
using Moq;
using Xunit;

namespace Tests.CommonCore
{
    /// <summary>
    /// The document's history as the editor's container wires it: a history manager over the program's state
    /// loader, and the history service over them and the document. The loader here records the step files it is
    /// asked to restore, since the restore itself and the interface run on WPF types.
    /// </summary>
    public class HistoryServiceTests
    {
        private sealed class RecordingLoader : IHistoryStateLoader
        {
            public List<string> Restored { get; } = new List<string>();

            /// <summary>
            /// This is the result every restore returns. A test sets it to a failure code to check
            /// that the service stays on its current step.
            /// </summary>
            public DocumentErrorsEnum Error { get; set; } = DocumentErrorsEnum.NoError;

            public Task<IDeserializeHistoryStepResult> LoadStateAsync<T>(T document, IDeserializeSpecific<T> deserializeSpecific,
                IUIController uiController, IRenderManager renderManager, ILayersManager layersManager,
                IBrushService brushService, string pathToStep, CancellationToken cancellationToken)
                where T : IImageDocument
            {
                Restored.Add(pathToStep);
                // Completes at once with the chosen error and an empty message, so awaited undo,
                // redo and step jumps finish without touching the document.
                return Task.FromResult<IDeserializeHistoryStepResult>(new DeserializeHistoryStepResult(Error, string.Empty));
            }
        }

        private readonly RecordingLoader _loader = new RecordingLoader();
        private readonly HistoryManager _manager;
        private readonly PreviewImageDocument _document;
        private readonly HistoryService _history;

        public HistoryServiceTests()
        {
            CoreTestEnvironment.Ensure();
            // A 2 by 2 image at four bytes per pixel needs 16 bytes. The cache manager over the
            // shared test paths decides where step files are written.
            _document = new PreviewImageDocument(new MiplImage(new MiplImageData(2, 2, new byte[16])), Mock.Of<IProcessingManager>(),
                new CacheManager(CoreTestEnvironment.Paths), new ImageStorage(), CancellationToken.None);
            _manager = new HistoryManager(null, _loader);
            _history = new HistoryService(_manager, _document, null, null, Mock.Of<IBrushService>(), null);
        }

        /// <summary>
        /// Maps a step's index in the manager to its step file through the step's Guid, so
        /// assertions can compare against the paths the loader recorded.
        /// </summary>
        private string StepFile(int index) => _document.CacheManager.GetNameHistoryStepFile(_manager.Steps[index].Guid);

        [Fact]
        public async Task EachEditIsAStepFile_AndUndoRedoRestoreTheNeighbouringSteps()
        {
            var saves = 0;
            _history.SaveHistoryStepFinished += () => saves++;
            _history.CreateFirstStep();
            // The orientation is changed before the rotate step so the test can find it again in
            // that step's saved file.
            _document.ImageStorage.FlipRotateInfo = new FlipRotateInfo(ImageOrientationEnum.kMiplImageOrientationRotate90);
            _history.AddStep("Rotate Right", CancellationToken.None);
            _history.AddStep("Rename", CancellationToken.None, "Sky");

            // The first step and both edits each raise SaveHistoryStepFinished once.
            Assert.Equal(3, saves);
            Assert.Equal(new[] { "Original Image", "Rotate Right", "Rename" }, _manager.Steps.Select(step => step.Name));
            Assert.Equal("Sky", _manager.Steps[2].Data);
            Assert.Equal(ImageOrientationEnum.kMiplImageOrientationRotate90,
                HistoryLayersParser.Deserialize(PListHelper.GetRootNodeFromFileSync(StepFile(1))).ImageOrientation);
            Assert.True(_history.GetCanUndo());
            Assert.False(_history.GetCanRedo());

            // There are three undos from step 2. The first two restore steps 1 and 0. The third
            // has no older step and restores nothing, so the only later path comes from the redo
            // back to step 1.
            await _history.Undo(_document, null, CancellationToken.None);
            await _history.Undo(_document, null, CancellationToken.None);
            await _history.Undo(_document, null, CancellationToken.None);
            Assert.False(_history.GetCanUndo());
            await _history.Redo(_document, null, CancellationToken.None);

            Assert.Equal(new[] { StepFile(1), StepFile(0), StepFile(1) }, _loader.Restored);
            Assert.All(_loader.Restored, path => Assert.True(File.Exists(path)));
            Assert.Equal(1, _history.GetIndexOfCurrentHistoryStep());
            Assert.True(_history.GetCanRedo());
        }

        [Fact]
        public async Task AnEditAfterUndo_DropsTheUndoneSteps_AndTheCheckpointSavedOnThem()
        {
            _history.CreateFirstStep();
            _history.AddStep("A", CancellationToken.None);
            _history.AddStep("B", CancellationToken.None);
            // Marking the current step as saved makes it the checkpoint. Undoing away from it
            // clears that, and the later edit drops the undone step B, so the checkpoint does not
            // return.
            _document.LastSavedHistoryStep = _history.GetIndexOfCurrentHistoryStep();
            Assert.True(_history.IsCheckPoint(_document.LastSavedHistoryStep));

            await _history.Undo(_document, null, CancellationToken.None);
            Assert.False(_history.IsCheckPoint(_document.LastSavedHistoryStep));
            _history.AddStep("C", CancellationToken.None);

            Assert.Equal(new[] { "Original Image", "A", "C" }, _manager.Steps.Select(step => step.Name));
            Assert.False(_history.GetCanRedo());
            Assert.False(_history.IsCheckPoint(_document.LastSavedHistoryStep));
        }

        [Fact]
        public async Task ASavedHistory_GoesToAStepByItsId_AndKeepsItsStepWhenTheRestoreFails()
        {
            // Builds three saved steps, each using its id string for several arguments, with only
            // s0 given true for the last one. CreateHistory then starts at index 1, so both undo
            // and redo are open.
            var steps = new[] { "s0", "s1", "s2" }
                .Select(id => new HistoryStepInfo(id, id, null, null, string.Empty, ImageOrientationEnum.Default0, id, id == "s0"))
                .ToList();
            _history.CreateHistory(steps, 1);
            Assert.True(_history.GetCanUndo() && _history.GetCanRedo());

            // An unknown id and the id of the current step both leave the loader unused.
            await _history.ToStepAsync(_document, null, "unknown", CancellationToken.None);
            await _history.ToStepAsync(_document, null, "s1", CancellationToken.None);
            Assert.Empty(_loader.Restored);

            // A failed restore keeps index 1. The same jump with no error moves to index 2 and
            // restores the step file for s2.
            _loader.Error = DocumentErrorsEnum.OpenHistoryStep;
            await _history.ToStepAsync(_document, null, "s2", CancellationToken.None);
            Assert.Equal(1, _history.GetIndexOfCurrentHistoryStep());

            _loader.Error = DocumentErrorsEnum.NoError;
            await _history.ToStepAsync(_document, null, "s2", CancellationToken.None);
            Assert.Equal(2, _history.GetIndexOfCurrentHistoryStep());
            Assert.Equal(_document.CacheManager.GetNameHistoryStepFile("s2"), _loader.Restored.Last());
        }
    }
}
