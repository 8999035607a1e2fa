/*
 * Turns the given image models into per-image view models and lets a WebPageSizesViewModel lay
 * them out in rows, passing it a 0.25-second delay and GetSortedImages as its image source.
 * SizesRecalculated hands back the image order and rows, and both are swapped in on the
 * dispatcher. Deleting or drag-reordering edits Images first and then schedules a recalculation,
 * so the layout follows the new order. Removing the last image raises RaiseClosing, and publishing
 * only raises StartUploading for a listener.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Common.Core.Tasks;
using Common.Infrastructure.Interfaces.Managers;
using Common.MVVM;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Settings;
using Prism.Commands;

namespace Luminar.DAM.Gallery.VIewModels;

public class PublishWebPageViewModel : ObservableItem
{
    public WebPageSizesViewModel Sizes { get; }

    private ObservableCollection<WebPagesImageViewModel> _images;
    private readonly Common.Infrastructure.ApplicationEnvironment.IDispatcher _dispatcher;
    private readonly Prism.Events.IEventAggregator _eventAggregator;
    private readonly List<WebPageImagesRowViewModel> _imagesRows;

    public event Action StartUploading;
    public event Action RaiseClosing;

    private object _locker = new();
    public List<WebPageImagesRowViewModel> ImagesRows => _imagesRows;

    public ObservableCollection<WebPagesImageViewModel> Images
    {
        get => _images;
        set => SetProperty(ref _images, value);
    }

    public string PageTitle
    {
        get => _pageTitle;
        set => SetProperty(ref _pageTitle, value);
    }
    public bool ShouldFocusPageTitleOnLoad => string.IsNullOrWhiteSpace(PageTitle);
    private readonly TimeSpan _tileRecalculationDelay = TimeSpan.FromSeconds(0.25);
    private DelegateCommand<WebPagesImageViewModel> _deleteImageFromListCommand;
    private DelegateCommand _publishCommand;
    private string _pageTitle;

    public PublishWebPageViewModel(List<IDAMImageModel> images,
        IPreviewManager previewManager,
        PriorityQueuedTaskProvider commonPreviewTaskProvider,
        PriorityQueuedTaskProvider generatingPreviewTaskProvider,
        INavigationManager navigationManager,
        IDAMSettings settings, Common.Infrastructure.ApplicationEnvironment.IDispatcher dispatcher, Prism.Events.IEventAggregator eventAggregator, string name="")
    {
        _eventAggregator = eventAggregator;
        _imagesRows = new List<WebPageImagesRowViewModel>();
        _dispatcher = dispatcher;
        Images = new ObservableCollection<WebPagesImageViewModel>();
        foreach (IDAMImageModel image in images)
            Images.Add(new WebPagesImageViewModel(image, previewManager, commonPreviewTaskProvider, generatingPreviewTaskProvider, navigationManager, settings));

        PageTitle = name;
        // ShouldFocusPageTitleOnLoad is computed from PageTitle and has no setter, so its change
        // is raised by hand once the title, empty by default, is set.
        RaisePropertyChanged(nameof(ShouldFocusPageTitleOnLoad));
        
        Sizes = new WebPageSizesViewModel(_tileRecalculationDelay, GetSortedImages, dispatcher);
        Sizes.SizesRecalculated += OnSizesRecalculated;
        Sizes.RecalculateSizes();
    }
    public ICommand DropCommand => new DelegateCommand<Tuple<object, int>>(OnDropExecute);

    public DelegateCommand<WebPagesImageViewModel> DeleteImageFromListCommand =>
        _deleteImageFromListCommand ??= new DelegateCommand<WebPagesImageViewModel>(OnDeleteImageFromListExecute);

    public DelegateCommand PublishCommand =>
        _publishCommand ??= new DelegateCommand(OnPublishCommandExecute);


    private List<WebPagesImageViewModel> GetSortedImages()
    {
        // Returns a copy taken under _locker in the current Images order, so the layout code walks
        // its own list and does not see later edits to the collection.
        lock (_locker)
        {
            // у меня много обращений к Images. Поэтому ToListSafe не подходит.
            return _images.ToList();
        }
    }
    private void OnSizesRecalculated(List<WebPagesImageViewModel> sortedImages, List<WebPageImagesRowViewModel> rows)
    {
        // Both collections are refilled inside one dispatcher call, with Images cleared and
        // refilled in sortedImages order rather than reassigned.
        _dispatcher.Invoke(() =>
        {
            ImagesRows.Clear();
            ImagesRows.AddRange(rows);

            Images.Clear();
            foreach (WebPagesImageViewModel image in sortedImages)
                Images.Add(image);
        });
    }


    private void OnDeleteImageFromListExecute(WebPagesImageViewModel model)
    {
        Images.Remove(model);
        Sizes.ScheduleSizesRecalculation();

        // With no images left, RaiseClosing lets listeners close the view.
        if (!Images.Any())
            RaiseClosing?.Invoke();
    }

    private void OnPublishCommandExecute() => StartUploading?.Invoke();

    private void OnDropExecute(Tuple<object, int> data)
    {
        // Item1 is the dragged view model and Item2 the drop position; anything else, or an image
        // not in Images, is ignored.
        if (data?.Item1 is not WebPagesImageViewModel image)
            return;

        int currentIndex = Images.IndexOf(image);
        if (currentIndex < 0)
            return;

        int targetIndex = data.Item2;
        // Item2 is an insertion gap, where Count means after the last image. Because Move takes
        // the item out before inserting it, a gap past the current index shifts down by one: with
        // 5 images, dragging index 1 to gap 5 gives 4 and moves it to the end, and dragging it to
        // gap 2 gives 1, leaving it in place.
        targetIndex = Math.Clamp(targetIndex, 0, Images.Count);

        if (currentIndex == targetIndex)
            return;

        if (targetIndex > currentIndex)
            targetIndex--;

        Images.Move(currentIndex, targetIndex);
        Sizes.ScheduleSizesRecalculation();
    }
}
