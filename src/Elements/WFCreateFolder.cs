/*
 * Creates a Google Drive folder from a name, an optional description and a parent ID, and writes
 * the new folder's ID into a workflow variable. Constructing with a container fills the component
 * metadata shared by every instance of this element type and then calls InitClass. When it runs,
 * SimpleAction evaluates the three string properties against the scripting data and finds the
 * enclosing WFGoogleDriveScope. It then calls CreateFolder on that scope's GDrive object. The
 * element must sit inside such a scope: IsAllowedMoveToContainer enforces this for moves, and
 * ProduceControl creates a scope when the target has none.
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
    /// Setters assign the backing field and then call InvokePropertyChanged with the property's own
    /// name.
    /// </summary>
    public class WFCreateFolder : WFGoogleDriveElementBase<WFCreateFolderBase>
    {
        private string folderName;
        private string folderDescr;
        private string parentId;
        private bool teamDrive;
        private string variable;

        /// <summary>
        /// The display names for FolderName, FolderDescr and Variable come from the element's own
        /// resource class, while ParentId and TeamDrive use the shared Strings resources.
        /// </summary>
        [StoringProperty]
        [ValidateReturnScript(DataType = typeof(string))]
        [LocalizedCategory("GROUP_SEQUENCE", typeof(Strings))]
        [LocalizedDisplayName("PROP_FOLDERNAME_NAME", typeof(Cyvevio.WelvaLin.GoogleDrive.Properties.WFCreateFolder))]
        public string FolderName
        {
            get => folderName;
            set
            {
                folderName = value;
                InvokePropertyChanged(this, nameof(FolderName));
            }
        }

        /// <summary>
        /// Optional: Validate does not check it, and an empty or null value is passed to
        /// CreateFolder as evaluated.
        /// </summary>
        [StoringProperty]
        [ValidateReturnScript(DataType = typeof(string))]
        [LocalizedCategory("GROUP_SEQUENCE", typeof(Strings))]
        [LocalizedDisplayName("PROP_FOLDERDESC_NAME", typeof(Cyvevio.WelvaLin.GoogleDrive.Properties.WFCreateFolder))]
        public string FolderDescr
        {
            get => folderDescr;
            set
            {
                folderDescr = value;
                InvokePropertyChanged(this, nameof(FolderDescr));
            }
        }

        /// <summary>
        /// Also left unchecked by Validate; whatever GetPropertyValue returns for it is passed
        /// through to CreateFolder.
        /// </summary>
        [StoringProperty]
        [ValidateReturnScript(DataType = typeof(string))]
        [LocalizedCategory("GROUP_SEQUENCE", typeof(Strings))]
        [LocalizedDisplayName("PROP_PARENTID_NAME", typeof(Strings))]
        public string ParentId
        {
            get => parentId;
            set
            {
                parentId = value;
                InvokePropertyChanged(this, nameof(ParentId));
            }
        }

        /// <summary>
        /// A plain bool read directly in SimpleAction, not evaluated through the scripting data.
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
        /// Receives the created folder's Id, not its name.
        /// </summary>
        [StoringProperty]
        [ValidateReturnScript(DataType = typeof(string))]
        [LocalizedCategory("GROUP_OUTPUT", typeof(Strings))]
        [LocalizedDisplayName("PROP_VARIABLE_NAME", typeof(Cyvevio.WelvaLin.GoogleDrive.Properties.WFCreateFolder))]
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
        /// Uses a null container and skips both the metadata assignments and InitClass that the
        /// container constructor performs.
        /// </summary>
        public WFCreateFolder()
          : base(null)
        {
        }

        public WFCreateFolder(IWFContainer container)
          : base(container)
        {
            // Static fields of CyvevioComponent<WFCreateFolderBase> are shared, so each
            // container-built instance writes the same values again. The help text is the general
            // help plus one "name: tooltip" line for each of the five properties, joined by
            // newlines.
            CyvevioComponent<WFCreateFolderBase>.sdkComponentHelp = Cyvevio.WelvaLin.GoogleDrive.Properties.WFCreateFolder.PROP_HELP + "\n" + Cyvevio.WelvaLin.GoogleDrive.Properties.WFCreateFolder.PROP_FOLDERNAME_NAME + ": " + Cyvevio.WelvaLin.GoogleDrive.Properties.WFCreateFolder.PROP_FOLDERNAME_TOOLTIP + "\n" + Cyvevio.WelvaLin.GoogleDrive.Properties.WFCreateFolder.PROP_FOLDERDESC_NAME + ": " + Cyvevio.WelvaLin.GoogleDrive.Properties.WFCreateFolder.PROP_FOLDERDESC_TOOLTIP + "\n" + Strings.PROP_PARENTID_NAME + ": " + Strings.PROP_PARENTID_TOOLTIP + "\n" + Strings.PROP_TEAMDRIVES_NAME + ": " + Strings.PROP_TEAMDRIVES_TOOLTIP + "\n" + Cyvevio.WelvaLin.GoogleDrive.Properties.WFCreateFolder.PROP_VARIABLE_NAME + ": " + Cyvevio.WelvaLin.GoogleDrive.Properties.WFCreateFolder.PROP_VARIABLE_TOOLTIP;
            CyvevioComponent<WFCreateFolderBase>.sdkComponentName = Cyvevio.WelvaLin.GoogleDrive.Properties.WFCreateFolder.PROP_NAME;
            CyvevioComponent<WFCreateFolderBase>.sdkComponentIcon = GoogleDriveInst.CIcon;
            // Under relative-URI rules, the path replaces the final segment of HELP_URL_ROOT
            // unless that root ends with a slash.
            CyvevioComponent<WFCreateFolderBase>.sdkComponentHelpUrl = new Uri(new Uri(WFElementBase.HELP_URL_ROOT), "g_elements/el_extra/welvalin/els_googledrive/el_createfolder").ToString();
            // The PropName literals must be edited by hand if a property is renamed, because
            // nothing ties them to the C# names.
            CyvevioComponent<WFCreateFolderBase>.sdkProperties = new List<WFHelper.PropertiesItem>
            {
                new WFHelper.PropertiesItem
                {
                    PropName = "FolderName",
                    PropertyType = WFHelper.PropertiesItem.PropertyTypes.String,
                    EditorType = ScriptEditorTypes.None,
                    DataType = typeof(string),
                    ToolTip = Cyvevio.WelvaLin.GoogleDrive.Properties.WFCreateFolder.PROP_FOLDERNAME_TOOLTIP,
                    IsReadOnly = false,
                },
                new WFHelper.PropertiesItem
                {
                    PropName = "FolderDescr",
                    PropertyType = WFHelper.PropertiesItem.PropertyTypes.String,
                    EditorType = ScriptEditorTypes.None,
                    DataType = typeof(string),
                    ToolTip = Cyvevio.WelvaLin.GoogleDrive.Properties.WFCreateFolder.PROP_FOLDERDESC_TOOLTIP,
                    IsReadOnly = false,
                },
                new WFHelper.PropertiesItem
                {
                    PropName = "ParentId",
                    PropertyType = WFHelper.PropertiesItem.PropertyTypes.String,
                    EditorType = ScriptEditorTypes.None,
                    DataType = typeof(string),
                    ToolTip = Strings.PROP_PARENTID_TOOLTIP,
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
                new WFHelper.PropertiesItem
                {
                    PropName = "Variable",
                    PropertyType = WFHelper.PropertiesItem.PropertyTypes.Variable,
                    EditorType = ScriptEditorTypes.None,
                    DataType = typeof(string),
                    ToolTip = Cyvevio.WelvaLin.GoogleDrive.Properties.WFCreateFolder.PROP_VARIABLE_TOOLTIP,
                    IsReadOnly = false,
                },
            };
            // Called only after every metadata field above has been assigned, including
            // sdkProperties.
            InitClass(container);
        }

        /// <summary>
        /// Property evaluation happens before the try block, so exceptions from GetPropertyValue
        /// escape this method rather than producing a failed ExecutionResult.
        /// </summary>
        public override ExecutionResult SimpleAction(ScriptingData sd)
        {
            var folderName = GetPropertyValue<string>(FolderName, nameof(FolderName), sd);
            var folderDescr = GetPropertyValue<string>(FolderDescr, nameof(FolderDescr), sd);
            var parentId = GetPropertyValue<string>(ParentId, nameof(ParentId), sd);

            try
            {
                // With no enclosing scope the null-conditional gives null, the CreateFolder call
                // then throws, and the catch reports it as a failure.
                var googleDriveInst = GetContainerOfType<WFGoogleDriveScope>(WFContainer)?.GDrive;
                var folder = googleDriveInst.CreateFolder(folderName, folderDescr, parentId, TeamDrive);
                // Runs only if CreateFolder returned without throwing; the variable gets the new
                // folder's Id.
                LTools.SDK.Helper.WFHelper.SetVariableValue(Variable, folder.Id, sd);
                return new ExecutionResult { IsSuccess = true, SuccessMessage = Cyvevio.WelvaLin.GoogleDrive.Properties.WFCreateFolder.MSG_SUCCESS };
            }
            catch (Exception ex)
            {
                // Any exception becomes IsSuccess false with only the exception message, and
                // nothing is written to Variable.
                return new ExecutionResult { IsSuccess = false, ErrorMessage = ex.Message };
            }
        }

        public override bool IsAllowedMoveToContainer(IWFContainer cont)
        {
            // True only when GetContainerOfType finds a Google Drive scope for the proposed
            // container.
            return GetContainerOfType<WFGoogleDriveScope>(cont) != null;
        }

        /// <summary>
        /// Returns a bare element when the container already has a scope. Otherwise it returns a
        /// new scope holding a new element, so dropping the element outside a scope inserts the
        /// scope as well.
        /// </summary>
        public override IWFComponent ProduceControl(IWFContainer container)
        {
            if (GetContainerOfType<WFGoogleDriveScope>(container) != null)
            {
                return new WFCreateFolder(container);
            }

            var googleDriveScope = new WFGoogleDriveScope(container);
            googleDriveScope.AddComponent(new WFCreateFolder(googleDriveScope), null);
            return googleDriveScope;
        }

        /// <summary>
        /// Only FolderName is required, and only its design-time text is checked for null or empty.
        /// FolderDescr, ParentId and Variable may all be empty without producing an item.
        /// </summary>
        public override ValidationResult Validate()
        {
            var result = new ValidationResult();

            try
            {
                if (string.IsNullOrEmpty(FolderName))
                {
                    result.Items.Add(new ValidationResult.ValidationItem
                    {
                        PropertyName = Cyvevio.WelvaLin.GoogleDrive.Properties.WFCreateFolder.PROP_FOLDERNAME_NAME,
                        Error = Cyvevio.WelvaLin.GoogleDrive.Properties.WFCreateFolder.ERR_NOFOLDERNAME
                    });
                }
            }
            catch (Exception ex)
            {
                // Any exception in the checks is recorded as an item with an empty PropertyName
                // rather than thrown.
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
