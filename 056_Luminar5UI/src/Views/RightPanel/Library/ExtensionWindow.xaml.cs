/*
 * Hosts a navigated content view inside a dialog window. The constructor points the supplied
 * navigation service at the MainContent region and navigates to the view key, passing the files as
 * the parameter. It then builds the view model, adding HDR settings only when the resulting
 * parameter carries them. The window closes itself when the service raises Closing; on close it
 * clears the service's current view key and disposes a disposable data context.
 */
using System;
using System.Windows;
using System.Windows.Input;

using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Filters;

using Luminar.UI.Interfaces;
using Luminar.UI.Models;
using Luminar.UI.ViewModels.Extensions;

namespace Luminar5.UI.Views.RightPanel.Library;

/// <summary>
/// Interaction logic for ExtensionWindow.xaml
/// </summary>
public partial class ExtensionWindow : Window
{
    private readonly string _view;
    private INavigationService _navigationService;
    private object _files;

    public ExtensionWindow(
        string header,
        string view,
        object files,
        string iconPath,
        string shadowColor,
        IDescriptionInfo descriptionInfo,
        IApplicationInfo applicationInfo,
        INavigationService navigationService)
    {
        _view      = view;
        _files     = files;

        // Must run before Initialize(MainContent), because MainContent exists only after the XAML
        // is loaded.
        InitializeComponent();

        _navigationService = navigationService;
        _navigationService.Initialize(MainContent);
        _navigationService.Navigate(_view, _files);
        if(_navigationService.Parameter is HdrMergeNavigationParams paramsModel)
            DataContext = new ExtensionWindowViewModel(_navigationService, applicationInfo, paramsModel.HDRSettings, header, iconPath, shadowColor, descriptionInfo);
        else
            DataContext = new ExtensionWindowViewModel(_navigationService, applicationInfo, header, iconPath, shadowColor, descriptionInfo);
        Loaded += OnLoaded;
        Closed += OnClosed;
        KeyDown += OnKeyDown;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Subscribed on Loaded, so a Closing raised before the window loads does not close it.
        _navigationService.Closing += OnCloseDialog;
    }

    private void OnClosed(object sender, System.EventArgs e)
    {
        if (_navigationService != null)
        {
            _navigationService.CurrentViewKey = null;
        }

        (DataContext as IDisposable)?.Dispose();
    }

    private void OnKeyDown(object sender, KeyEventArgs e)
    {
        _navigationService?.OnKeyDown(e);
    }

    private void OnCloseDialog()
    {
        Close();
        // Unsubscribing after Close stops the navigation service from calling back into this
        // closed window.
        _navigationService.Closing -= OnCloseDialog;
    }
}
