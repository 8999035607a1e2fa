/*
 * Turns a search's image guids into a temporary smart-filter node and makes it the current node of
 * the open catalogue, replacing and disposing the previous results node on each call.
 */
using System.Collections.Generic;
using System.Linq;
using DBCoreWinWrapper;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Nodes;

namespace Luminar.DAM.Core.Managers
{
    /// <summary>
    /// The catalogue's search, which the main content holds: a search's images are shown in the
    /// gallery as a node of their own.
    /// </summary>
    public class SearchManager : ISearchManager
    {
        private readonly MainContainer _mainContainer;
        private RecentlySearchedNodeModel _results;

        public SearchManager(MainContainer mainContainer)
        {
            _mainContainer = mainContainer;
        }

        public void ShowResults(IEnumerable<string> imageGuids)
        {
            LuminarContainer catalogue = _mainContainer.Current;
            // When no catalogue or node manager is open nothing happens, and earlier results stay
            // as they were.
            if (catalogue?.NodeManager == null)
            {
                return;
            }
            // Guids the image cache doesn't hold are dropped, so the node may show fewer images
            // than guids given, or none.
            List<IDAMImageModel> images = imageGuids
                .Select(guid => catalogue.Storage.ImageCache.TryGetImageModelByGuid(guid, out IDAMImageModel image) ? image : null)
                .Where(x => x != null).ToList();
            // The old node is disposed while it may still be current; SetCurrentNode below then
            // switches to the new node, which is always a new instance.
            _results?.Dispose();
            _results = new RecentlySearchedNodeModel(DefaultSmartFiltersEnum.Search, null, catalogue.NodeManager,
                new DBSmartFilterWrapper { Name = "Search" }, null, catalogue.ContainerEventManager);
            _results.AddImagesToFilter(images);
            catalogue.NodeManager.NodeNavigator.SetCurrentNode(_results);
        }
    }
}
