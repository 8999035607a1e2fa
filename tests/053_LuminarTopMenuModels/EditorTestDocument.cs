/*
 * Each new instance builds a fresh editor container and document and registers the command
 * mediators again. Because Unity's RegisterInstance replaces the earlier registration, the
 * program-wide services see the document of the last instance created. The document gets a
 * processing manager from the app settings, a cache manager on the test paths and a history
 * service over the recording loader. Only after all of these are set is the document made current
 * and the mediators registered.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Containers;
using Common.Core.DataModels.History;
using Common.Core.Interfaces;
using Common.Core.Interfaces.History;
using Common.Core.Managers;
using Common.Core.Models.History;
using Common.Core.Models.Image;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Luminar.Core.Containers;
using Luminar.Core.Documents;
using Luminar.Core.Logics;
using Luminar.Core.Storages;
using Moq;
using Tests.CommonCore;
using Unity;

namespace Tests.LuminarTopMenuModels
{
    /// <summary>
    /// The editor's container with one open document, its history and its command managers registered in
    /// the program's container as the container's InitManagers does. The history's loader records the step
    /// files it is asked to restore, since the restore itself runs on WPF types.
    /// </summary>
    internal sealed class EditorTestDocument
    {
        /// <summary>
        /// Every constructor argument is null; only the storage that holds the current document is
        /// set.
        /// </summary>
        private sealed class TestContainer : LuminarContainer
        {
            public TestContainer() : base(null, null, null, null, null, null, null)
            {
                LuminarStorage = new LuminarStorage();
            }
        }

        /// <summary>
        /// Always reports NoError with an empty message and keeps each requested path in order.
        /// </summary>
        private sealed class RecordingLoader : IHistoryStateLoader
        {
            public List<string> Restored { get; } = new List<string>();

            public Task<IDeserializeHistoryStepResult> LoadStateAsync<T>(T document, IDeserializeSpecific<T> deserializeSpecific,
                IUIController uiController, IRenderManager renderManager, ILayersManager layersManager,
                IBrushService brushService, string pathToStep, CancellationToken cancellationToken)
                where T : IImageDocument
            {
                Restored.Add(pathToStep);
                return Task.FromResult<IDeserializeHistoryStepResult>(new DeserializeHistoryStepResult(DocumentErrorsEnum.NoError, string.Empty));
            }
        }

        private readonly RecordingLoader _loader = new RecordingLoader();

        public EditorTestDocument()
        {
            // Runs before CoreTestEnvironment.Paths and the app settings are read below.
            CoreTestEnvironment.Ensure();
            // No UI thread here: the menus and panels take navigation on the publisher's thread.
            EventContainer.EventInstance.EventAggregator.GetEvent<NavigationToModuleEvent>().SynchronizationContext = null;
            Container = new TestContainer();
            var processing = new ProcessingManager(AppStorages.AppSettings.ProcessingSettings);
            Document = new LuminarImageDocument("document", processing, new ImageStorage());
            Document.CacheManager = new CacheManager(CoreTestEnvironment.Paths);
            // The history manager gets null for its UI controller and the recording loader as its
            // loader. Of the service's other arguments, only the brush service is set.
            Document.HistoryService = new HistoryService(new HistoryManager(null, _loader), Document, null, null, Mock.Of<IBrushService>(), null);
            Container.LuminarStorage.SetCurrentImageDocument(Document);
            // Registered last, after the document has become current.
            IOContainer.Instance.RegisterInstance<ICommonCommandMediatorContainer>(new LuminarCommandMediatorContainer(Container));
        }

        public LuminarContainer Container { get; }

        public LuminarImageDocument Document { get; }

        /// <summary>
        /// This is the loader's live list, so restores made later show up without reading the
        /// property again.
        /// </summary>
        public IReadOnlyList<string> RestoredSteps => _loader.Restored;
    }
}
