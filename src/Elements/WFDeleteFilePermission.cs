/*
 * Builds a workflow element that removes one permission from a Google Drive file. It does this by
 * calling DeleteFilePermissions on the drive object of the enclosing WFGoogleDriveScope. The
 * constructor that takes a container fills in the help text, name, icon, help link and the editor
 * entries for FileId, PermissionId and TeamDrive, then calls InitClass. At run time SimpleAction
 * evaluates the two identifier expressions, finds the scope and reports either success or the
 * exception message. ProduceControl and IsAllowedMoveToContainer keep the element inside such a
 * scope. Validate only checks that both identifiers were filled in at design time.
 */
using Google.Apis.Drive.v3.Data;
using LTools.Common.Helpers;
using LTools.Common.Model;
using LTools.Common.Model.Serialization;
using LTools.Common.Model.Studio;
using LTools.Common.UIElements;
using LTools.SDK;
using LTools.SDK.Helper;
using System;
using System.Collections.Generic;
using Strings = Cyvevio.WelvaLin.GoogleDrive.Properties.Strings;
using WFHelper = LTools.Common.Helpers.WFHelper;

namespace Cyvevio.WelvaLin.GoogleDrive.Elements
{
    public class WFDeleteFilePermission : Views.WFGoogleDriveElementBase<Views.WFDeleteFilePermissionBase>
    {
        #region Properties
        /// <summary>
        /// Holds the expression text for the file identifier, which is evaluated only in
        /// SimpleAction. The setter raises the change notification so editors pick up new values.
        /// </summary>
        [StoringProperty]
        [ValidateReturnScript(DataType = typeof(string))]
        [LocalizedCategory("GROUP_SEQUENCE", typeof(Strings))]
        [LocalizedDisplayName(nameof(Strings.PROP_FILEID_NAME), typeof(Strings))]
        public string FileId
        {
            get => fileId;
            set
            {
                fileId = value;
                InvokePropertyChanged();
            }
        }
        private string fileId;

        /// <summary>
        /// Follows the same pattern as FileId, for the identifier of the permission to remove.
        /// Validate rejects it when null or empty.
        /// </summary>
        [StoringProperty]
        [ValidateReturnScript(DataType = typeof(string))]
        [LocalizedCategory("GROUP_SEQUENCE", typeof(Strings))]
        [LocalizedDisplayName(nameof(Strings.PROP_PERMISSIONID_NAME), typeof(Strings))]
        public string PermissionId
        {
            get => permissionId;
            set
            {
                permissionId = value;
                InvokePropertyChanged();
            }
        }
        private string permissionId;

        /// <summary>
        /// Read as a plain bool in SimpleAction and passed straight through as the third argument
        /// of DeleteFilePermissions, with no expression evaluation.
        /// </summary>
        [StoringProperty]
        [LocalizedCategory("GROUP_MISC", typeof(Strings))]
        [LocalizedDisplayName(nameof(Strings.PROP_TEAMDRIVES_NAME), typeof(Strings))]
        public bool TeamDrive
        {
            get => teamDrive;
            set
            {
                teamDrive = value;
                InvokePropertyChanged();
            }
        }
        private bool teamDrive;

        #endregion

        /// <summary>
        /// Passes a null container and sets none of the sdk fields, and it does not call InitClass.
        /// Only the container constructor below does that setup.
        /// </summary>
        public WFDeleteFilePermission() : base(null)
        {

        }
        public WFDeleteFilePermission(IWFContainer container) : base(container)
        {
            #region Properties

            // Seven placeholders are filled by seven arguments: the element help text, then name
            // and tooltip pairs, so "{1}: {2}" becomes the file id name, a colon and its tooltip.
            // A placeholder index beyond the argument count would throw FormatException during
            // construction.
            sdkComponentHelp = "{0}\n{1}: {2}\n{3}: {4}\n{5}: {6}";
            sdkComponentHelp = string.Format(sdkComponentHelp,
                Properties.WFDeleteFilePermission.PROP_HELP,
                Properties.Strings.PROP_FILEID_NAME,
                Properties.Strings.PROP_FILEID_TOOLTIP,
                Properties.Strings.PROP_PERMISSIONID_NAME,
                Properties.Strings.PROP_PERMISSIONID_TOOLTIP,
                Properties.Strings.PROP_TEAMDRIVES_NAME,
                Properties.Strings.PROP_TEAMDRIVES_TOOLTIP);
            sdkComponentName = Properties.WFDeleteFilePermission.PROP_NAME;
            sdkComponentIcon = GoogleApi.GoogleDriveInst.CIcon;
            // The relative path is resolved against HELP_URL_ROOT by the Uri combining
            // constructor. If the root has no trailing slash, its last segment is replaced rather
            // than kept.
            sdkComponentHelpUrl = new Uri(new Uri(HELP_URL_ROOT), "g_elements/el_extra/welvalin/els_googledrive/el_deletefilepermission").ToString();

            // Adds one entry per editable property, keyed by nameof so that renaming a property
            // keeps the link. FileId and PermissionId get expression editors typed as string, and
            // TeamDrive gets a Bool entry.
            sdkProperties = new List<WFHelper.PropertiesItem>()
            {
                new WFHelper.PropertiesItem
                {
                    PropName = nameof(FileId),
                    PropertyType = WFHelper.PropertiesItem.PropertyTypes.Editor,
                    EditorType = ScriptEditorTypes.Unknown,
                    DataType = typeof(string),
                    ToolTip = Properties.Strings.PROP_FILEID_TOOLTIP,
                    IsReadOnly = false,
                },
                new WFHelper.PropertiesItem
                {
                    PropName = nameof(PermissionId),
                    PropertyType = WFHelper.PropertiesItem.PropertyTypes.Editor,
                    EditorType = ScriptEditorTypes.Unknown,
                    DataType = typeof(string),
                    ToolTip = Properties.Strings.PROP_PERMISSIONID_TOOLTIP,
                    IsReadOnly = false,
                },
                new WFHelper.PropertiesItem
                {
                    PropName = nameof(TeamDrive),
                    PropertyType = WFHelper.PropertiesItem.PropertyTypes.Bool,
                    EditorType = ScriptEditorTypes.Unknown,
                    DataType = typeof(bool),
                    ToolTip = Properties.Strings.PROP_TEAMDRIVES_TOOLTIP,
                    IsReadOnly = false,
                },

            };
            #endregion

            // Runs after the help text and property list have been assigned.
            InitClass(container);

        }

