/*
 * A subclass of ImagesManager that adds no behaviour of its own, so it acts exactly as the base
 * manager does over whatever storage and database it is given. Its constructor takes the same
 * services as the base and hands every one of them straight on.
 */
using Common.Core.Interfaces;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.UI.Interfaces;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Storages;
using Luminar.DAM.Infrastructure.Interfaces;
using Prism.Events;

namespace Luminar.DAM.Core.Managers
{
    /// <summary>
    /// The images of the plug-in mode: those the host hands the program, over its own temporary
    /// catalogue.
    /// </summary>
    public class ImagesManagerPlugin : ImagesManager
    {
        /// <summary>
        /// The arguments go on in the base constructor's order, which puts windowBackgroundChanger
        /// before mediatorContainer, the reverse of this constructor's own parameter list.
        /// </summary>
        public ImagesManagerPlugin(IDBManager dbManager, DAMStorage storage, ContainerEventManager containerEventManager, IPreviewManager previewManager,
            IAdjustmentManager adjustmentManager, PathManager pathManager, ITaskManager taskManager, IOperationManager operationManager, IBackupManager backupManager,
            IFilePathsModel blackListManager, IDAMCatalogPathsProvider catalogPathsProvider, IImageLoader imageLoader, IEventMediatorContainer mediatorContainer,
            IWindowBackgroundChanger windowBackgroundChanger, IEventAggregator eventAggregator, IPreviewLoader previewLoader, ISmartSearchManager smartSearchManager,
            IDialogCreator dialogCreator)
            : base(dbManager, storage, containerEventManager, previewManager, adjustmentManager, pathManager, taskManager, operationManager, backupManager,
                blackListManager, catalogPathsProvider, imageLoader, windowBackgroundChanger, mediatorContainer, eventAggregator, previewLoader, smartSearchManager,
                dialogCreator)
        {
        }
    }
}
