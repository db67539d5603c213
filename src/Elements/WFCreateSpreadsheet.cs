/*
 * Creates a Google spreadsheet through the Drive connection of an enclosing WFGoogleDriveScope and
 * writes the new file's Id into a workflow variable. The designer edits three stored string
 * properties. The container-taking constructor wires them to editors, help text and a help link
 * before InitClass runs. At run time SimpleAction resolves DocName and ParentId, calls
 * CreateSpreadsheet on the scope's GoogleDriveInst, and reports either success or the exception
 * message. ProduceControl and IsAllowedMoveToContainer keep the element inside a scope, and
 * Validate only demands a document name.
 */
using System;
using System.Collections.Generic;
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
    public class WFCreateSpreadsheet : WFGoogleDriveElementBase<WFCreateSpreadsheetBase>
    {
        private string docName;
        private string parentId;
        private string variable;

        [StoringProperty]
        [LocalizedCategory("GROUP_SEQUENCE", typeof(Strings))]
        [LocalizedDisplayName("PROP_DOCNAME_NAME", typeof(Properties.WFCreateSpreadsheet))]
        public string DocName
        {
            get => docName;
            set
            {
                docName = value;
                InvokePropertyChanged(this, nameof(DocName));
            }
        }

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

        [StoringProperty]
        [ValidateReturnScript(DataType = typeof(string))]
        [LocalizedCategory("GROUP_OUTPUT", typeof(Strings))]
        [LocalizedDisplayName("PROP_VARIABLE_NAME", typeof(Properties.WFCreateSpreadsheet))]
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
        /// Sets no help text, property list or help link and skips InitClass; only the container
        /// constructor performs that setup.
        /// </summary>
        public WFCreateSpreadsheet() : base(null)
        {
        }

        public WFCreateSpreadsheet(IWFContainer container) : base(container)
        {
            // The help text is the element's help line followed by one "name: tooltip" line each
            // for DocName, ParentId and Variable, four lines joined with "\n".
            sdkComponentHelp = Properties.WFCreateSpreadsheet.PROP_HELP + "\n"
                                             + Properties.WFCreateSpreadsheet.PROP_DOCNAME_NAME + ": " + Properties.WFCreateSpreadsheet.PROP_DOCNAME_TOOLTIP + "\n"
                                             + Properties.Strings.PROP_PARENTID_NAME + ": " + Properties.Strings.PROP_PARENTID_TOOLTIP + "\n"
                                             + Properties.WFCreateSpreadsheet.PROP_VARIABLE_NAME + ": " + Properties.WFCreateSpreadsheet.PROP_VARIABLE_TOOLTIP;
            sdkComponentName = Properties.WFCreateSpreadsheet.PROP_NAME;
            sdkComponentIcon = GoogleDriveInst.CIcon;
            // Uri resolves the relative path against HELP_URL_ROOT; if that root lacks a trailing
            // slash, its last path segment is replaced instead of kept.
            sdkComponentHelpUrl = new Uri(new Uri(HELP_URL_ROOT), "g_elements/el_extra/welvalin/els_googledrive/el_createspreadsheet").ToString();
            // Each entry binds a property by nameof to an editor kind. Variable uses the Variable
            // editor because it names where the result goes.
            sdkProperties = new List<WFHelper.PropertiesItem>
            {
                new()
                { // no tab + no group specified
                    PropName = nameof(DocName),
                    PropertyType = WFHelper.PropertiesItem.PropertyTypes.Textbox,
                    EditorType = ScriptEditorTypes.Text,
                    DataType = typeof(string),
                    ToolTip = Properties.WFCreateSpreadsheet.PROP_DOCNAME_TOOLTIP,
                    IsReadOnly = false
                },
                new()
                {
                    PropName = nameof(ParentId),
                    PropertyType = WFHelper.PropertiesItem.PropertyTypes.Textbox,
                    EditorType = ScriptEditorTypes.Text,
                    DataType = typeof(string),
                    ToolTip = Strings.PROP_PARENTID_TOOLTIP,
                    IsReadOnly = false
                },
                new()
                {
                    PropName = nameof(Variable),
                    PropertyType = WFHelper.PropertiesItem.PropertyTypes.Variable,
                    EditorType = ScriptEditorTypes.Text,
                    DataType = typeof(string),
                    ToolTip = Properties.WFCreateSpreadsheet.PROP_VARIABLE_TOOLTIP,
                    IsReadOnly = false
                }
            };

            InitClass(container);
        }
        public override ExecutionResult SimpleAction(ScriptingData sd)
        {
            // Both values are resolved before the try block, so an exception while resolving them
            // leaves SimpleAction instead of becoming a failed ExecutionResult.
            string docNameResolve = GetPropertyValue<string>(DocName, nameof(DocName), sd);
            string parentIdResolve = GetPropertyValue<string>(ParentId, nameof(ParentId), sd);
            try
            {
                // The null-conditional gives null when no WFGoogleDriveScope is found; the next
                // call then throws, and the catch reports that as a failed result.
                GoogleDriveInst driveInst = GetContainerOfType<WFGoogleDriveScope>(this.WFContainer)?.GDrive;
                var file = driveInst.CreateSpreadsheet(docNameResolve, parentIdResolve);
                // Only the created file's Id is stored, so the variable receives a string.
                LTools.SDK.Helper.WFHelper.SetVariableValue(Variable, file.Id, sd);
                ExecutionResult res = new ExecutionResult {IsSuccess = true, SuccessMessage = Properties.WFCreateSpreadsheet.MSG_SUCCESS};
                return res;
            }
            catch (Exception e)
            {
                // The exception message becomes the error text unchanged, whether the Drive call
                // or the variable write failed.
                var res = new ExecutionResult { IsSuccess = false, ErrorMessage = e.Message };
                return res;
            }
        }
        /// <summary>
        /// True only when GetContainerOfType finds a WFGoogleDriveScope for the target container.
        /// </summary>
        public override bool IsAllowedMoveToContainer(IWFContainer cont)
        {
            if (GetContainerOfType<WFGoogleDriveScope>(cont) != null)
                return true;

            return false;
        }
        public override IWFComponent ProduceControl(IWFContainer container)
        {
            // Outside a scope, a new WFGoogleDriveScope is built on the given container with a
            // fresh element added to it, and the scope is returned; inside one, only the bare
            // element is returned.
            if(GetContainerOfType<WFGoogleDriveScope>(container) == null)
            {
                var wfContainer = new WFGoogleDriveScope(container);
                wfContainer.AddComponent(new WFCreateSpreadsheet(wfContainer), null);
                return wfContainer;
            }
            else return new WFCreateSpreadsheet(container);
        }

        public override ValidationResult Validate()
        {
            ValidationResult res = new ValidationResult();
            try
            {
                // Null and empty both fail. ParentId and Variable are not checked, so an empty
                // parent id reaches CreateSpreadsheet as is.
                if (string.IsNullOrEmpty(DocName))
                    res.Items.Add(new ValidationResult.ValidationItem { PropertyName = Properties.WFCreateSpreadsheet.PROP_DOCNAME_NAME, Error = Properties.WFCreateSpreadsheet.ERR_NODOCNAME});
            }
            catch (Exception e)
            {
                // An unexpected exception becomes an item with an empty property name rather than
                // escaping Validate.
                res.Items.Add(new ValidationResult.ValidationItem { PropertyName = "", Error = e.Message });
            }
            return res;
        }
    }
}
