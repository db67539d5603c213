/*
 * Defines a workflow element that changes an existing permission on a Drive file through the
 * GoogleDriveInst held by an enclosing WFGoogleDriveScope. Its text properties store script
 * expressions, while Role and the boolean flags hold fixed values. The constructor registers all
 * of them with the editor in sdkProperties, together with help text, name, icon and help link. At
 * run time SimpleAction evaluates the expressions against the ScriptingData and passes them, with
 * the role and flags, to UpdateFilePermissions. It then writes the returned Permission into the
 * output variable. ProduceControl and IsAllowedMoveToContainer keep the element inside a
 * WFGoogleDriveScope, and Validate reports an empty file ID.
 */
using LTools.Common.Helpers;
using LTools.Common.Model;
using LTools.Common.Model.Serialization;
using LTools.Common.Model.Studio;
using LTools.Common.UIElements;
using LTools.SDK;
using LTools.SDK.Helper;
using Cyvevio.WelvaLin.GoogleDrive.GoogleApi;
using Cyvevio.WelvaLin.GoogleDrive.Model;
using Cyvevio.WelvaLin.GoogleDrive.Properties;
using Cyvevio.WelvaLin.GoogleDrive.Views;
using System;
using System.Collections.Generic;

namespace Cyvevio.WelvaLin.GoogleDrive.Elements
{
    /// <summary>
    /// Class WFUpdateFilePermissions.
    /// </summary>
    public class WFUpdateFilePermissions : WFGoogleDriveElementBase<WFUpdateFilePermissionsBase>
    {
        #region Properties

        /// <summary>
        /// Backing fields for the properties below. The string fields hold script expressions that
        /// SimpleAction resolves through GetPropertyValue. Role and the three booleans are read
        /// directly at run time and are never evaluated as scripts.
        /// </summary>
        private string fileId;
        private string permissionId;
        private Roles role;
        private string domain;
        private string expTime;
        private bool remExpTIme;
        private bool useDomainAccess;
        private bool teamDrive;
        private string variable;

        [StoringProperty]
        [ValidateReturnScript(DataType = typeof(string))]
        [LocalizedCategory(nameof(Strings.GROUP_SEQUENCE), typeof(Strings))]
        [LocalizedDisplayName(nameof(Strings.PROP_FILEID_NAME), typeof(Strings))]
        public string FileId
        {
            get
            {
                return fileId;
            }
            set
            {
                fileId = value;
                // The property name is passed as a string literal that the compiler does not
                // check, so renaming a property means updating this literal and the matching
                // PropName entry in the constructor as well.
                InvokePropertyChanged(this, "FileId");
            }
        }

        [StoringProperty]
        [ValidateReturnScript(DataType = typeof(string))]
        [LocalizedCategory(nameof(Strings.GROUP_SEQUENCE), typeof(Strings))]
        [LocalizedDisplayName(nameof(Strings.PROP_PERMISSIONID_NAME), typeof(Strings))]
        public string PermissionId
        {
            get
            {
                return permissionId;
            }
            set
            {
                permissionId = value;
                InvokePropertyChanged(this, "PermissionId");
            }
        }

        [StoringProperty]
        [LocalizedCategory(nameof(Strings.GROUP_SEQUENCE), typeof(Strings))]
        [LocalizedDisplayName(nameof(Properties.WFShareFile.PROP_ROLE_NAME), typeof(Properties.WFShareFile))]
        public Roles Role
        {
            get
            {
                return role;
            }
            set
            {
                role = value;
                InvokePropertyChanged(this, "Role");
            }
        }

        [StoringProperty]
        [ValidateReturnScript(DataType = typeof(string))]
        [LocalizedCategory(nameof(Strings.GROUP_SEQUENCE), typeof(Strings))]
        [LocalizedDisplayName(nameof(Properties.WFShareFile.PROP_DOMAIN_NAME), typeof(Properties.WFShareFile))]
        public string Domain
        {
            get
            {
                return domain;
            }
            set
            {
                domain = value;
                InvokePropertyChanged(this, "Domain");
            }
        }

        /// <summary>
        /// Stored as expression text, but ValidateReturnScript expects it to evaluate to DateTime?.
        /// SimpleAction converts the evaluated result with an as cast, so a non-date result becomes
        /// null.
        /// </summary>
        [StoringProperty]
        [ValidateReturnScript(DataType = typeof(DateTime?))]
        [LocalizedCategory(nameof(Strings.GROUP_SEQUENCE), typeof(Strings))]
        [LocalizedDisplayName(nameof(Properties.WFUpdateFilePermissions.PROP_EXPTIME_NAME), typeof(Properties.WFUpdateFilePermissions))]
        public string ExpTime
        {
            get
            {
                return expTime;
            }
            set
            {
                expTime = value;
                InvokePropertyChanged(this, "ExpTime");
            }
        }

