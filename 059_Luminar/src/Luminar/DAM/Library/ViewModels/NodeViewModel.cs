/*
 * Keeps a tree of view models in step with catalogue node models. SetModel records the node in a
 * weak table keyed by its model and subscribes to the model's child, title, count and visibility
 * events. Each handler moves its change onto the dispatcher before touching bound properties.
 * Subclasses choose which child kinds appear by overriding CreateChildViewModel, and CreateChild
 * fills each new child's whole subtree recursively. Commands are built lazily from the Can*
 * overrides, so RefreshCommands must be called after those values change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.MenuItems;
using Common.MVVM;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Nodes;
using Prism.Commands;

namespace Luminar.DAM.Library.ViewModels;

/// <summary>
/// A node of the library panel's tree over a catalogue node: its caption, images count, children,
/// selection and expansion, and its commands (drop images on it, create an album in it, rename it,
/// remove it). The children follow the model's children as they are added and removed.
/// </summary>
public abstract class NodeViewModel : ObservableItem
{
    /// <summary>
    /// The table holds its keys weakly, so it never keeps a model alive. Because SetModel uses
    /// AddOrUpdate, the view model made most recently over a model is the one FindByModel returns.
    /// </summary>
    private static readonly ConditionalWeakTable<CatalogNodeModel, NodeViewModel> ViewModels = new();

    /// <summary>
    /// May be null, in which case RunOnDispatcher runs every action inline on the calling thread.
    /// </summary>
    protected readonly IDispatcher _dispatcher;
    private string _caption;
    private bool _isSelected;
    private bool _isExpanded;
    private bool _isVisible = true;
    private bool _nodeIsEmpty;
    private bool _isEditing;
    private int _imagesCount;
    private string _iconColor;
    private ObservableCollection<ICommonMenuItem> _contextMenuItems;
    private DelegateCommand<IDataObject> _itemsDroppedCommand;
    private DelegateCommand _createCollectionCommand;
    private DelegateCommand _startRenameCommand;
    private DelegateCommand<string> _renameCommand;
    private DelegateCommand _removeCommand;

    protected NodeViewModel(CatalogNodeModel model, NodeViewModel parent, IDispatcher dispatcher = null)
    {
        Parent = parent;
        _dispatcher = dispatcher;
        // _dispatcher has to be assigned before this call, because SetModel already calls
        // OnImagesCountUpdated, which goes through RunOnDispatcher.
        SetModel(model);
    }

    public event Action<bool> VisibilityChanged;

    public event Action<bool> NodeIsEmptyChanged;

    public CatalogNodeModel Model { get; private set; }

    public NodeViewModel Parent { get; }

    public ObservableCollection<NodeViewModel> Children { get; } = new();

    public string Caption
    {
        get => _caption;
        set => SetProperty(ref _caption, value);
    }

    public bool IsSelected
    {
        get => _isSelected;
        set => SetProperty(ref _isSelected, value);
    }

    public bool IsExpanded
    {
        get => _isExpanded;
        set => SetProperty(ref _isExpanded, value);
    }

    public bool IsVisible
    {
        get => _isVisible;
        private set
        {
            // The event fires only when SetProperty reports a change, so assigning an equal value
            // raises nothing.
            if (SetProperty(ref _isVisible, value))
            {
                VisibilityChanged?.Invoke(value);
            }
        }
    }

    public bool NodeIsEmpty
    {
        get => _nodeIsEmpty;
        private set
        {
            if (SetProperty(ref _nodeIsEmpty, value))
            {
                NodeIsEmptyChanged?.Invoke(value);
            }
        }
    }

    public int ImagesCount
    {
        get => _imagesCount;
        private set => SetProperty(ref _imagesCount, value);
    }

    public string IconColor
    {
        get => _iconColor;
        private set => SetProperty(ref _iconColor, value);
    }

    /// <summary>
    /// Whether the caption is being edited (a rename was started).
    /// </summary>
    public bool IsEditing
    {
        get => _isEditing;
        set => SetProperty(ref _isEditing, value);
    }

    public virtual bool CanDrag => true;

    public virtual bool CanCreateCollection => false;

    public virtual bool CanRename => false;

    public virtual bool CanRemove => false;

    /// <summary>
    /// Whether the node is hidden while it holds no images.
    /// </summary>
    public virtual bool HideIfEmpty => false;

    /// <summary>
    /// A null result is not cached: with the base GetContextMenuItems, every read calls it again
    /// and gets null.
    /// </summary>
    public ObservableCollection<ICommonMenuItem> ContextMenuItems => _contextMenuItems ??= GetContextMenuItems();

    public DelegateCommand<IDataObject> ItemsDroppedCommand => _itemsDroppedCommand ??=
        new DelegateCommand<IDataObject>(ItemsDroppedCommandExecute, CanItemsDroppedCommandExecute);

    public DelegateCommand CreateCollectionCommand => _createCollectionCommand ??=
        new DelegateCommand(CreateCollectionCommandExecute, () => CanCreateCollection);

    public DelegateCommand StartRenameCommand => _startRenameCommand ??=
        new DelegateCommand(() => IsEditing = true, () => CanRename);

    /// <summary>
    /// The rename task is not awaited, so the command returns before the model is renamed.
    /// </summary>
    public DelegateCommand<string> RenameCommand => _renameCommand ??=
        new DelegateCommand<string>(name => RenameAsync(name).DontAwaitLogError(), _ => CanRename);

    public DelegateCommand RemoveCommand => _removeCommand ??=
        new DelegateCommand(RemoveCommandExecute, () => CanRemove);

    /// <summary>
    /// The node view model last made over the model given; null when there is none.
    /// </summary>
    public static NodeViewModel FindByModel(CatalogNodeModel model)
    {
        // A null model is checked here first, because ConditionalWeakTable throws on a null key.
        return model != null && ViewModels.TryGetValue(model, out var viewModel) ? viewModel : null;
    }

    public void AddChild(NodeViewModel child)
    {
        // Drops the null that CreateChildViewModel returns for kinds the node does not show, and
        // skips a child that is already listed.
        if (child != null && !Children.Contains(child))
        {
            Children.Add(child);
        }
    }

    /// <summary>
    /// The node now stands over another model (the cloud catalogue's node of the same kind).
    /// </summary>
    public void ReplaceModel(CatalogNodeModel model)
    {
        // The old model is unsubscribed first, or its events would keep driving this node. The old
        // model's weak-table entry stays in place, so FindByModel(old) still returns this node.
        // Caption ??= keeps the current caption, so the new model's title appears only when its
        // TitleChanged fires. Children are not rebuilt.
        UnsubscribeModel(Model);
        SetModel(model);
    }

    public void UpdateVisibility()
    {
        // A node with no model is hidden.
        IsVisible = Model?.IsVisible ?? false;
    }

    public void SetIconColor(string color)
    {
        IconColor = color;
    }

    /// <summary>
    /// Only commands that have already been built are refreshed; any other command reads its Can*
    /// property when it is first created.
    /// </summary>
    public virtual void RefreshCommands()
    {
        _itemsDroppedCommand?.RaiseCanExecuteChanged();
        _createCollectionCommand?.RaiseCanExecuteChanged();
        _startRenameCommand?.RaiseCanExecuteChanged();
        _renameCommand?.RaiseCanExecuteChanged();
        _removeCommand?.RaiseCanExecuteChanged();
    }

    protected virtual ObservableCollection<ICommonMenuItem> GetContextMenuItems()
    {
        return null;
    }

    /// <summary>
    /// Gives parentNode the view models of this node's model's children, each with its own.
    /// </summary>
    internal virtual void PopulateWithChildNodes(NodeViewModel parentNode)
    {
        // A null model gives no children.
        foreach (var childModel in Model?.Children ?? Array.Empty<CatalogNodeModel>())
        {
            parentNode.AddChild(CreateChild(childModel));
        }
    }

    /// <summary>
    /// The view model of a child model of this node; null for a kind the node does not show.
    /// </summary>
    protected virtual NodeViewModel CreateChildViewModel(CatalogNodeModel childModel)
    {
        return null;
    }

    /// <summary>
    /// The gallery drags the images as IEnumerable of IDAMImageModel; they join the node.
    /// </summary>
    protected virtual bool CanItemsDroppedCommandExecute(IDataObject data)
    {
        // Data that holds no IEnumerable<IDAMImageModel> yields an empty list, so the command
        // stays disabled.
        return Model != null && Model.GetIsDropAllowed() && GetDroppedImages(data).Count > 0;
    }

    protected virtual void ItemsDroppedCommandExecute(IDataObject data)
    {
        // The images are read from the data again, and the bind is started without being awaited.
        Model.BindImagesToNodeAsync(GetDroppedImages(data)).DontAwaitLogError();
    }

    protected virtual void CreateCollectionCommandExecute()
    {
        Model.CreateChildNode();
        // The new child arrives through the model's ChildAdded handler rather than here; expanding
        // the node lets it show once added.
        IsExpanded = true;
    }

    protected virtual async Task RenameAsync(string newName)
    {
        // Editing ends before the await, so the editor closes even if the rename fails.
        IsEditing = false;
        await Model.RenameAsync(newName).ConfigureAwait(false);
    }

    protected virtual void RemoveCommandExecute()
    {
        Model.Remove();
    }

    protected void RunOnDispatcher(Action action)
    {
        // When the dispatcher is missing or already on its thread, the action runs inline;
        // otherwise Invoke blocks until the action has run on the dispatcher.
        if (_dispatcher == null || _dispatcher.CheckAccess())
        {
            action();
        }
        else
        {
            _dispatcher.Invoke(action);
        }
    }

    private NodeViewModel CreateChild(CatalogNodeModel childModel)
    {
        var viewModel = CreateChildViewModel(childModel);
        // The child populates itself from its own model, so each call builds the whole subtree
        // below that child.
        viewModel?.PopulateWithChildNodes(viewModel);
        return viewModel;
    }

    private static List<IDAMImageModel> GetDroppedImages(IDataObject data)
    {
        // For example, data carrying a list of three images gives three items, while null data or
        // any other format gives an empty list.
        return (data?.GetData(typeof(IEnumerable<IDAMImageModel>)) as IEnumerable<IDAMImageModel>)?.ToList() ?? new List<IDAMImageModel>();
    }

    private void SetModel(CatalogNodeModel model)
    {
        Model = model;
        if (model == null)
        {
            return;
        }
        ViewModels.AddOrUpdate(model, this);
        // In the base constructor Caption is still null, so the model's title is used. A subclass
        // that assigns Caption afterwards replaces it.
        Caption ??= model.Title;
        model.ChildAdded += OnChildAdded;
        model.ChildRemoved += OnChildRemoved;
        model.TitleChanged += OnTitleChanged;
        model.ImagesCountUpdated += OnImagesCountUpdated;
        model.VisibilityChanged += OnModelVisibilityChanged;
        // Copies the model's current visibility and count now, because the handlers otherwise run
        // only when the model raises an event.
        UpdateVisibility();
        OnImagesCountUpdated();
    }

    private void UnsubscribeModel(CatalogNodeModel model)
    {
        if (model == null)
        {
            return;
        }
        model.ChildAdded -= OnChildAdded;
        model.ChildRemoved -= OnChildRemoved;
        model.TitleChanged -= OnTitleChanged;
        model.ImagesCountUpdated -= OnImagesCountUpdated;
        model.VisibilityChanged -= OnModelVisibilityChanged;
    }

    private void OnChildAdded(CatalogNodeModel childModel)
    {
        RunOnDispatcher(() =>
        {
            // Matches by reference on the model, so a model whose child is already present never
            // gets a second child view model.
            if (Children.All(x => !ReferenceEquals(x.Model, childModel)))
            {
                AddChild(CreateChild(childModel));
            }
        });
    }

    private void OnChildRemoved(CatalogNodeModel childModel)
    {
        RunOnDispatcher(() =>
        {
            var child = Children.FirstOrDefault(x => ReferenceEquals(x.Model, childModel));
            if (child != null)
            {
                Children.Remove(child);
            }
        });
    }

    private void OnTitleChanged()
    {
        // Model is read when the action runs, so the title comes from whichever model is current
        // at that moment.
        RunOnDispatcher(() => Caption = Model.Title);
    }

    private void OnImagesCountUpdated()
    {
        // The count is read on the thread that raised the event, and only the assignment is
        // marshalled. For example, a count of 0 sets ImagesCount to 0 and NodeIsEmpty to true.
        var count = Model.GetImagesCount();
        RunOnDispatcher(() =>
        {
            ImagesCount = count;
            NodeIsEmpty = count == 0;
        });
    }

    private void OnModelVisibilityChanged(bool isVisible)
    {
        // Uses the event's argument rather than re-reading Model.IsVisible.
        RunOnDispatcher(() => IsVisible = isVisible);
    }
}
