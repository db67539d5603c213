// Stand-in for DevExpress's DXWindow: a plain WPF Window, under DevExpress's XAML namespace.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/core", "DevExpress.Xpf.Core")]

namespace DevExpress.Xpf.Core
{
    public class DXWindow : Window
    {
    }
}
