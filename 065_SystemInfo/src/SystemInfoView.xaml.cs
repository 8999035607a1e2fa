/*
 * Declares a WPF window that builds its XAML-defined layout on construction, plus an empty
 * application class.
 */
using System.Windows;

namespace SystemInfo;

public partial class SystemInfoView : Window
{
    public SystemInfoView()
    {
        InitializeComponent();
    }
}

public partial class App : Application
{
}
