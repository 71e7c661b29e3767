using System.Windows;

// Silverlight finds a control's default style in the assembly's Themes/generic.xaml by itself;
// WPF looks there only when told.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
