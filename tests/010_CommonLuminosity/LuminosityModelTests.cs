/*
 * Tests the luminosity tool's model and its own undo list. BeginMasking is expected to open a
 * single stroke on the current image composer, append a default LuminositySettings with true as
 * the second argument, and raise ResetEnabledChanged with true, while a repeated call does none of
 * this again. The history test traces how LuminosityHistoryManager ignores records before
 * StartHistory, runs or skips the do action when recording, and drops undone steps once a new step
 * arrives.
 */
using System.Collections.Generic;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Brush;
using Common.Core.Managers;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Luminosity.Models;
using Moq;
using Xunit;

namespace Tests.CommonLuminosity
{
    /// <summary>
    /// The luminosity tool's masking session and its undo list. Commits and resets also tell the
    /// UI controller, whose signatures carry WPF types, so those are followed through the code
    /// instead.
    /// </summary>
    public class LuminosityModelTests
    {
        [Fact]
        public void BeginMasking_OpensOneStrokeWithAMaskOnlyEmptyRange()
        {
            var composer = new Mock<IImageComposer>();
            var storage = Mock.Of<IImageComposerStorage>(s => s.CurrentImageComposer == composer.Object);
            var model = new LuminosityModel(null, Mock.Of<IBrushManager>(), null, null, storage,
                Mock.Of<IBrushHistoryManager>(), new LuminosityHistoryManager());
            var resetEnabled = new List<bool>();
            model.ResetEnabledChanged += resetEnabled.Add;

            model.BeginMasking();
            model.BeginMasking();

            composer.Verify(c => c.StartStroke(), Times.Once);
            composer.Verify(c => c.AppendLuminosity(new LuminositySettings(), true), Times.Once);
            Assert.Equal(new[] { true }, resetEnabled);
        }

        [Fact]
        public void History_KeepsStepsOnlyWhileStarted_ANewStepDropsTheUndoneOnes()
        {
            var history = new LuminosityHistoryManager();
            var log = new List<string>();
            history.RecordActionWithoutExecute(() => log.Add("redo 0"), () => log.Add("undo 0"));
            history.Undo();
            Assert.Empty(log);

            history.StartHistory();
            history.RecordAction(() => log.Add("do 1"), () => log.Add("undo 1"));
            history.RecordActionWithoutExecute(() => log.Add("redo 2"), () => log.Add("undo 2"));
            history.Undo();
            history.RecordActionWithoutExecute(() => log.Add("redo 3"), () => log.Add("undo 3"));
            history.Redo();
            history.Undo();
            history.Undo();
            history.Undo();
            history.Redo();
            // Trace: RecordAction runs do 1; step 2 is stored without running; Undo gives undo 2;
            // step 3 replaces the undone step 2, so Redo finds nothing; three Undos give undo 3,
            // undo 1, then nothing at the bottom; Redo reruns step 1's do action.
            Assert.Equal(new[] { "do 1", "undo 2", "undo 3", "undo 1", "do 1" }, log);

            history.Clear();
            history.RecordActionWithoutExecute(() => log.Add("redo 4"), () => log.Add("undo 4"));
            history.Undo();
            // Clear is expected to stop the history as well as empty it: the later record and undo
            // add nothing, so the log stays at five entries.
            Assert.Equal(5, log.Count);
        }
    }
}
