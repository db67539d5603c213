/*
 * Defines a workflow element that grants a permission on a Google Drive file and stores the
 * resulting Permission object in a workflow variable. The constructor registers help text, icon,
 * help link and a list of nine SDK properties, then starts the element as a user grant with the
 * writer role. At run time SimpleAction resolves the text properties through the scripting data,
 * passes them with the enum and flag settings to the GDrive client of the enclosing
 * WFGoogleDriveScope, and writes the returned permission to the variable named in Variable.
 * ProduceControl and IsAllowedMoveToContainer keep the element inside a scope, and Validate
 * requires only a file id.
 */
using Google.Apis.Drive.v3.Data;
using Serialization = LTools.Common.Model.Serialization;
using Studio = LTools.Common.Model.Studio;
using LTools.Common.Helpers;
using LTools.Common.Model;
using LTools.Common.UIElements;
using LTools.SDK;
using Cyvevio.WelvaLin.GoogleDrive.GoogleApi;
using Cyvevio.WelvaLin.GoogleDrive.Model;
using Cyvevio.WelvaLin.GoogleDrive.Properties;
using Cyvevio.WelvaLin.GoogleDrive.Views;
using System;
using System.Collections.Generic;

namespace Cyvevio.WelvaLin.GoogleDrive.Elements
{
    public class WFShareFile : WFGoogleDriveElementBase<WFShareFileBase>
    {
        /// <summary>
        /// Passes a null container and skips the SDK setup and the default grantee type and role
        /// set in the other constructor.
        /// </summary>
        public WFShareFile() : base(null) { }

        public WFShareFile(IWFContainer container) : base(container)
        {
            #region SDK
            // One help block with the element's own help line followed by a "name: tooltip" line
            // for each of the nine properties, in the same order as sdkProperties.
            sdkComponentHelp = Properties.WFShareFile.PROP_HELP + "\n" +
                Strings.PROP_FILEID_NAME + @": " + Strings.PROP_FILEID_TOOLTIP + "\n" +
                Properties.WFShareFile.PROP_GUARTYPE_NAME + @": " + Properties.WFShareFile.PROP_GUARTYPE_TOOLTIP + "\n" +
                Properties.WFShareFile.PROP_ROLE_NAME + @": " + Properties.WFShareFile.PROP_ROLE_TOOLTIP + "\n" +
                Properties.WFShareFile.PROP_EMAIL_NAME + @": " + Properties.WFShareFile.PROP_EMAIL_TOOLTIP + "\n" +
                Properties.WFShareFile.PROP_DOMAIN_NAME + @": " + Properties.WFShareFile.PROP_DOMAIN_TOOLTIP + "\n" +
                Properties.WFShareFile.PROP_MSG_NAME + @": " + Properties.WFShareFile.PROP_MSG_TOOLTP + "\n" +
                Properties.WFShareFile.PROP_SENDMSG_NAME + @": " + Properties.WFShareFile.PROP_SENDMSG_TOOLTIP + "\n" +
                Properties.WFShareFile.PROP_USEDOMAINACCESS_NAME + @": " + Properties.WFShareFile.PROP_USEDOMAINACCESS_TOOLTIP + "\n" +
                Properties.WFShareFile.PROP_VAR_NAME + @": " + Properties.WFShareFile.PROP_VAR_TOOLTIP;

            sdkComponentName = Properties.WFShareFile.PROP_NAME;
            sdkComponentIcon = GoogleDriveInst.CIcon;
            // Resolved against HELP_URL_ROOT by standard Uri rules, so the root keeps its last
            // segment only when it ends with a slash.
            sdkComponentHelpUrl = new Uri(new Uri(HELP_URL_ROOT), @"g_elements/el_extra/welvalin/els_googledrive/el_sharefile").ToString();

            // GuarType and Role are typed by their enums and SendMsg and UseDomainAccess as bool;
            // Variable is the single Out entry, typed Permission to match the object SimpleAction
            // stores.
            sdkProperties = new List<WFHelper.PropertiesItem>
            {
                {new WFHelper.PropertiesItem{ PropName = nameof(FileId), PropertyType = WFHelper.PropertiesItem.PropertyTypes.Property,
                    EditorType = ScriptEditorTypes.Text, DataType = typeof(string), ToolTip = Strings.PROP_FILEID_TOOLTIP, IsReadOnly = false }},
                {new WFHelper.PropertiesItem{ PropName = nameof(GuarType), PropertyType = WFHelper.PropertiesItem.PropertyTypes.Parameter,
                    EditorType = ScriptEditorTypes.Text, DataType = typeof(GaranteeTypes), ToolTip = Properties.WFShareFile.PROP_GUARTYPE_TOOLTIP, IsReadOnly = false }},
                {new WFHelper.PropertiesItem{ PropName = nameof(Role), PropertyType = WFHelper.PropertiesItem.PropertyTypes.Parameter,
                    EditorType = ScriptEditorTypes.Text, DataType = typeof(Roles), ToolTip = Properties.WFShareFile.PROP_ROLE_TOOLTIP, IsReadOnly = false }},
                {new WFHelper.PropertiesItem{ PropName = nameof(Email), PropertyType = WFHelper.PropertiesItem.PropertyTypes.Property,
                    EditorType = ScriptEditorTypes.Text, DataType = typeof(string), ToolTip = Properties.WFShareFile.PROP_EMAIL_TOOLTIP, IsReadOnly = false }},
                {new WFHelper.PropertiesItem{ PropName = nameof(Domain), PropertyType = WFHelper.PropertiesItem.PropertyTypes.Property,
                    EditorType = ScriptEditorTypes.Text, DataType = typeof(string), ToolTip = Properties.WFShareFile.PROP_DOMAIN_TOOLTIP, IsReadOnly = false }},
                {new WFHelper.PropertiesItem{ PropName = nameof(Msg), PropertyType = WFHelper.PropertiesItem.PropertyTypes.Property,
                    EditorType = ScriptEditorTypes.Text, DataType = typeof(string), ToolTip = Properties.WFShareFile.PROP_MSG_TOOLTP, IsReadOnly = false }},
                {new WFHelper.PropertiesItem{ PropName = nameof(SendMsg), PropertyType = WFHelper.PropertiesItem.PropertyTypes.Parameter,
                    EditorType = ScriptEditorTypes.Text, DataType = typeof(bool), ToolTip = Properties.WFShareFile.PROP_SENDMSG_TOOLTIP, IsReadOnly = false }},
                {new WFHelper.PropertiesItem{ PropName = nameof(UseDomainAccess), PropertyType = WFHelper.PropertiesItem.PropertyTypes.Parameter,
                    EditorType = ScriptEditorTypes.Text, DataType = typeof(bool), ToolTip = Properties.WFShareFile.PROP_USEDOMAINACCESS_TOOLTIP, IsReadOnly = false }},
                {new WFHelper.PropertiesItem{ PropName = nameof(Variable), PropertyType = WFHelper.PropertiesItem.PropertyTypes.Out,
                    EditorType = ScriptEditorTypes.Text, DataType = typeof(Permission), ToolTip = Properties.WFShareFile.PROP_VAR_TOOLTIP, IsReadOnly = false }}
            };
            #endregion

            InitClass(container);
            // The defaults are applied after InitClass, so every element made through this
            // constructor starts as a user grant with writer role until the user changes them.
            GuarType = GaranteeTypes.user;
            Role = Roles.writer;
        }

