/*
 * Defines a workflow element that uploads a local file to Drive through the GoogleDriveInst of an
 * enclosing WFGoogleDriveScope and returns the uploaded file's ID. The constructor registers help
 * text, name, icon, help link and the editable properties FilePath, ParentId, Update and Variable
 * in sdkProperties. SimpleAction evaluates the path and parent expressions against the
 * ScriptingData, calls UploadFile with the Update flag and stores the resulting file ID in the
 * output variable. ProduceControl and IsAllowedMoveToContainer keep the element inside a scope,
 * and Validate reports an empty path.
 */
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
using System;
using System.Collections.Generic;

namespace Cyvevio.WelvaLin.GoogleDrive.Elements
{
    /// <summary>
    /// Class WFUploadFile.
    /// </summary>
    public class WFUploadFile : WFGoogleDriveElementBase<WFUploadFileBase>
    {
        #region Properties

        /// <summary>
        /// Backing fields for the properties below. filePath and parentId hold expressions resolved
        /// at run time, while update is read directly as a bool.
        /// </summary>
        private string filePath;
        private string parentId;
        private bool update;
        private string ssid;
        private string url;
        private string variable;

        /// <summary>
        /// Edited with the file selector editor. SimpleAction still evaluates the stored text
        /// through GetPropertyValue&lt;string&gt; before passing it to UploadFile.
        /// </summary>
        [StoringProperty]
        [LocalizedCategory(nameof(Strings.GROUP_SEQUENCE), typeof(Strings))]
        [LocalizedDisplayName(nameof(Properties.WFUploadFile.PROP_PATH_NAME), typeof(Properties.WFUploadFile))]
        public string FilePath
        {
            get
            {
                return filePath;
            }
            set
            {
                filePath = value;
                InvokePropertyChanged(this, "FilePath");
            }
        }

        [StoringProperty]
        [ValidateReturnScript(DataType = typeof(string))]
        [LocalizedCategory(nameof(Strings.GROUP_SEQUENCE), typeof(Strings))]
        [LocalizedDisplayName(nameof(Strings.PROP_PARENTID_NAME), typeof(Strings))]
        public string ParentId
        {
            get
            {
                return parentId;
            }
            set
            {
                parentId = value;
                InvokePropertyChanged(this, "ParentId");
            }
        }

        /// <summary>
        /// Passed unchanged as the third argument of UploadFile. It is not evaluated as an
        /// expression.
        /// </summary>
        [StoringProperty]
        [LocalizedCategory(nameof(Strings.GROUP_MISC), typeof(Strings))]
        [LocalizedDisplayName(nameof(Properties.WFUploadFile.PROP_UPDATE_NAME), typeof(Properties.WFUploadFile))]
        public bool Update
        {
            get
            {
                return update;
            }
            set
            {
                update = value;
                InvokePropertyChanged(this, "Update");
            }
        }

        [StoringProperty]
        [ValidateReturnScript(DataType = typeof(string))]
        [LocalizedCategory(nameof(Strings.GROUP_OUTPUT), typeof(Strings))]
        [LocalizedDisplayName(nameof(Properties.WFUploadFile.PROP_SSID_NAME), typeof(Properties.WFUploadFile))]
        public string Ssid
        {
            get
            {
                return ssid;
            }
            set
            {
                ssid = value;
                InvokePropertyChanged(this, "Ssid");
            }
        }

        [StoringProperty]
        [ValidateReturnScript(DataType = typeof(string))]
        [LocalizedCategory(nameof(Strings.GROUP_OUTPUT), typeof(Strings))]
        [LocalizedDisplayName(nameof(Properties.WFUploadFile.PROP_URL_NAME), typeof(Properties.WFUploadFile))]
        public string Url
        {
            get
            {
                return url;
            }
            set
            {
                url = value;
                InvokePropertyChanged(this, "Url");
            }
        }

