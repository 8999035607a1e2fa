using System.Threading.Tasks;
using Common.Core.Document;
using Common.Localizer.Helpers;
using Luminar5.Core.Templates;
using Luminar5.Core.Templates.ActiveTemplate;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.UserTemplates;
using Moq;
using Prism.Events;
using Xunit;

namespace Tests.Luminar5Core
{
    /// <summary>
    /// A template selected through the notifier becomes the selected template of the storage that
    /// the active template card reads: it is marked selected, and an edited one is headed with its
    /// name and the "edited" mark; a second selection deselects the first.
    /// </summary>
    public class ActiveTemplateTests
    {
        [Fact]
        public async Task ASelectedEditedTemplate_IsHeadedAsEdited_AndGivesWayToTheNext()
        {
            var notifier = new TemplateNotifier();
            var events = new EventAggregator();
            var storage = new SelectedTemplateStorage(Mock.Of<IDocumentStateReporter>(), Mock.Of<ITemplatesProvider>(),
                events, Mock.Of<INewTemplateModelFactory>(), Mock.Of<ITemplateImageCreator>(), notifier);
            var model = new ActiveTemplateModel(events, storage, Mock.Of<ITemplatesCreator>(), Mock.Of<ITemplateImageCreator>());
            var first = Template("Sunset", true);
            var second = Template("Mist", false);

            notifier.RaiseSelectionChanged(first.Object);
            Assert.True(first.Object.IsSelected);
            Assert.Equal($"Sunset ({"edited".Translate()})", await model.GetHeaderNameAsync());

            notifier.RaiseSelectionChanged(second.Object);
            Assert.False(first.Object.IsSelected);
            Assert.Same(second.Object, storage.GetSelectedTemplate());
            Assert.Equal("Mist", await model.GetHeaderNameAsync());
        }

        private static Mock<INewTemplateModel> Template(string name, bool isChanged)
        {
            var template = new Mock<INewTemplateModel>();
            template.SetupProperty(t => t.IsSelected);
            template.Setup(t => t.Name).Returns(name);
            template.Setup(t => t.GetIsChangedAsync()).ReturnsAsync(isChanged);
            return template;
        }
    }
}
