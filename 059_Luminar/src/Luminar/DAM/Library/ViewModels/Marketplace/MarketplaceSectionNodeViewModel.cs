/*
 * A tree node for a marketplace section that acts only as a clickable entry: it holds an image and
 * a command, and its caption is the translated model name. It cannot be dragged, create
 * collections, show a context menu, have children or accept drops.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media.Imaging;
using Common.Localizer.Helpers;
using Common.Infrastructure.MenuItems;
using JetBrains.Annotations;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Infrastructure.Factories;
using Prism.Commands;

namespace Luminar.DAM.Library.ViewModels.Marketplace;

public class MarketplaceSectionNodeViewModel : NodeViewModel
{
    private BitmapImage _image;

    /// <summary>
    /// The cast succeeds because the constructor only accepts a MarketplaceSectionNodeModel.
    /// </summary>
    public MarketplaceSectionNodeModel SectionModel => (MarketplaceSectionNodeModel)Model;

    public DelegateCommandBase Command { get; }

    public override bool CanDrag => false;

    public override bool CanCreateCollection => false;

    public BitmapImage Image
    {
        get => _image;
        set => SetProperty(ref _image, value);
    }

    [UsedImplicitly]
    public MarketplaceSectionNodeViewModel(MarketplaceSectionNodeModel model, BitmapImage image, DelegateCommandBase command)
    : base(model, null)
    {
        Image = image;
        Command = command;

        Caption = model.Name.Translate();
    }

    protected override ObservableCollection<ICommonMenuItem> GetContextMenuItems()
    {
        // Returning null means the node provides no context menu.
        return null;
    }

    internal override void PopulateWithChildNodes(NodeViewModel parentNode)
    {
    }

    protected override bool CanItemsDroppedCommandExecute(IDataObject data)
    {
        return false;
    }

    protected override void ItemsDroppedCommandExecute(IDataObject data)
    {
    }
}
