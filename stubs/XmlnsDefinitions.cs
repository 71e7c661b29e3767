// Stand-in for the SDK assembly's XAML namespace: Silverlight's sdk URI names the controls that
// its SDK held, such as ChildWindow.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/winfx/2006/xaml/presentation/sdk", "System.Windows.Controls")]