        /// <summary>
        /// Receives only the Id string of the uploaded file, not the File object, which is why its
        /// DataType is string.
        /// </summary>
        [StoringProperty]
        [ValidateReturnScript(DataType = typeof(string))]
        [LocalizedCategory(nameof(Strings.GROUP_OUTPUT), typeof(Strings))]
        [LocalizedDisplayName(nameof(Properties.WFUploadFile.PROP_VARIABLE_NAME), typeof(Properties.WFUploadFile))]
        public string Variable
        {
            get
            {
                return variable;
            }
            set
            {
                variable = value;
                InvokePropertyChanged(this, "Variable");
            }
        }

        #endregion Properties

        /// <summary>
        /// Initializes a new instance of the <see cref="WFUploadFile"/> class.
        /// </summary>
        public WFUploadFile() : base(null) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="WFUploadFile"/> class.
        /// </summary>
        /// <param name="container">The parent container (standar parent).</param>
        public WFUploadFile(IWFContainer container)
           : base(container)
        {
            // The help text is the element help followed by "name: tooltip" lines for path, parent
            // ID, update flag and output variable, joined with "\n".
            sdkComponentHelp = Properties.WFUploadFile.PROP_HELP + "\n"
                + Properties.WFUploadFile.PROP_PATH_NAME + ": " + Properties.WFUploadFile.PROP_PATH_TOOLTIP + "\n"
                + Strings.PROP_PARENTID_NAME + ": " + Strings.PROP_PARENTID_TOOLTIP + "\n"
                + Properties.WFUploadFile.PROP_UPDATE_NAME + ": " + Properties.WFUploadFile.PROP_UPDATE_TOOLTIP + "\n"
                + Properties.WFUploadFile.PROP_VARIABLE_NAME + ": " + Properties.WFUploadFile.PROP_VARIABLE_TOOLTIP;
            sdkComponentName = Properties.WFUploadFile.PROP_NAME;
            sdkComponentIcon = GoogleDriveInst.CIcon;
            // The relative path is resolved against HELP_URL_ROOT by Uri(Uri, string). Without a
            // trailing slash on the root, its last path segment is replaced.
            sdkComponentHelpUrl = new Uri(new Uri(HELP_URL_ROOT), "g_elements/el_extra/welvalin/els_googledrive/el_uploadfile").ToString();
            // Four entries are registered: FilePath and ParentId as INPUT, Update as OPTION, and
            // Variable as OUTPUT. Each PropName must match a property of this class.
            sdkProperties = new List<LTools.Common.Helpers.WFHelper.PropertiesItem>()
            {
               new LTools.Common.Helpers.WFHelper.PropertiesItem()
               {
                  PropName = "FilePath",
                  PropertyType = LTools.Common.Helpers.WFHelper.PropertiesItem.PropertyTypes.INPUT,
                  EditorType = ScriptEditorTypes.FILE_SELECTOR,
                  DataType = typeof(string),
                  ToolTip = Properties.WFUploadFile.PROP_PATH_TOOLTIP,
                  IsReadOnly = false,
               },
               new LTools.Common.Helpers.WFHelper.PropertiesItem()
               {
                  PropName = "ParentId",
                  PropertyType = LTools.Common.Helpers.WFHelper.PropertiesItem.PropertyTypes.INPUT,
                  EditorType = ScriptEditorTypes.NORMAL,
                  DataType = typeof(string),
                  ToolTip = Strings.PROP_PARENTID_TOOLTIP,
                  IsReadOnly = false,
               },
               new LTools.Common.Helpers.WFHelper.PropertiesItem()
               {
                  PropName = "Update",
                  PropertyType = LTools.Common.Helpers.WFHelper.PropertiesItem.PropertyTypes.OPTION,
                  EditorType = ScriptEditorTypes.NORMAL,
                  DataType = typeof(bool),
                  ToolTip = Properties.WFUploadFile.PROP_UPDATE_TOOLTIP,
                  IsReadOnly = false,
               },
               new LTools.Common.Helpers.WFHelper.PropertiesItem()
               {
                  PropName = "Variable",
                  PropertyType = LTools.Common.Helpers.WFHelper.PropertiesItem.PropertyTypes.OUTPUT,
                  EditorType = ScriptEditorTypes.NORMAL,
                  DataType = typeof(string),
                  ToolTip = Properties.WFUploadFile.PROP_VARIABLE_TOOLTIP,
                  IsReadOnly = false,
               },
            };
            // No defaults are set after InitClass, so Update starts false and the text properties
            // start null.
            InitClass(container);
        }//WFUploadFile

