using System;
using Common.Core.Interfaces;
using Common.Core.Managers;
using Common.Core.Models.History;

namespace Common.Core.Services
{
    /// <summary>
    /// The erase tool's service; a document holds one, over its erase manager, recording its
    /// steps in the document's history.
    /// </summary>
    public class EraseService
    {
        private readonly HistoryService _historyService;
        private readonly EraseManager _eraseManager;
        private readonly ILayersManager _layersManager;

        public EraseService(HistoryService historyService, EraseManager eraseManager, ILayersManager layersManager)
        {
            _historyService = historyService ?? throw new ArgumentNullException(nameof(historyService));
            _eraseManager = eraseManager ?? throw new ArgumentNullException(nameof(eraseManager));
            _layersManager = layersManager ?? throw new ArgumentNullException(nameof(layersManager));
        }
    }
}
