/*
 * Code-behind for the about window. It gives the view model the window's Close as its close action
 * and makes the main window its owner. Once loaded, it scrolls the employee text upward without
 * end.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Luminar.DAM.About.Views;

public partial class AboutLuminarWindow : Window
{
    private readonly double _runTimeInSeconds;
    public AboutLuminarWindow(Common.Infrastructure.Interfaces.IApplicationInfo applicationInfo,
        Common.Web.Interfaces.ISpecialWebHelper specialWebHelper, Common.Infrastructure.ApplicationEnvironment.IPathsProvider pathsProvider)
	{
        _runTimeInSeconds = 40;
        InitializeComponent();
        DataContext = new ViewModels.AboutWindowViewModel(Close, applicationInfo, specialWebHelper, pathsProvider);
        Owner = Application.Current.MainWindow;
        Loaded += Window_Loaded;
    }

    /// <summary>
    /// The animation must start after layout, since ActualHeight is zero before the window has
    /// loaded.
    /// </summary>
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        RunEmployeeList();
    }

    private void RunEmployeeList()
    {
        // Canvas.Bottom moves from minus the text height, with the text just below the canvas, to
        // the canvas height, with the text just above it. For example, with text 600 high and a
        // canvas 300 high, the text travels 900 units every 40 seconds.
        DoubleAnimation animation = new()
        {
            From = -RunningTextBlock.ActualHeight,
            To = CanvasContainer.ActualHeight,
            RepeatBehavior = RepeatBehavior.Forever,
            Duration = new Duration(TimeSpan.FromSeconds(_runTimeInSeconds)) // increase this for slower scrolling
        };
        RunningTextBlock.BeginAnimation(Canvas.BottomProperty, animation);        
    }
}
