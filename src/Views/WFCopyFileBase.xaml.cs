/*
 * Code-behind of a WPF user control; its constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace Cyvevio.WelvaLin.GoogleDrive.Views
{
    public partial class WFCopyFileBase : UserControl
    {
        public WFCopyFileBase()
        {
            InitializeComponent();
        }
    }
}