        /// <summary>
        /// Passed unchanged to UpdateFilePermissions next to the evaluated expiration time. It is a
        /// plain bool, not an expression.
        /// </summary>
        [StoringProperty]
        [LocalizedCategory(nameof(Strings.GROUP_MISC), typeof(Strings))]
        [LocalizedDisplayName(nameof(Properties.WFUpdateFilePermissions.PROP_REMEXPTIME_NAME), typeof(Properties.WFUpdateFilePermissions))]
        public bool RemExpTime
        {
            get
            {
                return remExpTIme;
            }
            set
            {
                remExpTIme = value;
                InvokePropertyChanged(this, "RemExpTime");
            }
        }

        [StoringProperty]
        [LocalizedCategory(nameof(Strings.GROUP_MISC), typeof(Strings))]
        [LocalizedDisplayName(nameof(Properties.WFShareFile.PROP_USEDOMAINACCESS_NAME), typeof(Properties.WFShareFile))]
        public bool UseDomainAccess
        {
            get
            {
                return useDomainAccess;
            }
            set
            {
                useDomainAccess = value;
                InvokePropertyChanged(this, "UseDomainAccess");
            }
        }

        [StoringProperty]
        [LocalizedCategory(nameof(Strings.GROUP_MISC), typeof(Strings))]
        [LocalizedDisplayName(nameof(Strings.PROP_TEAMDRIVES_NAME), typeof(Strings))]
        public bool TeamDrive
        {
            get
            {
                return teamDrive;
            }
            set
            {
                teamDrive = value;
                InvokePropertyChanged(this, "TeamDrive");
            }
        }

