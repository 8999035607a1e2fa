/*
 * Intro window code-behind that reacts to its view model's events: it hides itself behind a modal
 * download progress window, shows itself again on return, and closes on request. The handlers are
 * attached in the constructor and detached in OnClosed, which also cancels and closes any progress
 * window and publishes ModalWebWindowClosed. Changes to the UI that come from view model events
 * are queued on the dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common.Infrastructure.Events.WebEvents;
using Prism.Events;
using Luminar.GuidedTutorial.ViewModels;

namespace Luminar.GuidedTutorial.Views;

public partial class GuidedTutorialIntroWindow : Window
{
    private readonly GuidedTutorialIntroViewModel _viewModel;
    private readonly IEventAggregator _eventAggregator;
    private GuidedTutorialDownloadProgressWindow? _downloadProgressWindow;

    public GuidedTutorialIntroWindow(GuidedTutorialIntroViewModel viewModel, IEventAggregator eventAggregator)
    {
        InitializeComponent();

        _viewModel = viewModel;
        _eventAggregator = eventAggregator;

        DataContext = viewModel;

        viewModel.CloseRequested += OnCloseRequested;
        viewModel.DownloadStarted += OnDownloadStarted;
        viewModel.DownloadProgressCloseRequested += OnDownloadProgressCloseRequested;
        viewModel.IntroReturnRequested += OnIntroReturnRequested;

        Closed += OnClosed;
    }

    private void OnDownloadStarted(GuidedTutorialDownloadProgressViewModel progressViewModel)
    {
        // The progress window is owned by the application's main window, not by this one.
        _downloadProgressWindow = new GuidedTutorialDownloadProgressWindow(progressViewModel)
        {
            Owner = Application.Current.MainWindow
        };

        //Hide intro window and remove from taskbar while progress window is visible
        Opacity = 0;
        ShowInTaskbar = false;

        // ShowDialog blocks until the progress window closes, so the call is queued to run after
        // this handler has returned to the view model.
        Dispatcher.BeginInvoke(() => _downloadProgressWindow?.ShowDialog());
    }

    private void OnDownloadProgressCloseRequested() =>
        Dispatcher.BeginInvoke(() => CloseDownloadProgressWindow());

    private void OnIntroReturnRequested() =>
        Dispatcher.BeginInvoke(() =>
        {
            ShowInTaskbar = true;
            Opacity = 1;
        });

    private void CloseDownloadProgressWindow(bool cancelDownload = false)
    {
        // Makes repeated calls harmless, for example a close request followed by this window
        // closing.
        if (_downloadProgressWindow == null)
            return;

        if (cancelDownload &&
            _downloadProgressWindow.DataContext is GuidedTutorialDownloadProgressViewModel progressViewModel)
        {
            progressViewModel.CancelDownload();
        }

        // Closing the progress window disposes its view model, which also cancels a download still
        // running; clearing the field lets a later download open a new window.
        _downloadProgressWindow.Close();
        _downloadProgressWindow = null;
    }

    private void OnCloseRequested(object? sender, EventArgs e) => Close();

    private void OnClosed(object? sender, EventArgs e)
    {
        _viewModel.CloseRequested -= OnCloseRequested;
        _viewModel.DownloadStarted -= OnDownloadStarted;
        _viewModel.DownloadProgressCloseRequested -= OnDownloadProgressCloseRequested;
        _viewModel.IntroReturnRequested -= OnIntroReturnRequested;
        Closed -= OnClosed;

        // Cancellation is requested explicitly so that an unfinished download stops when the intro
        // closes.
        CloseDownloadProgressWindow(cancelDownload: true);

        _eventAggregator.GetEvent<ModalWebWindowClosed>().Publish();
    }

    private void OnLeftButtonDown(object sender, MouseButtonEventArgs e) =>
        DragMove();

    private void OnContentAreaSizeChanged(object sender, SizeChangedEventArgs e)
    {
        var availableHeight = ContentArea.ActualHeight - HeaderPanel.ActualHeight;
        // Example: a content area of 600 with a header of 120 leaves 480 for the scroll viewer,
        // and a header taller than the area gives 0.
        ContentScrollViewer.MaxHeight = availableHeight > 0 ? availableHeight : 0;
    }
}
