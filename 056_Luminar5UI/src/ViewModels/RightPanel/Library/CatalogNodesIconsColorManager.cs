/*
 * Keeps the icon colour of catalog tree nodes in the library panel fixed: each shown node under
 * the given roots gets the same colour string. It watches the roots and their direct children for
 * visibility changes, emptiness changes and child-collection changes. Any of these queues a full
 * recolour pass on the dispatcher. Calling ReinitColors with new roots moves all these
 * subscriptions from the old set to the new one.
 */
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Extensions;
using Luminar.DAM.Library.ViewModels;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Luminar5.UI.ViewModels.RightPanel.Library
{
    public class CatalogNodesIconsColorManager
    {
        /// <summary>
        /// The single colour string applied to every node that gets coloured.
        /// </summary>
        private const string Color = "#80FFFFFF";

        private readonly IFilterIconsColorProvider _colorProvider;
        private readonly IDispatcher _dispatcher;

        private ReadOnlyObservableCollection<NodeViewModel> _rootCollections;

        public CatalogNodesIconsColorManager(IFilterIconsColorProvider colorProvider, IDispatcher dispatcher)
        {
            _colorProvider = colorProvider;
            _dispatcher = dispatcher;
        }

        public void ReinitColors(ReadOnlyObservableCollection<NodeViewModel> rootCollections)
        {
            // On the first call _rootCollections is still null and goes through OrEmptyIfNull in
            // GetFirstLevelChildren.
            UnSubscribeEvents(_rootCollections);
            _rootCollections = rootCollections;
            SubscribeEvents(_rootCollections);
            ReinitColors();
        }

        private void ReinitColors()
        {
            // Queued rather than run inline; the lambda reads _rootCollections when it runs, so
            // the roots from the latest ReinitColors call are the ones coloured.
            _dispatcher.BeginInvoke(() =>
            {
                // Skips only nodes that both hide when empty and are empty; an empty node with
                // HideIfEmpty false is still coloured.
                var nodes = _rootCollections.SelectMany(x => x.Children).Where(x => !x.HideIfEmpty || !x.NodeIsEmpty).ToArray();
                SetColors(nodes);
            });
        }

        private void SetColors(NodeViewModel[] nodes)
        {
            var count = nodes.Length;
            for (var i = 0; i < count; i++)
            {
                nodes[i].SetIconColor(Color);
            }
        }

        private void OnVisibilityChanged(bool isVisible)
        {
            ReinitColors();
        }

        private void OnNodeIsEmptyChanged(bool isEmpty)
        {
            ReinitColors();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ReinitColors();
        }

        private void SubscribeEvents(ReadOnlyObservableCollection<NodeViewModel> rootCollections)
        {
            foreach (var child in GetFirstLevelChildren(rootCollections))
            {
                child.VisibilityChanged += OnVisibilityChanged;
                child.NodeIsEmptyChanged += OnNodeIsEmptyChanged;
                SubscribeCollectionEvents(child.Children);
            }
        }

        private void UnSubscribeEvents(ReadOnlyObservableCollection<NodeViewModel> rootCollections)
        {
            foreach (var child in GetFirstLevelChildren(rootCollections))
            {
                child.VisibilityChanged -= OnVisibilityChanged;
                child.NodeIsEmptyChanged -= OnNodeIsEmptyChanged;
                UnsubscribeCollectionEvents(child.Children);
            }
        }

        private void SubscribeCollectionEvents(INotifyCollectionChanged rootCollections)
        {
            rootCollections.CollectionChanged += OnCollectionChanged;
        }

        private void UnsubscribeCollectionEvents(INotifyCollectionChanged rootCollections)
        {
            rootCollections.CollectionChanged -= OnCollectionChanged;
        }

        private static System.Collections.Generic.IEnumerable<NodeViewModel> GetFirstLevelChildren(System.Collections.Generic.IEnumerable<NodeViewModel> rootNodes)
        {
            var rootParents = rootNodes.OrEmptyIfNull().ToArray();

            // Yields the roots' children first and then the roots themselves, so handlers are
            // attached at both levels.
            return rootParents.SelectMany(x => x.Children).Concat(rootParents);
        }
    }
}