        public override ExecutionResult SimpleAction(ScriptingData sd)
        {
            // Both identifiers are evaluated before the try, so an exception raised while
            // evaluating them leaves the method instead of becoming a failed ExecutionResult.
            var fid = GetPropertyValue<string>(FileId, nameof(FileId), sd);
            var pid = GetPropertyValue<string>(PermissionId, nameof(PermissionId), sd);
            try
            {
                // The null-conditional gives null when no enclosing scope is found. The next call
                // then throws NullReferenceException, which the catch turns into a failed result.
                var googleDriveInst = GetContainerOfType<WFGoogleDriveScope>(WFContainer)?.GDrive;

                googleDriveInst.DeleteFilePermissions(fid, pid, TeamDrive);

                return new ExecutionResult
                {
                    IsSuccess = true,
                    SuccessMessage = Properties.WFDeleteFilePermission.MSG_SUCCESS,
                };
            }
            catch (Exception e)
            {
                // Any failure, from the scope lookup or from the drive call, is reported with only
                // the exception message.
                return new ExecutionResult
                {
                    IsSuccess = false,
                    ErrorMessage = e.Message,
                };
            }
        }

        /// <summary>
        /// Allows a move only into a container where GetContainerOfType finds a WFGoogleDriveScope.
        /// </summary>
        public override bool IsAllowedMoveToContainer(IWFContainer cont)
        {
            if (GetContainerOfType<WFGoogleDriveScope>(cont) != null)
                return true;

            return false;
        }

        public override IWFComponent ProduceControl(IWFContainer container)
        {
            // When there is no scope around the target, a new WFGoogleDriveScope is created there.
            // A fresh element built with the scope as its container is added to it, and the scope
            // is returned, so the drop produces scope plus element.
            if (GetContainerOfType<WFGoogleDriveScope>(container) == null)
            {
                var googleDriveScope = new WFGoogleDriveScope(container);
                googleDriveScope.AddComponent(new WFDeleteFilePermission(googleDriveScope), null);
                return googleDriveScope;
            }
            else
            {
                return new WFDeleteFilePermission(container);
            }
        }

        /// <summary>
        /// Checks the stored property text, not evaluated values. Each empty identifier adds its
        /// own item, so both errors can appear together, and an empty item list means the element
        /// is valid.
        /// </summary>
        public override ValidationResult Validate()
        {
            var validationResult = new ValidationResult();
            try
            {
                if (string.IsNullOrEmpty(FileId))
                    validationResult.Items.Add(
                         new ValidationResult.ValidationItem()
                         {
                             PropertyName = Properties.Strings.PROP_FILEID_NAME,
                             Error = Properties.Strings.ERR_NOFILEID,
                         });

                if (string.IsNullOrEmpty(PermissionId))
                    validationResult.Items.Add(
                         new ValidationResult.ValidationItem()
                         {
                             PropertyName = Properties.Strings.PROP_PERMISSIONID_NAME,
                             Error = Properties.Strings.ERR_NOPERMISSIONID,
                         });
            }
            catch (Exception e)
            {
                // An exception thrown during the checks is reported as one item with an empty
                // property name.
                validationResult.Items.Add(
                     new ValidationResult.ValidationItem()
                     {
                         PropertyName = "",
                         Error = e.Message
                     });
            }
            return validationResult;
        }
    }
}
