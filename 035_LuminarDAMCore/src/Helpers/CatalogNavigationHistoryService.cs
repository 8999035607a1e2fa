/*
 * Keeps a back/forward history of selected catalog nodes, with a cursor pointing at one entry.
 * Selections that arrive through SelectedNodeModelChanged are appended after the cursor, and any
 * forward entries are dropped. GoBack and GoForward skip and prune entries that are no longer
 * reachable, then ask the current node navigator to show the target. Reachability is worked out on
 * demand rather than stored, so node, favorites and navigator events only raise
 * CanNavigateChanged, and listeners then read CanGoBack and CanGoForward again. A catalog switch
 * detaches from the old node manager and empties the history; CatalogChanged attaches to the new
 * one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces.Models;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.EventArgs;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models.Nodes;
using Prism.Events;

namespace Luminar.DAM.Core.Helpers;

public class CatalogNavigationHistoryService : ICatalogNavigationHistoryService
{
	public event EventHandler CanNavigateChanged;

	/// <summary>
	/// Both properties scan outward from the cursor on every read; with an empty history the cursor
	/// is -1 and both return false.
	/// </summary>
	public bool CanGoBack => HasReachableEntry(_currentIndex, direction: -1);
	public bool CanGoForward => HasReachableEntry(_currentIndex, direction: 1);

	/// <summary>
	/// May hold the same node several times; each distinct node is subscribed to once, by AddEntry,
	/// and unsubscribed only when its last occurrence leaves the list.
	/// </summary>
	private readonly List<CatalogNodeModel> _history = new();
	/// <summary>
	/// Index of the entry shown now, or -1 when the history is empty.
	/// </summary>
	private int _currentIndex = -1;

	private readonly IEventAggregator _eventAggregator;
	private readonly MainContainer _mainContainer;
	private readonly IDispatcher _dispatcher;
	private readonly IRightPanelNavigationModel _rightPanelNavigationModel;

	private INodeManager _nodeManager;
	private INodeNavigator _nodeNavigator;
	private RootFavoritesNodeModel _rootFavorites;

	/// <summary>
	/// Smart filter types whose nodes count as unreachable while they have no visible images, see
	/// IsReachable.
	/// </summary>
	private static readonly HashSet<DefaultSmartFiltersEnum> _viewModelHiddenWhenEmptyNodes = new()
	{
		DefaultSmartFiltersEnum.Picked,
		DefaultSmartFiltersEnum.OnThisDay,
		DefaultSmartFiltersEnum.LostEdits,
		DefaultSmartFiltersEnum.Search
	};

	// NodeManager and its navigator are swapped on catalog switches, and RootFavorites becomes
	// available on RootNodesInitialized - hence init-event subscriptions and catalog-lifecycle
	// re-subscription.
	public CatalogNavigationHistoryService(
		IEventAggregator eventAggregator,
		MainContainer mainContainer,
		IDispatcher dispatcher,
		IRightPanelNavigationModel rightPanelNavigationModel
		)
	{
		_eventAggregator = eventAggregator;
		_mainContainer = mainContainer;
		_dispatcher = dispatcher;
		_rightPanelNavigationModel = rightPanelNavigationModel;

		// keepSubscriberReferenceAlive makes the Prism event hold this service strongly, and
		// ThreadOption.UIThread delivers OnNodeSelected on the UI thread.
		_eventAggregator.GetEvent<DAMEvents.SelectedNodeModelChanged>().Subscribe(OnNodeSelected, ThreadOption.UIThread, keepSubscriberReferenceAlive: true);

		_mainContainer.CatalogChangingStarted += OnCatalogChangingStarted;
		_mainContainer.CatalogChanged += OnCatalogChanged;

		// Attaches to whatever catalog is current at construction; if none is loaded the fields
		// stay null until CatalogChanged.
		SubscribeNavigatorEvents();
	}

	/// <summary>
	/// Walks left from the cursor to the nearest reachable entry, removes the unreachable entries
	/// passed over, and moves the cursor onto the target. Example: [A, B, C, D] with the cursor on
	/// D and C unreachable finds B at index 1, skipped = 2 - 1 = 1, so C is removed, giving [A, B,
	/// D] with the cursor at 1 and D still ahead.
	/// </summary>
	public void GoBack()
	{
		for (var index = _currentIndex - 1; index >= 0; index--)
		{
			var entry = _history[index];

			if (!IsReachable(entry))
			{
				continue;
			}

			var skipped = (_currentIndex - 1) - index;
			PruneHistory(index + 1, skipped);

			_currentIndex = index;

			NavigateTo(entry);
			RaiseCanNavigateChanged();

			return;
		}

		// Still raise in the no-target case - nodes may just have become unreachable.
		RaiseCanNavigateChanged();
	}

	/// <summary>
	/// Mirrors GoBack to the right. Pruning the skipped entries first puts the target right after
	/// the cursor, so an increment reaches it: [A, B, C, D] with the cursor on A and B, C
	/// unreachable gives skipped = 3 - 1 - 0 = 2, the list becomes [A, D] and the cursor 1 lands on
	/// D.
	/// </summary>
	public void GoForward()
	{
		for (var index = _currentIndex + 1; index < _history.Count; index++)
		{
			var entry = _history[index];

			if (!IsReachable(entry))
			{
				continue;
			}

			var skipped = index - 1 - _currentIndex;
			PruneHistory(_currentIndex + 1, skipped);

			_currentIndex++;

			NavigateTo(entry);
			RaiseCanNavigateChanged();

			return;
		}

		// As in GoBack, raised even without a target so listeners can disable the command.
		RaiseCanNavigateChanged();
	}

	private void Clear()
	{
		// Distinct, so a node that occurs several times is unsubscribed once, matching the single
		// subscription AddEntry made.
		foreach (var entry in _history.Distinct())
		{
			UnsubscribeNodeEvents(entry);
		}

		_history.Clear();
		_currentIndex = -1;

		RaiseCanNavigateChanged();
	}

	private void SubscribeNavigatorEvents()
	{
		// Either may be null when no catalog is loaded; each subscription below is then skipped.
		_nodeManager = _mainContainer.Current?.NodeManager;
		_nodeNavigator = _nodeManager?.NodeNavigator;

		_nodeNavigator?.CurrentNodeChanged += OnCurrentNodeChanged;
		_nodeManager?.RootNodesInitialized += OnRootNodesInitialized;
	}

	private void UnsubscribeNavigatorEvents()
	{
		if (_nodeNavigator != null)
		{
			_nodeNavigator.CurrentNodeChanged -= OnCurrentNodeChanged;
		}

		_nodeNavigator = null;

		if (_nodeManager != null)
		{
			_nodeManager.RootNodesInitialized -= OnRootNodesInitialized;
		}

		_nodeManager = null;

		UnsubscribeFavoritesEvents();
	}

	private void OnRootNodesInitialized()
	{
		_rootFavorites = _mainContainer.Current?.NodeManager?.RootFavorites;

		if (_rootFavorites != null)
		{
			_rootFavorites.ShortcutRemoved += OnShortcutRemoved;
		}
	}

	private void UnsubscribeFavoritesEvents()
	{
		if (_rootFavorites != null)
		{
			_rootFavorites.ShortcutRemoved -= OnShortcutRemoved;
		}

		_rootFavorites = null;
	}

	private void OnCatalogChangingStarted()
	{
		// Detach from the old navigator first, then let the history end empty.
		UnsubscribeNavigatorEvents();

		Clear();
	}

	private void OnCatalogChanged()
	{
		SubscribeNavigatorEvents();
	}

	/// <summary>
	/// The removed shortcut is not inspected; listeners just re-query the navigation properties.
	/// </summary>
	private void OnShortcutRemoved(CatalogNodeModel removedNode)
	{
		RaiseCanNavigateChanged();
	}

	// Marshal to the UI thread before syncing the cursor.
	private void OnCurrentNodeChanged(CatalogNodeModel newCurrentNode)
	{
		_dispatcher.BeginInvoke(() =>
		{
			SyncCurrentIndex(newCurrentNode);
		}
		);
	}

	// If the cursor's entry is no longer reachable, move the cursor to the node that just
	// became current.
	private void SyncCurrentIndex(CatalogNodeModel newCurrentNode)
	{
		if (newCurrentNode == null || _history.Count == 0)
		{
			return;
		}

		// A cursor that still points at a reachable entry is kept even though another node became
		// current.
		if (_currentIndex >= 0 && _currentIndex < _history.Count && IsReachable(_history[_currentIndex]))
		{
			return;
		}

		// Last match: if a node occurs twice, the one just made current is the later one.
		var index = _history.FindLastIndex(node => ReferenceEquals(node, newCurrentNode));

		// A node that is not in the history leaves the cursor where it is and raises nothing.
		if (index >= 0)
		{
			_currentIndex = index;

			RaiseCanNavigateChanged();
		}
	}

	private void OnNodeSelected(CatalogNodeModel node)
	{
		if (node == null)
		{
			return;
		}

		AddEntry(node);
	}

	private void AddEntry(CatalogNodeModel node)
	{
		// Reselecting the node under the cursor adds nothing, so a node shown by GoBack or
		// GoForward is not appended again if that selection comes back through here.
		if (_currentIndex >= 0 && ReferenceEquals(_history[_currentIndex], node))
		{
			return;
		}

		// A new entry drops the forward stack.
		if (_currentIndex < _history.Count - 1)
		{
			// Example: five entries with the cursor at 1 removes 5 - 1 - 1 = 3 entries starting at
			// index 2.
			PruneHistory(_currentIndex + 1, _history.Count - _currentIndex - 1);
		}

		// Checked after pruning, so a node that left with the forward stack is subscribed again
		// when it is re-added.
		if (!_history.Contains(node))
		{
			SubscribeNodeEvents(node);
		}

		_history.Add(node);
		_currentIndex = _history.Count - 1;

		RaiseCanNavigateChanged();
	}

	private void OnTrackedNodeRemoved(NodeRemovedArgs args)
	{
		RaiseCanNavigateChanged();
	}

	private void OnTrackedNodeVisibilityChanged(bool isVisible)
	{
		RaiseCanNavigateChanged();
	}

	private void OnTrackedNodeImagesCountUpdated()
	{
		RaiseCanNavigateChanged();
	}

	private static bool IsViewModelHiddenWhenEmpty(CatalogNodeModel node)
	{
		return node is SmartFilterNodeModel smartFilterNode && _viewModelHiddenWhenEmptyNodes.Contains(smartFilterNode.SmartFilterType);
	}

	// ImagesCount is tracked only for the smart filters that are hidden when empty.
	private void SubscribeNodeEvents(CatalogNodeModel node)
	{
		node.NodeRemoved += OnTrackedNodeRemoved;
		node.VisibilityChanged += OnTrackedNodeVisibilityChanged;

		if (IsViewModelHiddenWhenEmpty(node))
		{
			node.ImagesCountUpdated += OnTrackedNodeImagesCountUpdated;
		}
	}

	private void UnsubscribeNodeEvents(CatalogNodeModel node)
	{
		node.NodeRemoved -= OnTrackedNodeRemoved;
		node.VisibilityChanged -= OnTrackedNodeVisibilityChanged;

		if (IsViewModelHiddenWhenEmpty(node))
		{
			node.ImagesCountUpdated -= OnTrackedNodeImagesCountUpdated;
		}
	}

	/// <summary>
	/// Count zero or less is a no-op, which GoBack and GoForward rely on when nothing was skipped.
	/// Only nodes with no remaining occurrence are unsubscribed, so a node still present elsewhere
	/// keeps reporting changes.
	/// </summary>
	private void PruneHistory(int start, int count)
	{
		if (count <= 0)
		{
			return;
		}

		var removed = _history.GetRange(start, count);

		_history.RemoveRange(start, count);

		foreach (var node in removed.Distinct())
		{
			if (!_history.Contains(node))
			{
				UnsubscribeNodeEvents(node);
			}
		}
	}

	private bool HasReachableEntry(int fromIndex, int direction)
	{
		// direction is -1 or 1; the loop stops at either end of the list without wrapping.
		for (var index = fromIndex + direction; index >= 0 && index < _history.Count; index += direction)
		{
			if (IsReachable(_history[index]))
			{
				return true;
			}
		}

		return false;
	}

	private static bool IsReachable(CatalogNodeModel node)
	{
		if (node == null || node.IsRemoved || !node.IsVisible)
		{
			return false;
		}

		// A hidden-when-empty smart filter, such as Search, stays unreachable while
		// HasVisibleImages is false, even though it is visible and not removed.
		if (IsViewModelHiddenWhenEmpty(node) && !node.HasVisibleImages())
		{
			return false;
		}

		return true;
	}

	private void NavigateTo(CatalogNodeModel node)
	{
		// The right panel keeps its current mode unless it is in MainView.
		var keepPanelMode = !_rightPanelNavigationModel.IsCurrentMode(NavigationToViewRightPanelEnum.MainView);

		// The navigator is read from the container at call time rather than from the cached field.
		var navigationService = _mainContainer.Current?.NodeManager?.NodeNavigator;

		navigationService?.SetCurrentNode(node, keepPanelMode);
	}

	private void RaiseCanNavigateChanged()
	{
		// Posted rather than invoked: handlers run later on the dispatcher, and each call posts
		// its own callback.
		_dispatcher.BeginInvoke(() =>
		{
			CanNavigateChanged?.Invoke(this, System.EventArgs.Empty);
		}
		);
	}
}
