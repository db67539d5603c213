/*
 * Reads the metadata of a Drive file by id and stores the returned Google Drive File object in a
 * workflow variable. The container constructor wires the stored properties FileId, TeamDrive and
 * Variable to editors, with TeamDrive as a check box. SimpleAction resolves FileId, passes
 * TeamDrive straight to GetFileInfo on the enclosing scope's GoogleDriveInst, and reports success
 * or the exception message. The element must sit inside a WFGoogleDriveScope, and ProduceControl
 * creates one when it is missing. Validate only requires FileId.
 */
using System;
using System.Collections.Generic;
using Google.Apis.Drive.v3.Data;
using LTools.Common.Helpers;
using LTools.Common.Model;
using LTools.Common.Model.Serialization;
using LTools.Common.Model.Studio;
using LTools.Common.UIElements;
using LTools.SDK;
using LTools.SDK.Helper;
using Cyvevio.WelvaLin.GoogleDrive.GoogleApi;
using Cyvevio.WelvaLin.GoogleDrive.Properties;
using Cyvevio.WelvaLin.GoogleDrive.Views;
using WFHelper = LTools.Common.Helpers.WFHelper;

namespace Cyvevio.WelvaLin.GoogleDrive.Elements
{
    public class WFGetFileInfo : WFGoogleDriveElementBase<WFGetFileInfoBase>
    {
        private string fileId;
        private bool teamDrive;
        private string variable;

        [StoringProperty]
        [ValidateReturnScript(DataType = typeof(string))]
        [LocalizedCategory("GROUP_SEQUENCE", typeof(Strings))]
        [LocalizedDisplayName("PROP_FILEID_NAME", typeof(Strings))]
        public string FileId
        {
            get => fileId;
            set
            {
                fileId = value;
                InvokePropertyChanged(this, nameof(FileId));
            }
        }

        /// <summary>
        /// A plain bool that never goes through GetPropertyValue, so SimpleAction uses the stored
        /// check-box value as is.
        /// </summary>
        [StoringProperty]
        [LocalizedCategory("GROUP_MISC", typeof(Strings))]
        [LocalizedDisplayName("PROP_TEAMDRIVES_NAME", typeof(Strings))]
        public bool TeamDrive
        {
            get => teamDrive;
            set
            {
                teamDrive = value;
                InvokePropertyChanged(this, nameof(TeamDrive));
            }
        }

        /// <summary>
        /// The return type is declared as File because SimpleAction stores the whole object
        /// returned by GetFileInfo, not an id.
        /// </summary>
        [StoringProperty]
        [ValidateReturnScript(DataType = typeof(File))]
        [LocalizedCategory("GROUP_OUTPUT", typeof(Strings))]
        [LocalizedDisplayName("PROP_VARIABLE_NAME", typeof(Properties.WFGetFileInfo))]
        public string Variable
        {
            get => variable;
            set
            {
                variable = value;
                InvokePropertyChanged(this, nameof(Variable));
            }
        }

        /// <summary>
        /// Performs no editor or help setup and does not call InitClass.
        /// </summary>
        public WFGetFileInfo() : base(null)
        {
        }

