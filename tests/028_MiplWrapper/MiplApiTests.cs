/*
 * Drives MiplApi and checks what reaches its native composer, read through mipl.Engine.State; the
 * state is taken once before the calls and read after them, so the assertions expect it to follow
 * later changes. The managed masking objects arrive as different native values, as the expected
 * arrays show.
 */
using Common.ImageProcessing.Primitives;
using ImageProcessing;
using Xunit;

namespace Tests.MiplWrapper
{
    public unsafe class MiplApiTests
    {
        [Fact]
        public void ObjectMasks_ReachTheComposerShiftedByOne_AndCopyPasteRestoresThem()
        {
            using var api = new MiplApi();
            mipl.ComposerState state = mipl.Engine.State(api.GetMiplComposer());

            // Human arrives as Background and Sky as Foreground; removing Human after the copy
            // leaves only Foreground, and pasting brings both back in the order added.
            api.AddObjectMask(AIMaskingObject.Human);
            api.AddObjectMask(AIMaskingObject.Sky);
            api.CopyMask();
            api.TakeAwayObjectMask(AIMaskingObject.Human);
            Assert.Equal(new[] { mipl.AIMaskingObject.Foreground }, state.Mask);
            api.PasteMask();

            Assert.Equal(new[] { mipl.AIMaskingObject.Background, mipl.AIMaskingObject.Foreground }, state.Mask);
        }

        [Fact]
        public void SettingsAreKept_AndAnUnlistedMaskingObjectFallsBackToBackground()
        {
            using var api = new MiplApi();
            mipl.ComposerState state = mipl.Engine.State(api.GetMiplComposer());

            // Export processing, Background refinement (as RefinementAgainstClean) and the colour
            // range are each passed on, and SelectAll is sent as Background.
            api.SetProcessingMode(true);
            api.SetRefinementMode(RefinementMode.Background);
            api.SetColorSelectionRange(0.25f, false);
            api.AddObjectMask(AIMaskingObject.SelectAll);

            Assert.Equal(mipl.ComposerProcessingMode.MiplComposerExport, state.ProcessingMode);
            Assert.Equal(mipl.RefinementMode.RefinementAgainstClean, state.Refinement);
            Assert.Equal(0.25f, state.ColorSelectionRange);
            Assert.Equal(new[] { mipl.AIMaskingObject.Background }, state.Mask);
        }

        [Fact]
        public void MainObject_ReachesTheComposerAsTheLastNativeObject_NotAsBackground()
        {
            using var api = new MiplApi();
            mipl.ComposerState state = mipl.Engine.State(api.GetMiplComposer());

            api.AddObjectMask(AIMaskingObject.MainObject);

            Assert.Equal(new[] { mipl.AIMaskingObject.Eyes }, state.Mask);
        }

        [Fact]
        public void Dispose_ReleasesTheComposerOnce()
        {
            var api = new MiplApi();

            // A second Dispose must not fail, and afterwards the composer handle is null.
            api.Dispose();
            api.Dispose();

            Assert.True(api.GetMiplComposer() == null);
        }
    }
}