        #region Custom properties
        string fileId;
        [Serialization.StoringProperty]
        [Studio.ValidateReturnScript(DataType = typeof(string))]
        [LocalizedCategory("GROUP_SEQUENCE", typeof(Strings))]
        [LocalizedDisplayName("PROP_FILEID_NAME", typeof(Strings))]
        public string FileId { get => fileId; set { fileId = value; InvokePropertyChanged(this, nameof(FileId)); } }

        /// <summary>
        /// The member name of this value, not its number, is what reaches ShareFile.
        /// </summary>
        GaranteeTypes guarType;
        [Serialization.StoringProperty]
        [LocalizedCategory("GROUP_SEQUENCE", typeof(Strings))]
        [LocalizedDisplayName("PROP_GUARTYPE_NAME", typeof(Properties.WFShareFile))]
        public GaranteeTypes GuarType { get => guarType; set { guarType = value; InvokePropertyChanged(this, nameof(GuarType)); } }

        /// <summary>
        /// Sent to ShareFile as its member name, the same way as GuarType.
        /// </summary>
        Roles role;
        [Serialization.StoringProperty]
        [LocalizedCategory("GROUP_SEQUENCE", typeof(Strings))]
        [LocalizedDisplayName("PROP_ROLE_NAME", typeof(Properties.WFShareFile))]
        public Roles Role { get => role; set { role = value; InvokePropertyChanged(this, nameof(Role)); } }

        /// <summary>
        /// Email and Domain are both stored and resolved independently; neither is required by
        /// Validate.
        /// </summary>
        string email;
        [Serialization.StoringProperty]
        [Studio.ValidateReturnScript(DataType = typeof(string))]
        [LocalizedCategory("GROUP_SEQUENCE", typeof(Strings))]
        [LocalizedDisplayName("PROP_EMAIL_NAME", typeof(Properties.WFShareFile))]
        public string Email { get => email; set { email = value; InvokePropertyChanged(this, nameof(Email)); } }

        string domain;
        [Serialization.StoringProperty]
        [Studio.ValidateReturnScript(DataType = typeof(string))]
        [LocalizedCategory("GROUP_SEQUENCE", typeof(Strings))]
        [LocalizedDisplayName("PROP_DOMAIN_NAME", typeof(Properties.WFShareFile))]
        public string Domain { get => domain; set { domain = value; InvokePropertyChanged(this, nameof(Domain)); } }