        /// <summary>
        /// Holds the name of the variable that receives the Permission object returned by
        /// UpdateFilePermissions. Its DataType is therefore Permission rather than string.
        /// </summary>
        [StoringProperty]
        [ValidateReturnScript(DataType = typeof(Google.Apis.Drive.v3.Data.Permission))]
        [LocalizedCategory(nameof(Strings.GROUP_OUTPUT), typeof(Strings))]
        [LocalizedDisplayName(nameof(Properties.WFShareFile.PROP_VAR_NAME), typeof(Properties.WFShareFile))]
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
        /// Initializes a new instance of the <see cref="WFUpdateFilePermissions"/> class.
        /// </summary>
        public WFUpdateFilePermissions() : base(null) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="WFUpdateFilePermissions"/> class.
        /// </summary>
        /// <param name="container">The parent container (standar parent).</param>
        public WFUpdateFilePermissions(IWFContainer container)
           : base(container)
        {
            // The help text is the element help followed by one "name: tooltip" line per described
            // property, joined with "\n". The last entry has no trailing newline.
            sdkComponentHelp = Properties.WFUpdateFilePermissions.PROP_HELP + "\n"
                + Strings.PROP_FILEID_NAME + ": " + Strings.PROP_FILEID_TOOLTIP + "\n"
                + Properties.WFShareFile.PROP_ROLE_NAME + ": " + Properties.WFShareFile.PROP_ROLE_TOOLTIP + "\n"
                + Properties.WFShareFile.PROP_DOMAIN_NAME + ": " + Properties.WFShareFile.PROP_DOMAIN_TOOLTIP + "\n"
                + Properties.WFUpdateFilePermissions.PROP_EXPTIME_NAME + ": " + Properties.WFUpdateFilePermissions.PROP_EXPTIME_TOOLTIP + "\n"
                + Properties.WFUpdateFilePermissions.PROP_REMEXPTIME_NAME + ": " + Properties.WFUpdateFilePermissions.PROP_REMEXPTIME_TOOLTIP + "\n"
                + Properties.WFShareFile.PROP_USEDOMAINACCESS_NAME + ": " + Properties.WFShareFile.PROP_USEDOMAINACCESS_TOOLTIP + "\n"
                + Strings.PROP_TEAMDRIVES_NAME + ": " + Strings.PROP_TEAMDRIVES_TOOLTIP + "\n"
                + Properties.WFShareFile.PROP_VAR_NAME + ": " + Properties.WFShareFile.PROP_VAR_TOOLTIP;
            sdkComponentName = Properties.WFUpdateFilePermissions.PROP_NAME;
            sdkComponentIcon = GoogleDriveInst.CIcon;
            // The relative path is resolved against HELP_URL_ROOT using the Uri(Uri, string)
            // rules. If the root does not end with a slash, its last path segment is replaced
            // rather than extended.
            sdkComponentHelpUrl = new Uri(new Uri(HELP_URL_ROOT), "g_elements/el_extra/welvalin/els_googledrive/el_updatefilepermissions").ToString();
            // Each PropName must match a property of this class. INPUT marks the expression
            // properties, OPTION marks Role and the flags, and OUTPUT marks Variable. The DataType
            // values mirror the ValidateReturnScript types on the properties.
            sdkProperties = new List<LTools.Common.Helpers.WFHelper.PropertiesItem>()
            {
               new LTools.Common.Helpers.WFHelper.PropertiesItem()
               {
                  PropName = "FileId",
                  PropertyType = LTools.Common.Helpers.WFHelper.PropertiesItem.PropertyTypes.INPUT,
                  EditorType = ScriptEditorTypes.NORMAL,
                  DataType = typeof(string),
                  ToolTip = Strings.PROP_FILEID_TOOLTIP,
                  IsReadOnly = false,
               },
               new LTools.Common.Helpers.WFHelper.PropertiesItem()
               {
                  PropName = "PermissionId",
                  PropertyType = LTools.Common.Helpers.WFHelper.PropertiesItem.PropertyTypes.INPUT,
                  EditorType = ScriptEditorTypes.NORMAL,
                  DataType = typeof(string),
                  ToolTip = Strings.PROP_PERMISSIONID_TOOLTIP,
                  IsReadOnly = false,
               },
               new LTools.Common.Helpers.WFHelper.PropertiesItem()
               {
                  PropName = "Role",
                  PropertyType = LTools.Common.Helpers.WFHelper.PropertiesItem.PropertyTypes.OPTION,
                  EditorType = ScriptEditorTypes.NORMAL,
                  DataType = typeof(Roles),
                  ToolTip = Properties.WFShareFile.PROP_ROLE_TOOLTIP,
                  IsReadOnly = false,
               },
               new LTools.Common.Helpers.WFHelper.PropertiesItem()
               {
                  PropName = "Domain",
                  PropertyType = LTools.Common.Helpers.WFHelper.PropertiesItem.PropertyTypes.INPUT,
                  EditorType = ScriptEditorTypes.NORMAL,
                  DataType = typeof(string),
                  ToolTip = Properties.WFShareFile.PROP_DOMAIN_TOOLTIP,
                  IsReadOnly = false,
               },
               new LTools.Common.Helpers.WFHelper.PropertiesItem()
               {
                  PropName = "ExpTime",
                  PropertyType = LTools.Common.Helpers.WFHelper.PropertiesItem.PropertyTypes.INPUT,
                  EditorType = ScriptEditorTypes.NORMAL,
                  DataType = typeof(DateTime?),
                  ToolTip = Properties.WFUpdateFilePermissions.PROP_EXPTIME_TOOLTIP,
                  IsReadOnly = false,
               },
               new LTools.Common.Helpers.WFHelper.PropertiesItem()
               {
                  PropName = "RemExpTime",
                  PropertyType = LTools.Common.Helpers.WFHelper.PropertiesItem.PropertyTypes.OPTION,
                  EditorType = ScriptEditorTypes.NORMAL,
                  DataType = typeof(bool),
                  ToolTip = Properties.WFUpdateFilePermissions.PROP_REMEXPTIME_TOOLTIP,
                  IsReadOnly = false,
               },
               new LTools.Common.Helpers.WFHelper.PropertiesItem()
               {
                  PropName = "UseDomainAccess",
                  PropertyType = LTools.Common.Helpers.WFHelper.PropertiesItem.PropertyTypes.OPTION,
                  EditorType = ScriptEditorTypes.NORMAL,
                  DataType = typeof(bool),
                  ToolTip = Properties.WFShareFile.PROP_USEDOMAINACCESS_TOOLTIP,
                  IsReadOnly = false,
               },
               new LTools.Common.Helpers.WFHelper.PropertiesItem()
               {
                  PropName = "TeamDrive",
                  PropertyType = LTools.Common.Helpers.WFHelper.PropertiesItem.PropertyTypes.OPTION,
                  EditorType = ScriptEditorTypes.NORMAL,
                  DataType = typeof(bool),
                  ToolTip = Strings.PROP_TEAMDRIVES_TOOLTIP,
                  IsReadOnly = false,
               },
               new LTools.Common.Helpers.WFHelper.PropertiesItem()
               {
                  PropName = "Variable",
                  PropertyType = LTools.Common.Helpers.WFHelper.PropertiesItem.PropertyTypes.OUTPUT,
                  EditorType = ScriptEditorTypes.NORMAL,
                  DataType = typeof(Google.Apis.Drive.v3.Data.Permission),
                  ToolTip = Properties.WFShareFile.PROP_VAR_TOOLTIP,
                  IsReadOnly = false,
               },
            };
            // InitClass is called only after the sdk fields are filled in. Role is then set to
            // writer, so instances built with the parameterless constructor skip this step and
            // keep the zero value of Roles.
            InitClass(container);

            //set default values
            this.Role = Roles.writer;
        }

