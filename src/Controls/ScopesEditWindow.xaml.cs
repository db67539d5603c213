/*
 * Shows a dialog where the user ticks Google Drive API scopes in eight checkboxes, and hands the
 * choice back as a list of scope strings. Setting Model clears every box and then ticks the ones
 * whose scope is in the list. Reading Model builds a new list from the ticked boxes. OK and Cancel
 * only set DialogResult, which closes a window opened with ShowDialog and becomes its return
 * value. Callers assign Model, call ShowDialog, and read Model back.
 */
using DevExpress.Xpf.Core;
using Google.Apis.Drive.v3;
using System.Collections.Generic;
using System.Windows;

namespace Cyvevio.WelvaLin.GoogleDrive.Controls
{
    public partial class ScopesEditWindow : DXWindow
    {
        public List<string> Model
        {
            get
            {
                // Each read builds a fresh list in checkbox order, not input order, so setting
                // [DriveFile, Drive, "x"] reads back as [Drive, DriveFile]. A null IsChecked
                // counts as unchecked because of the "== true" test.
                var scopes = new List<string>();
                if (chckDrive.IsChecked == true) scopes.Add(DriveService.Scope.Drive);
                if (chckDriveAppdata.IsChecked == true) scopes.Add(DriveService.Scope.DriveAppdata);
                if (chckDriveFile.IsChecked == true) scopes.Add(DriveService.Scope.DriveFile);
                if (chckDriveMetadata.IsChecked == true) scopes.Add(DriveService.Scope.DriveMetadata);
                if (chckDriveMetadataReadonly.IsChecked == true) scopes.Add(DriveService.Scope.DriveMetadataReadonly);
                if (chckDrivePhotosReadonly.IsChecked == true) scopes.Add(DriveService.Scope.DrivePhotosReadonly);
                if (chckDriveReadonly.IsChecked == true) scopes.Add(DriveService.Scope.DriveReadonly);
                if (chckDriveScripts.IsChecked == true) scopes.Add(DriveService.Scope.DriveScripts);
                return scopes;
            }
            set
            {
                // Clearing first makes a set replace the selection instead of merging with it. A
                // null value leaves all boxes unchecked.
                CleanupCheckboxes();
                if (value == null)
                    return;

                // Matching is exact string equality, so strings that match no scope are ignored
                // and a repeated scope just ticks the same box again.
                foreach (string scope in value)
                {
                    if (scope == DriveService.Scope.Drive) chckDrive.IsChecked = true;
                    if (scope == DriveService.Scope.DriveAppdata) chckDriveAppdata.IsChecked = true;
                    if (scope == DriveService.Scope.DriveFile) chckDriveFile.IsChecked = true;
                    if (scope == DriveService.Scope.DriveMetadata) chckDriveMetadata.IsChecked = true;
                    if (scope == DriveService.Scope.DriveMetadataReadonly) chckDriveMetadataReadonly.IsChecked = true;
                    if (scope == DriveService.Scope.DrivePhotosReadonly) chckDrivePhotosReadonly.IsChecked = true;
                    if (scope == DriveService.Scope.DriveReadonly) chckDriveReadonly.IsChecked = true;
                    if (scope == DriveService.Scope.DriveScripts) chckDriveScripts.IsChecked = true;
                }
            }
        }

        private void CleanupCheckboxes()
        {
            chckDrive.IsChecked = false;
            chckDriveAppdata.IsChecked = false;
            chckDriveFile.IsChecked = false;
            chckDriveMetadata.IsChecked = false;
            chckDriveMetadataReadonly.IsChecked = false;
            chckDrivePhotosReadonly.IsChecked = false;
            chckDriveReadonly.IsChecked = false;
            chckDriveScripts.IsChecked = false;
        }

        public ScopesEditWindow()
        {
            InitializeComponent();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
