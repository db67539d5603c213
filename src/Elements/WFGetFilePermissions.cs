/*
 * Builds a workflow element that reads the permission list of a Google Drive file and stores it in
 * a workflow variable. The constructor that takes a container builds the help text and the editor
 * entries for FileId, Variable and TeamDrive, then calls InitClass. SimpleAction evaluates FileId
 * and calls GetFilePermissions on the drive object of the enclosing WFGoogleDriveScope. It writes
 * the returned list into Variable and turns any exception into a failed result carrying its
 * message. ProduceControl and IsAllowedMoveToContainer keep the element inside such a scope, and
 * Validate requires a file identifier.
 */
using Google.Apis.Drive.v3.Data;
using LTools.Common.Helpers;
using LTools.Common.Model;
using LTools.Common.Model.Serialization;
using LTools.Common.Model.Studio;
using LTools.Common.UIElements;
using LTools.SDK;
using System;
using System.Collections.Generic;
using Strings = Cyvevio.WelvaLin.GoogleDrive.Properties.Strings;
using WFHelper = LTools.Common.Helpers.WFHelper;

namespace Cyvevio.WelvaLin.GoogleDrive.Elements
{
    public class WFGetFilePermissions : Views.WFGoogleDriveElementBase<Views.WFGetFilePermissionsBase>
    {
        #region Properties
        /// <summary>
        /// Holds the expression text for the file identifier, which is evaluated as a string in
        /// SimpleAction. Validate rejects it when null or empty.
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
        /// Passed as a plain bool, without evaluation, as the second argument of
        /// GetFilePermissions.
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

        /// <summary>
        /// Names the variable that receives the permission list. The List&lt;Permission&gt; type
        /// matches both the editor entry and the type argument used when the variable is written.
        /// </summary>
        [StoringProperty]
        [ValidateReturnScript(DataType = typeof(List<Permission>))]
        [LocalizedCategory("GROUP_OUTPUT", typeof(Strings))]
        [LocalizedDisplayName(nameof(Properties.WFGetFilePermissions.PROP_VARIABLE_NAME), typeof(Properties.WFGetFilePermissions))]
        public string Variable
        {
            get => variable;
            set
            {
                variable = value;
                InvokePropertyChanged();
            }
        }
        private string variable;



        #endregion

        /// <summary>
        /// Passes a null container and sets no help, property list or InitClass call. Only the
        /// container constructor does that.
        /// </summary>
        public WFGetFilePermissions() : base(null)
        {

        }
        public WFGetFilePermissions(IWFContainer container) : base(container)
        {
            #region Properties

            // Seven placeholders are filled by seven arguments: the help text, then name and
            // tooltip pairs for FileId, Variable and TeamDrive in that order.
            sdkComponentHelp = "{0}\n{1}: {2}\n{3}: {4}\n{5}: {6}";
            sdkComponentHelp = string.Format(sdkComponentHelp,
                Properties.WFGetFilePermissions.PROP_HELP,
                Properties.Strings.PROP_FILEID_NAME,
                Properties.Strings.PROP_FILEID_TOOLTIP,
                Properties.WFGetFilePermissions.PROP_VARIABLE_NAME,
                Properties.WFGetFilePermissions.PROP_VARIABLE_TOOLTIP,
                Properties.Strings.PROP_TEAMDRIVES_NAME,
                Properties.Strings.PROP_TEAMDRIVES_TOOLTIP);
            sdkComponentName = Properties.WFGetFilePermissions.PROP_NAME;
            sdkComponentIcon = GoogleApi.GoogleDriveInst.CIcon;
            // The relative path is resolved against HELP_URL_ROOT with the Uri combining
            // constructor. A root without a trailing slash loses its last segment.
            sdkComponentHelpUrl = new Uri(new Uri(HELP_URL_ROOT), "g_elements/el_extra/welvalin/els_googledrive/el_getfilepermissions").ToString();

            // FileId is a string Editor entry, Variable a Return entry typed as a permission list,
            // and TeamDrive a Bool entry.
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
                    PropName = nameof(Variable),
                    PropertyType = WFHelper.PropertiesItem.PropertyTypes.Return,
                    EditorType = ScriptEditorTypes.Unknown,
                    DataType = typeof(List<Google.Apis.Drive.v3.Data.Permission>),
                    ToolTip = Properties.WFGetFilePermissions.PROP_VARIABLE_TOOLTIP,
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
            // Evaluated before the try, so an evaluation exception leaves the method instead of
            // producing a failed result.
            var fid = GetPropertyValue<string>(FileId, nameof(FileId), sd);
            try
            {
                // Gives null when no enclosing scope is found, so the GetFilePermissions call
                // throws and the catch reports it.
                var googleDriveInst = GetContainerOfType<WFGoogleDriveScope>(WFContainer)?.GDrive;

                var perms = googleDriveInst.GetFilePermissions(fid, TeamDrive);
                // The type argument fixes the variable's type as List<Permission>, so the value
                // returned by GetFilePermissions must convert to it.
                SetVariableValue<List<Permission>>(Variable, perms, sd);

                return new ExecutionResult
                {
                    IsSuccess = true,
                    SuccessMessage = Properties.WFGetFilePermissions.MSG_SUCCESS,
                };
            }
            catch (Exception e)
            {
                // Any failure in the lookup, the drive call or the variable write is reported with
                // only the exception message.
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
            // When there is no surrounding scope, a new WFGoogleDriveScope is created in the
            // target container. A fresh element built on that scope is added to it, and the scope
            // is returned.
            if (GetContainerOfType<WFGoogleDriveScope>(container) == null)
            {
                var googleDriveScope = new WFGoogleDriveScope(container);
                googleDriveScope.AddComponent(new WFGetFilePermissions(googleDriveScope), null);
                return googleDriveScope;
            }
            else
            {
                return new WFGetFilePermissions(container);
            }
        }

        /// <summary>
        /// Checks only the stored FileId text. Variable is not required, and an empty FileId yields
        /// a single item.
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
            }
            catch (Exception e)
            {
                // An exception thrown during the check becomes one item with an empty property
                // name.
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
