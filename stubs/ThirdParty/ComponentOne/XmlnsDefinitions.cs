// Stand-in for the ComponentOne WPF library: maps its XAML namespace URI to the CLR namespace of the
// stand-ins in this folder.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.componentone.com/winfx/2006/xaml", "C1.WPF")]