        /// <summary>
        /// It is executed when the activity is run.
        /// </summary>
        /// <param name="sd">The sd.</param>
        /// <returns>The result of the action.</returns>
        public override ExecutionResult SimpleAction(ScriptingData sd)
        {
            //Get properties.
            string filePath = GetPropertyValue<string>(this.FilePath, "FilePath", sd);
            // Both expressions are evaluated before the try block, so errors while resolving them
            // are not turned into a failed ExecutionResult by this method.
            string parentId = GetPropertyValue<string>(this.ParentId, "ParentId", sd);

            //Upload file
            try
            {
                //Get container.
                GoogleDriveInst googleDriveInst = GetContainerOfType<WFGoogleDriveScope>(this.WFContainer)?.GDrive;
                // If no WFGoogleDriveScope is found, googleDriveInst is null and this call throws
                // NullReferenceException, which the catch reports as a failure.
                Google.Apis.Drive.v3.Data.File file = googleDriveInst.UploadFile(filePath, parentId, this.Update);
                // Only file.Id is written to the variable. Reading Id on a null result would throw
                // and fall into the catch.
                LTools.SDK.Helper.WFHelper.SetVariableValue(this.Variable, file.Id, sd);

                //return
                return new ExecutionResult()
                {
                    IsSuccess = true,
                    SuccessMessage = Properties.WFUploadFile.MSG_SUCCESS,
                };
            }
            catch (Exception ex)
            {
                // Any exception from the upload or the variable assignment is returned as a
                // failure carrying ex.Message only.
                return new ExecutionResult()
                {
                    IsSuccess = false,
                    ErrorMessage = ex.Message,
                };
            }
        }//SimpleAction

        /// <summary>
        /// Determines whether this instance can be moved to the specified IWF container.
        /// </summary>
        /// <param name="cont">The cont.</param>
        /// <returns>
        ///   <c>true</c> if this instance can be moved to the specified IWF container; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsAllowedMoveToContainer(LTools.Common.UIElements.IWFContainer cont)
        {
            // True only when a WFGoogleDriveScope is found for the target, because the upload
            // needs that scope's GDrive instance.
            if (GetContainerOfType<WFGoogleDriveScope>(cont) != null) return true;
            return false;
        }//IsAllowedMoveToContainer

        /// <summary>
        /// Produces the control.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <returns>IWFComponent.</returns>
        public override IWFComponent ProduceControl(IWFContainer container)
        {
            // A null result means the drop target has no Drive scope, so one must be created
            // around the element.
            IWFContainer cont = GetContainerOfType<WFGoogleDriveScope>(container);

            if (cont == null)
            {
                // The scope is parented to the requested container and receives a new WFUploadFile
                // built with the scope as its container. The scope is returned, so both are
                // inserted together.
                WFGoogleDriveScope containerActivity = new WFGoogleDriveScope(container);
                containerActivity.AddComponent(new WFUploadFile(containerActivity), null);

                return containerActivity;
            }

            // Inside an existing scope, the element is created directly under the requested
            // container.
            return new WFUploadFile(container);
        }//ProduceControl

        /// <summary>
        /// Validates this instance.
        /// </summary>
        /// <returns>ValidationResult.</returns>
        public override ValidationResult Validate()
        {
            ValidationResult result = new ValidationResult();

            try
            {
                // Only the raw FilePath text is checked for null or empty. Its evaluated value and
                // the file's existence are not checked here.
                if (string.IsNullOrEmpty(this.FilePath)) result.Items.Add(new ValidationResult.ValidationItem() { PropertyName = Properties.WFUploadFile.PROP_PATH_NAME, Error = Properties.WFUploadFile.ERR_NOPATH });
            }
            catch (Exception ex)
            {
                // Unexpected exceptions become a validation item with an empty property name
                // rather than escaping Validate.
                result.Items.Add(new ValidationResult.ValidationItem() { PropertyName = "", Error = ex.Message });
            }

            return result;
        }//Validate
    }//WFUploadFile
}//Cyvevio.WelvaLin.GoogleDrive.Elements