        /// <summary>
        /// It is executed when the activity is run.
        /// </summary>
        /// <param name="sd">The sd.</param>
        /// <returns>The result of the action.</returns>
        public override ExecutionResult SimpleAction(ScriptingData sd)
        {
            //Get properties.
            string fileId = GetPropertyValue<string>(this.FileId, "FileId", sd);
            // Like FileId, these are evaluated before the try block, so an exception raised while
            // resolving them leaves SimpleAction instead of becoming a failed ExecutionResult.
            string permissionId = GetPropertyValue<string>(this.PermissionId, "PermissionId", sd);
            string domain = GetPropertyValue<string>(this.Domain, "Domain", sd);
            // The non-generic overload returns an object. The as cast yields null whenever that
            // object is not a DateTime, so a non-date result reaches UpdateFilePermissions as null
            // instead of raising an error here.
            DateTime? expTime = GetPropertyValue(this.ExpTime, "ExpTime", sd) as DateTime?;

            //Update file permissions
            try
            {
                //Get container.
                GoogleDriveInst googleDriveInst = GetContainerOfType<WFGoogleDriveScope>(this.WFContainer)?.GDrive;
                // Role.ToString() sends the enum member name; for example, Roles.writer becomes
                // "writer". If no WFGoogleDriveScope is found, the ?. leaves googleDriveInst null,
                // this call throws NullReferenceException, and the catch returns that as a failed
                // result.
                Google.Apis.Drive.v3.Data.Permission perm = googleDriveInst.UpdateFilePermissions(fileId, permissionId, this.Role.ToString(), domain, this.UseDomainAccess, expTime, this.RemExpTime, this.TeamDrive);
                // The whole Permission object is stored, matching the DataType declared for
                // Variable.
                LTools.SDK.Helper.WFHelper.SetVariableValue(this.Variable, perm, sd);

                //return
                return new ExecutionResult()
                {
                    IsSuccess = true,
                    SuccessMessage = Properties.WFUpdateFilePermissions.MSG_SUCCESS,
                };
            }
            catch (Exception ex)
            {
                // Failures from the scope lookup, the API call or the variable assignment all end
                // here, and only ex.Message is reported to the caller.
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
            // Moving is allowed only when GetContainerOfType finds a WFGoogleDriveScope for the
            // target, because SimpleAction obtains its GoogleDriveInst from that scope.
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
            // A non-null result means the target already has a Drive scope, so the element can be
            // placed there directly.
            IWFContainer cont = GetContainerOfType<WFGoogleDriveScope>(container);

            if (cont == null)
            {
                // The new scope is created with the requested container as its parent. The element
                // is built with the scope as its own container and added to it, then the scope is
                // returned in its place, so placing the element outside a scope inserts scope and
                // element together.
                WFGoogleDriveScope containerActivity = new WFGoogleDriveScope(container);
                containerActivity.AddComponent(new WFUpdateFilePermissions(containerActivity), null);

                return containerActivity;
            }

            // Inside an existing scope, the element is created directly under the requested
            // container.
            return new WFUpdateFilePermissions(container);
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
                // Only FileId is checked, and the raw expression text is tested rather than its
                // evaluated value. An expression that evaluates to an empty string therefore
                // passes validation.
                if (string.IsNullOrEmpty(this.FileId)) result.Items.Add(new ValidationResult.ValidationItem() { PropertyName = Strings.PROP_FILEID_NAME, Error = Strings.ERR_NOFILEID });
            }
            catch (Exception ex)
            {
                // An unexpected exception becomes a validation item with an empty property name
                // instead of propagating.
                result.Items.Add(new ValidationResult.ValidationItem() { PropertyName = "", Error = ex.Message });
            }

            return result;
        }//Validate
    }//WFUpdateFilePermissions
}//Cyvevio.WelvaLin.GoogleDrive.Elements
