using System.Windows;

// The default styles of the effect controls (their DefaultStyleKey) are in Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
