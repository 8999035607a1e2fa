/*
 * Checks that AssistantTemplateSelectionManager marks the assistant template last applied as
 * selected and clears that mark when a later history step arrives. The manager listens to three
 * sources: a mocked photo history, a real LocalOperationManager and a mocked composer storage. It
 * reports deselection through a mocked reporter. Each test drives the manager by raising those
 * sources' events in a set order.
 */
using System;
using Common.Core.Interfaces;
using Common.Core.Managers;
using Common.Core.Models.History;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ImageProcessing;
using Luminar.DAM.AiAssistant.Templates;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Models;
using Moq;
using Prism.Events;
using Xunit;

namespace Tests.AiAssistant
{
    /// <summary>
    /// The one assistant template applied stays chosen until the photo's or a tool's history moves on.
    /// </summary>
    public class AssistantTemplateSelectionTests
    {
        private readonly Mock<IImageOperationManager> _history = new Mock<IImageOperationManager>();
        private readonly LocalOperationManager _localHistory = new LocalOperationManager();
        private readonly Mock<IImageComposerStorage> _composers = new Mock<IImageComposerStorage>();
        private readonly Mock<ITemplateReporter> _reporter = new Mock<ITemplateReporter>();
        private readonly AssistantTemplateSelectionManager _manager;

        public AssistantTemplateSelectionTests()
        {
            _manager = new AssistantTemplateSelectionManager(_history.Object, _localHistory, _reporter.Object,
                new EventAggregator(), _composers.Object);
        }

        private static INewTemplateModel Template(string guid)
        {
            var template = new Mock<INewTemplateModel>();
            template.SetupGet(x => x.Guid).Returns(guid);
            // SetupProperty makes IsSelected a stored get/set property that starts true, so the
            // test can read back what the manager writes to it.
            template.SetupProperty(x => x.IsSelected, true);
            return template.Object;
        }

        [Fact]
        public void A_step_of_a_tools_own_history_deselects_the_template()
        {
            var template = Template("a");
            _manager.SelectCurrentTemplate(template);
            // The local history is started first, so the AddOperation below counts as a step of a
            // tool's own history.
            _localHistory.StartLocalHistory(1);

            _localHistory.AddOperation(Mock.Of<IRevertibleOperation<object, object>>(), Mock.Of<IMemento>());

            Assert.False(template.IsSelected);
        }

        [Fact]
        public void Switching_templates_keeps_the_new_one_through_its_own_apply_then_a_later_step_deselects_it()
        {
            var first = Template("a");
            var second = Template("b");
            _manager.SelectCurrentTemplate(first);

            _manager.SelectCurrentTemplate(second);
            Assert.False(first.IsSelected);
            // Switching templates clears the old template's mark and reports the change for that
            // old template.
            _reporter.Verify(x => x.RaiseSelectionChanged(first));

            // A step recorded right after the switch belongs to the new template's own apply, so
            // the second template stays selected.
            _history.Raise(x => x.StepRecorded += null, (object)"other");
            Assert.True(second.IsSelected);

            // The composer storage reporting a finished preset apply ends that allowance, so the
            // next recorded step deselects the second template.
            _composers.Raise(x => x.PresetApplyingStatusChanged += null, ProcessingStatusEnum.Finished, "B");
            _history.Raise(x => x.StepRecorded += null, (object)"other");
            Assert.False(second.IsSelected);
        }
    }
}
