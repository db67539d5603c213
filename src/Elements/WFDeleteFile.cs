/*
 * Deletes a Google Drive file by its ID as a workflow step, with no output variable. The container
 * constructor sets the help text, name, icon, help link and property list shared by all instances
 * of this element type, then calls InitClass. At run time the file ID is evaluated from the
 * scripting data and the enclosing WFGoogleDriveScope's GDrive object performs the deletion. The
 * element only accepts moves into a scope, and ProduceControl supplies a new scope when the target
 * container has none.
 */
using Google.Apis.Drive.v3.Data;
using LTools.Common.Helpers;
using LTools.Common.Model;
using LTools.Common.Model.Serialization;
using LTools.Common.Model.Studio;
using LTools.Common.UIElements;
using LTools.SDK;
using Cyvevio.WelvaLin.GoogleDrive.GoogleApi;
using Cyvevio.WelvaLin.GoogleDrive.Properties;
using Cyvevio.WelvaLin.GoogleDrive.Views;
using System;
using System.Collections.Generic;

namespace Cyvevio.WelvaLin.GoogleDrive.Elements
{
    /// <summary>
    /// Both setters store the value and then call InvokePropertyChanged with the property name.
    /// </summary>
    public class WFDeleteFile : WFGoogleDriveElementBase<WFDeleteFileBase>
    {
        private string fileId;
        private bool teamDrive;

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
        /// Read directly by SimpleAction rather than evaluated through GetPropertyValue.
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
        /// Passes a null container and sets none of the static metadata; InitClass is not called.
        /// </summary>
        public WFDeleteFile()
          : base(null)
        {
        }

        public WFDeleteFile(IWFContainer container)
          : base(container)
        {
            // Static, so shared by every WFDeleteFileBase component and rewritten with the same
            // text on each container-built instance; one "name: tooltip" line per property follows
            // the general help.
            CyvevioComponent<WFDeleteFileBase>.sdkComponentHelp = Cyvevio.WelvaLin.GoogleDrive.Properties.WFDeleteFile.PROP_HELP + "\n" + Strings.PROP_FILEID_NAME + ": " + Strings.PROP_FILEID_TOOLTIP + "\n" + Strings.PROP_TEAMDRIVES_NAME + ": " + Strings.PROP_TEAMDRIVES_TOOLTIP;
            CyvevioComponent<WFDeleteFileBase>.sdkComponentName = Cyvevio.WelvaLin.GoogleDrive.Properties.WFDeleteFile.PROP_NAME;
            CyvevioComponent<WFDeleteFileBase>.sdkComponentIcon = GoogleDriveInst.CIcon;
            CyvevioComponent<WFDeleteFileBase>.sdkComponentHelpUrl = new Uri(new Uri(WFElementBase.HELP_URL_ROOT), "g_elements/el_extra/welvalin/els_googledrive/el_deletefile").ToString();
            // Literal PropName strings, so they are not updated automatically if a property is
            // renamed.
            CyvevioComponent<WFDeleteFileBase>.sdkProperties = new List<WFHelper.PropertiesItem>
            {
                new WFHelper.PropertiesItem
                {
                    PropName = "FileId",
                    PropertyType = WFHelper.PropertiesItem.PropertyTypes.String,
                    EditorType = ScriptEditorTypes.None,
                    DataType = typeof(string),
                    ToolTip = Strings.PROP_FILEID_TOOLTIP,
                    IsReadOnly = false,
                },
                new WFHelper.PropertiesItem
                {
                    PropName = "TeamDrive",
                    PropertyType = WFHelper.PropertiesItem.PropertyTypes.Bool,
                    EditorType = ScriptEditorTypes.None,
                    DataType = typeof(bool),
                    ToolTip = Strings.PROP_TEAMDRIVES_TOOLTIP,
                    IsReadOnly = false,
                },
            };
            InitClass(container);
        }

        /// <summary>
        /// GetPropertyValue runs outside the try block, so a failure while evaluating FileId
        /// propagates instead of becoming a failed result.
        /// </summary>
        public override ExecutionResult SimpleAction(ScriptingData sd)
        {
            var fileId = GetPropertyValue<string>(FileId, nameof(FileId), sd);

            try
            {
                // A missing scope makes this null and the DeleteFile call throw; the catch turns
                // that into a failure carrying the exception message.
                var googleDriveInst = GetContainerOfType<WFGoogleDriveScope>(WFContainer)?.GDrive;
                googleDriveInst.DeleteFile(fileId, TeamDrive);
                // Success is reported only when DeleteFile returns without throwing; no result
                // value is stored.
                return new ExecutionResult { IsSuccess = true, SuccessMessage = Cyvevio.WelvaLin.GoogleDrive.Properties.WFDeleteFile.MSG_SUCCESS };
            }
            catch (Exception ex)
            {
                return new ExecutionResult { IsSuccess = false, ErrorMessage = ex.Message };
            }
        }

        public override bool IsAllowedMoveToContainer(IWFContainer cont)
        {
            return GetContainerOfType<WFGoogleDriveScope>(cont) != null;
        }

        /// <summary>
        /// Reuses an existing scope when one is found; otherwise it returns a new scope that
        /// already holds the element.
        /// </summary>
        public override IWFComponent ProduceControl(IWFContainer container)
        {
            if (GetContainerOfType<WFGoogleDriveScope>(container) != null)
            {
                return new WFDeleteFile(container);
            }

            var googleDriveScope = new WFGoogleDriveScope(container);
            googleDriveScope.AddComponent(new WFDeleteFile(googleDriveScope), null);
            return googleDriveScope;
        }

        /// <summary>
        /// Checks only that the design-time FileId is non-null and non-empty; an exception during
        /// the check becomes an item with an empty PropertyName.
        /// </summary>
        public override ValidationResult Validate()
        {
            var result = new ValidationResult();

            try
            {
                if (string.IsNullOrEmpty(FileId))
                {
                    result.Items.Add(new ValidationResult.ValidationItem
                    {
                        PropertyName = Strings.PROP_FILEID_NAME,
                        Error = Strings.ERR_NOFILEID
                    });
                }
            }
            catch (Exception ex)
            {
                result.Items.Add(new ValidationResult.ValidationItem
                {
                    PropertyName = "",
                    Error = ex.Message
                });
            }

            return result;
        }
    }
}
