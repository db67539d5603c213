/*
 * Code-behind of a WPF user control; its constructor only loads its XAML layout markup.
 */
using System.Windows.Controls;

namespace Cyvevio.WelvaLin.GoogleDrive.Views
{
    public partial class WFDeleteFilePermissionBase : UserControl
    {
        public WFDeleteFilePermissionBase()
        {
            InitializeComponent();
        }
    }
}
