using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Common.Infrastructure.Events.WebEvents;
using Luminar.DAM.Gallery.VIewModels;
using Prism.Events;

namespace Luminar.DAM.Gallery.Views;

/// <summary>
/// The web pages window: shows the page its view model asks for (the new page's info, the upload
/// to an existing page, the page's preview) and tells the program when it closes.
/// </summary>
public class WebPagesWindow : Window
{
    private readonly WebPagesWindowViewModel _viewModel;
    private readonly IEventAggregator _eventAggregator;

    public WebPagesWindow(WebPagesWindowViewModel viewModel, IEventAggregator eventAggregator)
    {
        _viewModel = viewModel;
        _eventAggregator = eventAggregator;
        DataContext = viewModel;
        Width = 1000;
        Height = 700;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        ShowInTaskbar = false;

        _viewModel.PropertyChanged += OnViewModelPropertyChanged;
        _viewModel.CloseRequested += OnCloseRequested;
        ShowPage();
    }

    private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // A new opening makes new page view models, whether or not the page kind changes.
        if (e.PropertyName is nameof(WebPagesWindowViewModel.CurrentPage) or nameof(WebPagesWindowViewModel.PublishViewModel)
            or nameof(WebPagesWindowViewModel.UploadViewModel))
        {
            ShowPage();
        }
    }

    private void ShowPage()
    {
        Content = _viewModel.CurrentPage switch
        {
            WebPageKind.Upload => new UploadWebPage { DataContext = _viewModel.UploadViewModel },
            WebPageKind.Preview => new PreviewWebPage(),
            // A new page's photos, title and publish button; before any, its info.
            _ => _viewModel.PublishViewModel is null ? new InfoWebPage() : new PublishWebPage { DataContext = _viewModel.PublishViewModel }
        };
    }

    private void OnCloseRequested() => Dispatcher.BeginInvoke(new Action(Close));

    protected override void OnClosed(EventArgs e)
    {
        // The view model outlives the window (the manager keeps one), so the window lets it go.
        _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
        _viewModel.CloseRequested -= OnCloseRequested;
        base.OnClosed(e);
        _eventAggregator.GetEvent<ModalWebWindowClosed>().Publish();
    }
}
