using System.Windows;

// The default styles of the shell's controls (HomeMainButton) are in Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
