using System.Windows;

// The default styles of the gauges' parts live in this assembly's Themes/generic.xaml, where
// Silverlight looks on its own and WPF looks when told so here.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