        public WFGetFileInfo(IWFContainer container) : base(container)
        {
            // Four help lines: the element's help, then "name: tooltip" for FileId, TeamDrive and
            // Variable.
            sdkComponentHelp = Properties.WFGetFileInfo.PROP_HELP + "\n"
                                             + Strings.PROP_FILEID_NAME + ": " + Strings.PROP_FILEID_TOOLTIP + "\n"
                                             + Strings.PROP_TEAMDRIVES_NAME + ": " + Strings.PROP_TEAMDRIVES_TOOLTIP + "\n"
                                             + Properties.WFGetFileInfo.PROP_VARIABLE_NAME + ": " + Properties.WFGetFileInfo.PROP_VARIABLE_TOOLTIP;
            sdkComponentName = Properties.WFGetFileInfo.PROP_NAME;
            sdkComponentIcon = GoogleDriveInst.CIcon;
            // Resolved relative to HELP_URL_ROOT; without a trailing slash on the root, its final
            // segment is replaced.
            sdkComponentHelpUrl = new Uri(new Uri(HELP_URL_ROOT), "g_elements/el_extra/welvalin/els_googledrive/el_getfileinfo").ToString();
            // TeamDrive is bound to a CheckBox editor with bool data, and Variable to the Variable
            // editor that names the output.
            sdkProperties = new List<WFHelper.PropertiesItem>
            {
                new()
                { // no tab + no group specified
                    PropName = nameof(FileId),
                    PropertyType = WFHelper.PropertiesItem.PropertyTypes.Textbox,
                    EditorType = ScriptEditorTypes.Text,
                    DataType = typeof(string),
                    ToolTip = Strings.PROP_FILEID_TOOLTIP,
                    IsReadOnly = false
                },
                new()
                {
                    PropName = nameof(TeamDrive),
                    PropertyType = WFHelper.PropertiesItem.PropertyTypes.CheckBox,
                    EditorType = ScriptEditorTypes.Text,
                    DataType = typeof(bool),
                    ToolTip = Strings.PROP_TEAMDRIVES_TOOLTIP,
                    IsReadOnly = false
                },
                new()
                {
                    PropName = nameof(Variable),
                    PropertyType = WFHelper.PropertiesItem.PropertyTypes.Variable,
                    EditorType = ScriptEditorTypes.Text,
                    DataType = typeof(string),
                    ToolTip = Properties.WFGetFileInfo.PROP_VARIABLE_TOOLTIP,
                    IsReadOnly = false
                }
            };

            InitClass(container);
        }
        public override ExecutionResult SimpleAction(ScriptingData sd)
        {
            // Resolution sits outside the try block, so errors here escape SimpleAction rather
            // than producing a failed result.
            string fileIdResolve = GetPropertyValue<string>(FileId, nameof(FileId), sd);
            try
            {
                // Gives null outside a WFGoogleDriveScope; the GetFileInfo call then throws, and
                // the catch returns that message as the error.
                GoogleDriveInst driveInst = GetContainerOfType<WFGoogleDriveScope>(this.WFContainer)?.GDrive;
                var file = driveInst.GetFileInfo(fileIdResolve, TeamDrive);
                // Later steps receive the full File object and can read any of its fields.
                LTools.SDK.Helper.WFHelper.SetVariableValue(Variable, file, sd);
                ExecutionResult res = new ExecutionResult {IsSuccess = true, SuccessMessage = Properties.WFGetFileInfo.MSG_SUCCESS};
                return res;
            }
            catch (Exception e)
            {
                var res = new ExecutionResult { IsSuccess = false, ErrorMessage = e.Message };
                return res;
            }
        }
        public override bool IsAllowedMoveToContainer(IWFContainer cont)
        {
            // Only a container for which GetContainerOfType finds a WFGoogleDriveScope accepts the
            // element.
            if (GetContainerOfType<WFGoogleDriveScope>(cont) != null)
                return true;

            return false;
        }
        public override IWFComponent ProduceControl(IWFContainer container)
        {
            // Dropped outside a scope, the element is placed in a newly created
            // WFGoogleDriveScope, and that scope is returned.
            if(GetContainerOfType<WFGoogleDriveScope>(container) == null)
            {
                var wfContainer = new WFGoogleDriveScope(container);
                wfContainer.AddComponent(new WFGetFileInfo(wfContainer), null);
                return wfContainer;
            }
            else return new WFGetFileInfo(container);
        }

        public override ValidationResult Validate()
        {
            ValidationResult res = new ValidationResult();
            try
            {
                // Only FileId is required. TeamDrive always has a value, and an empty Variable is
                // not flagged.
                if (string.IsNullOrEmpty(FileId))
                    res.Items.Add(new ValidationResult.ValidationItem { PropertyName = Strings.PROP_FILEID_NAME, Error = Strings.ERR_NOFILEID });
            }
            catch (Exception e)
            {
                // Exceptions during validation become an item with an empty property name.
                res.Items.Add(new ValidationResult.ValidationItem { PropertyName = "", Error = e.Message });
            }
            return res;
        }
    }
}