        string msg;
        [Serialization.StoringProperty]
        [Studio.ValidateReturnScript(DataType = typeof(string))]
        [LocalizedCategory("GROUP_MISC", typeof(Strings))]
        [LocalizedDisplayName("PROP_MSG_NAME", typeof(Properties.WFShareFile))]
        public string Msg { get => msg; set { msg = value; InvokePropertyChanged(this, nameof(Msg)); } }

        /// <summary>
        /// SendMsg and UseDomainAccess are plain flags passed to ShareFile as stored, without going
        /// through the scripting data.
        /// </summary>
        bool sendMsg;
        [Serialization.StoringProperty]
        [LocalizedCategory("GROUP_MISC", typeof(Strings))]
        [LocalizedDisplayName("PROP_SENDMSG_NAME", typeof(Properties.WFShareFile))]
        public bool SendMsg { get => sendMsg; set { sendMsg = value; InvokePropertyChanged(this, nameof(SendMsg)); } }

        bool useDomainAccess;
        [Serialization.StoringProperty]
        [LocalizedCategory("GROUP_MISC", typeof(Strings))]
        [LocalizedDisplayName("PROP_USEDOMAINACCESS_NAME", typeof(Properties.WFShareFile))]
        public bool UseDomainAccess { get => useDomainAccess; set { useDomainAccess = value; InvokePropertyChanged(this, nameof(UseDomainAccess)); } }

        /// <summary>
        /// Holds the name of the workflow variable to fill, not the permission itself; SimpleAction
        /// writes the returned Permission to that variable.
        /// </summary>
        string variable;
        [Serialization.StoringProperty]
        [Studio.ValidateReturnScript(DataType = typeof(Permission))]
        [LocalizedCategory("GROUP_OUTPUT", typeof(Strings))]
        [LocalizedDisplayName("PROP_VAR_NAME", typeof(Properties.WFShareFile))]
        public string Variable { get => variable; set { variable = value; InvokePropertyChanged(this, nameof(Variable)); } }
        #endregion

        public override ExecutionResult SimpleAction(ScriptingData sd)
        {
            // Only these four text properties are resolved through the scripting data; GuarType,
            // Role, SendMsg and UseDomainAccess are read as stored.
            var fid = GetPropertyValue<string>(FileId, nameof(FileId), sd);
            var domain = GetPropertyValue<string>(Domain, nameof(Domain), sd);
            var email = GetPropertyValue<string>(Email, nameof(Email), sd);
            var msg = GetPropertyValue<string>(Msg, nameof(Msg), sd);
            //--action
            try
            {
                // With no enclosing scope gd is null and the ShareFile call throws, which the
                // catch turns into a failed result.
                var gd = GetContainerOfType<WFGoogleDriveScope>(WFContainer)?.GDrive;
                // Enums cross as their member names, for example Role set to Roles.writer sends
                // "writer"; email and domain are both passed whatever UseDomainAccess holds.
                var permission = gd.ShareFile(fid, GuarType.ToString(), Role.ToString(), email, domain, msg, SendMsg, UseDomainAccess);
                // Runs only after ShareFile has returned, so when the share throws the output
                // variable is left untouched.
                LTools.SDK.Helper.WFHelper.SetVariableValue(Variable, permission, sd);

                return new ExecutionResult() { IsSuccess = true, SuccessMessage = Properties.WFShareFile.MSG_SUCCESS };
            }
            catch (Exception ex)
            {
                // Any exception from the lookup, the share or setting the variable becomes a
                // failed result with its message.
                return new ExecutionResult() { IsSuccess = false, ErrorMessage = ex.Message };
            }
        }

        public override bool IsAllowedMoveToContainer(IWFContainer cont)
        {
            // The element may be placed only where a WFGoogleDriveScope can be found from the
            // target container.
            if (GetContainerOfType<WFGoogleDriveScope>(cont) != null)
                return true;

            return false;
        }

        public override IWFComponent ProduceControl(IWFContainer container)
        {
            //create container
            if (GetContainerOfType<WFGoogleDriveScope>(container) == null)
            {
                // Outside any scope the element is wrapped: a new scope is created in the target
                // container, a new WFShareFile is added to it, and the scope is returned for
                // insertion.
                var cont = new WFGoogleDriveScope(container);
                cont.AddComponent(new WFShareFile(cont), null);
                return cont;
            }

            return new WFShareFile(container);
        }

        public override ValidationResult Validate()
        {
            var res = new ValidationResult();
            try
            {
                // Only the stored FileId text is checked; an empty Email, Domain or Variable
                // produces no item.
                if (string.IsNullOrEmpty(FileId))
                    res.Items.Add(new ValidationResult.ValidationItem { PropertyName = Strings.PROP_FILEID_NAME, Error = Strings.ERR_NOFILEID });
            }
            catch (Exception ex)
            {
                // An exception during the check becomes a single item with an empty property name.
                res.Items.Add(new ValidationResult.ValidationItem { PropertyName = "", Error = ex.Message });
            }
            return res;
        }
    }
}
