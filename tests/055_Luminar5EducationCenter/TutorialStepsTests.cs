/*
 * Checks the tutorial's element steps against a mocked hint executor: each step hooks itself,
 * counts once when its own user action arrives and then unhooks. The constructor makes the mock's
 * hook and unhook calls add to and remove from _hooked, so _hooked always holds the user actions
 * currently registered and tests can fire them directly. Hook subscribes a counter to every step
 * before hooking it, and the tests raise executor events or call hooked actions and compare the
 * counts.
 */
using System.Collections.Generic;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces.Filters;
using Luminar.Core.Interfaces.Tutorial;
using Luminar.DAM.Core.Interfaces.Tutorial;
using Luminar5.EducationCenter.ViewModels;
using Moq;
using Xunit;

namespace Tests.EducationCenter
{
    /// <summary>
    /// A scenario's hints are hooked to the user's actions through the hint executor. (The scenario
    /// file itself is read into hints placed at WPF points, so its loading does not run here.)
    /// </summary>
    public class TutorialStepsTests
    {
        private readonly Mock<IHintExecutor> _executor = new Mock<IHintExecutor>();
        /// <summary>
        /// A List, so the same action hooked twice would appear twice and an unhook removes one
        /// entry.
        /// </summary>
        private readonly List<IUserAction> _hooked = new List<IUserAction>();

        public TutorialStepsTests()
        {
            _executor.Setup(e => e.HookUserChange(It.IsAny<FilterType>(), It.IsAny<IUserAction>()))
                .Callback<FilterType, IUserAction>((_, action) => _hooked.Add(action));
            _executor.Setup(e => e.UnHookUserChange(It.IsAny<FilterType>(), It.IsAny<IUserAction>()))
                .Callback<FilterType, IUserAction>((_, action) => _hooked.Remove(action));
        }

        /// <summary>
        /// Returns one counter per step, by position; done[i] is how many times steps[i] raised
        /// StepExecuted.
        /// </summary>
        private static int[] Hook(params IElementStep[] steps)
        {
            var done = new int[steps.Length];
            for (var i = 0; i < steps.Length; i++)
            {
                // The for variable is a single variable shared by every pass, so capturing i would
                // make every handler use steps.Length and throw; the copy fixes the index for each
                // step.
                var index = i;
                // Subscribed before HookElement, so a step that completes while hooking is still
                // counted.
                steps[i].StepExecuted += () => done[index]++;
                steps[i].HookElement();
            }

            return done;
        }

        [Fact]
        public void ScenarioSteps_CompleteOnTheirActionsInOrder_AndStopOnAStepNotDone()
        {
            var done = Hook(new FilterStep(FilterType.ProContrast, _executor.Object),
                new InstrumentStep(FilterType.natureGrad, NavigationToViewEnum.GradientOverlayContainerView, _executor.Object),
                new BrushStep(_executor.Object),
                new ExportStep(_executor.Object));

            // The FilterStep is the only step here that registers a user action, so it is
            // _hooked[0].
            _hooked[0].EffectParameterChanged("Amount");
            _executor.Raise(e => e.HookMode += null, FilterType.natureGrad);
            _executor.Raise(e => e.HookBrush += null);
            // HookBrush is raised twice, yet the BrushStep's count stays at 1, because a finished
            // step has unhooked.
            _executor.Raise(e => e.HookBrush += null);

            Assert.Equal(new[] { 1, 1, 1, 0 }, done);
            // All three finished steps have removed their actions; the ExportStep is still waiting
            // for its own event.
            Assert.Empty(_hooked);
            _executor.Raise(e => e.HookExport += null);
            Assert.Equal(1, done[3]);
        }

        [Fact]
        public void Steps_IgnoreOtherActions_AndDoNothingOnceUnhooked()
        {
            var crop = new InstrumentStep(FilterType.Crop, NavigationToViewEnum.LocalCropView, _executor.Object);
            var mask = new MaskStep(FilterType.ProContrast, _executor.Object);
            var layer = new LayerStep(_executor.Object);
            var done = Hook(crop, mask, layer);

            // A mode event for ProContrast does not complete the Crop InstrumentStep, which waits
            // for its own filter type.
            _executor.Raise(e => e.HookMode += null, FilterType.ProContrast);
            // Here _hooked[0] is the MaskStep's action, and a parameter change does not complete a
            // mask step.
            _hooked[0].EffectParameterChanged("Amount");
            layer.UnHookElement();
            // The LayerStep was unhooked just before, so LayerSelected no longer reaches it.
            _executor.Raise(e => e.LayerSelected += null);
            Assert.Equal(new[] { 0, 0, 0 }, done);

            // Only MaskChanged completes the mask step: done becomes { 0, 1, 0 }.
            _hooked[0].MaskChanged();
            Assert.Equal(new[] { 0, 1, 0 }, done);
        }

        [Fact]
        public void FilterStep_RegistersWithANewDevelop_WithoutStayingHooked()
        {
            var step = new FilterStep(FilterType.ProContrast, _executor.Object);
            var done = Hook(step);
            step.UnHookElement();

            _executor.Raise(e => e.DevelopCreated += null);

            // Two hook calls: one from HookElement and one from DevelopCreated, raised after
            // UnHookElement; _hooked being empty shows the second was undone as well.
            _executor.Verify(e => e.HookUserChange(FilterType.ProContrast, It.IsAny<IUserAction>()), Times.Exactly(2));
            Assert.Empty(_hooked);
            Assert.Equal(0, done[0]);
        }

        [Fact]
        public void HookedFilterAndMaskSteps_StayHookedOnANewDevelop_AndComplete()
        {
            var done = Hook(new FilterStep(FilterType.ProContrast, _executor.Object), new MaskStep(FilterType.ProContrast, _executor.Object));

            _executor.Raise(e => e.DevelopCreated += null);
            // ToArray takes a copy because each completed step unhooks and removes its action from
            // _hooked, and changing a List during foreach throws.
            foreach (var action in _hooked.ToArray())
            {
                action.EffectParameterChanged("Amount");
                action.MaskChanged();
            }

            // Each action gets both calls, but each step counts only the one it waits for, once.
            Assert.Equal(new[] { 1, 1 }, done);
        }
    }
}
