/*
 * Copies an existing Google Drive file, giving it a new name and an optional parent, and stores
 * the new copy's ID in a workflow variable. The container constructor assigns the component
 * metadata shared by all instances (help text, name, icon, help link, property list) and then
 * calls InitClass. At run time SimpleAction resolves the string properties through the scripting
 * data and finds the enclosing WFGoogleDriveScope. It then hands the copy to that scope's GDrive
 * object. Moves are allowed only into a container where a scope is found, and ProduceControl wraps
 * a new element in a fresh scope when there is none.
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
    /// Each property setter stores its value and then calls InvokePropertyChanged with the matching
    /// property name.
    /// </summary>
    public class WFCopyFile : WFGoogleDriveElementBase<WFCopyFileBase>
    {
        private string fileId;
        private string fileName;
        private string parentId;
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

        [StoringProperty]
        [LocalizedCategory("GROUP_SEQUENCE", typeof(Strings))]
        [LocalizedDisplayName("PROP_FILENAME_NAME", typeof(Strings))]
        public string FileName
        {
            get => fileName;
            set
            {
                fileName = value;
                InvokePropertyChanged(this, nameof(FileName));
            }
        }

        /// <summary>
        /// ParentId is not checked by Validate and may stay empty; its evaluated value goes to
        /// CopyFile unchanged.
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
        /// TeamDrive has no script validation attribute, and SimpleAction reads it directly rather
        /// than through GetPropertyValue.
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
        /// Names the workflow variable that receives the ID of the new copy after a successful run.
        /// </summary>
        [StoringProperty]
        [ValidateReturnScript(DataType = typeof(string))]
        [LocalizedCategory("GROUP_OUTPUT", typeof(Strings))]
        [LocalizedDisplayName("PROP_VARIABLE_NAME", typeof(Cyvevio.WelvaLin.GoogleDrive.Properties.WFCopyFile))]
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
        /// Passes a null container and, unlike the other constructor, sets no component metadata
        /// and does not call InitClass.
        /// </summary>
        public WFCopyFile()
          : base(null)
        {
        }

        public WFCopyFile(IWFContainer container)
          : base(container)
        {
            // These are static members of CyvevioComponent<WFCopyFileBase>, so every instance
            // built with a container overwrites the same shared values with the same text. The
            // help text is the general help followed by one "name: tooltip" line per property.
            CyvevioComponent<WFCopyFileBase>.sdkComponentHelp = Cyvevio.WelvaLin.GoogleDrive.Properties.WFCopyFile.PROP_HELP + "\n" + Strings.PROP_FILEID_NAME + ": " + Strings.PROP_FILEID_TOOLTIP + "\n" + Strings.PROP_FILENAME_NAME + ": " + Strings.PROP_FILENAME_TOOLTIP + "\n" + Strings.PROP_PARENTID_NAME + ": " + Strings.PROP_PARENTID_TOOLTIP + "\n" + Strings.PROP_TEAMDRIVES_NAME + ": " + Strings.PROP_TEAMDRIVES_TOOLTIP + "\n" + Cyvevio.WelvaLin.GoogleDrive.Properties.WFCopyFile.PROP_VARIABLE_NAME + ": " + Cyvevio.WelvaLin.GoogleDrive.Properties.WFCopyFile.PROP_VARIABLE_TOOLTIP;
            CyvevioComponent<WFCopyFileBase>.sdkComponentName = Cyvevio.WelvaLin.GoogleDrive.Properties.WFCopyFile.PROP_NAME;
            CyvevioComponent<WFCopyFileBase>.sdkComponentIcon = GoogleDriveInst.CIcon;
            // Standard relative-URI resolution applies: the relative path replaces the root's last
            // segment unless HELP_URL_ROOT ends with a slash.
            CyvevioComponent<WFCopyFileBase>.sdkComponentHelpUrl = new Uri(new Uri(WFElementBase.HELP_URL_ROOT), "g_elements/el_extra/welvalin/els_googledrive/el_copyfile").ToString();
            // PropName values are string literals rather than nameof, so renaming a C# property
            // does not update them.
            CyvevioComponent<WFCopyFileBase>.sdkProperties = new List<WFHelper.PropertiesItem>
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
                    PropName = "FileName",
                    PropertyType = WFHelper.PropertiesItem.PropertyTypes.String,
                    EditorType = ScriptEditorTypes.None,
                    DataType = typeof(string),
                    ToolTip = Strings.PROP_FILENAME_TOOLTIP,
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
                    ToolTip = Cyvevio.WelvaLin.GoogleDrive.Properties.WFCopyFile.PROP_VARIABLE_TOOLTIP,
                    IsReadOnly = false,
                },
            };
            InitClass(container);
        }

        /// <summary>
        /// The three GetPropertyValue calls sit outside the try block, so an exception thrown while
        /// evaluating them leaves this method instead of becoming a failed result.
        /// </summary>
        public override ExecutionResult SimpleAction(ScriptingData sd)
        {
            var fileId = GetPropertyValue<string>(FileId, nameof(FileId), sd);
            var fileName = GetPropertyValue<string>(FileName, nameof(FileName), sd);
            var parentId = GetPropertyValue<string>(ParentId, nameof(ParentId), sd);

            try
            {
                // If no enclosing scope is found, the null-conditional yields null and the next
                // call throws; the catch below turns that into a failed result.
                var googleDriveInst = GetContainerOfType<WFGoogleDriveScope>(WFContainer)?.GDrive;
                var file = googleDriveInst.CopyFile(fileId, fileName, parentId, TeamDrive);
                // Stores the Id of the returned copy, not the source fileId.
                LTools.SDK.Helper.WFHelper.SetVariableValue(Variable, file.Id, sd);
                return new ExecutionResult { IsSuccess = true, SuccessMessage = Cyvevio.WelvaLin.GoogleDrive.Properties.WFCopyFile.MSG_SUCCESS };
            }
            catch (Exception ex)
            {
                // Any exception from the Drive call or from setting the variable gives IsSuccess
                // false, and only its message is kept.
                return new ExecutionResult { IsSuccess = false, ErrorMessage = ex.Message };
            }
        }

        public override bool IsAllowedMoveToContainer(IWFContainer cont)
        {
            return GetContainerOfType<WFGoogleDriveScope>(cont) != null;
        }

        /// <summary>
        /// If the container already has a scope, returns a plain element bound to it. Otherwise it
        /// creates a scope in the container, adds a new element bound to that scope, and returns
        /// the scope, so the element ends up inside one either way.
        /// </summary>
        public override IWFComponent ProduceControl(IWFContainer container)
        {
            if (GetContainerOfType<WFGoogleDriveScope>(container) != null)
            {
                return new WFCopyFile(container);
            }

            var googleDriveScope = new WFGoogleDriveScope(container);
            googleDriveScope.AddComponent(new WFCopyFile(googleDriveScope), null);
            return googleDriveScope;
        }

        /// <summary>
        /// Checks the design-time values, not evaluated script results. FileId and FileName must be
        /// non-null and non-empty, while ParentId and Variable are not checked. Each missing value
        /// adds its own item, so leaving both unset gives two items.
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

                if (string.IsNullOrEmpty(FileName))
                {
                    result.Items.Add(new ValidationResult.ValidationItem
                    {
                        PropertyName = Strings.PROP_FILENAME_NAME,
                        Error = Cyvevio.WelvaLin.GoogleDrive.Properties.WFCopyFile.ERR_NOFILENAME
                    });
                }
            }
            catch (Exception ex)
            {
                // An exception during the checks becomes an item with an empty PropertyName
                // instead of propagating.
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
