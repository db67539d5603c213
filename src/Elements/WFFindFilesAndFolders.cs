/*
 * Builds a workflow element that searches Google Drive with a query and stores the matches in
 * workflow variables. The constructor that takes a container builds the help text and the editor
 * entries for Query, Max, TeamDrive and the two outputs. It then calls InitClass and sets defaults
 * of "10" and a sample name query. SimpleAction evaluates Query and Max and calls
 * FindFilesAndFolders on the drive object of the enclosing WFGoogleDriveScope. It writes the whole
 * list into Variable and its first entry into Vfirst, or returns the exception message on failure.
 * ProduceControl, IsAllowedMoveToContainer and Validate keep the element inside a scope and
 * require a non-empty query.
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
using System.Linq;
using Strings = Cyvevio.WelvaLin.GoogleDrive.Properties.Strings;
using WFHelper = LTools.Common.Helpers.WFHelper;

namespace Cyvevio.WelvaLin.GoogleDrive.Elements
{
    public class WFFindFilesAndFolders : Views.WFGoogleDriveElementBase<Views.WFFindFilesAndFoldersBase>
    {
        #region Properties
        /// <summary>
        /// Holds the expression text for the search query, which is evaluated as a string in
        /// SimpleAction. Validate rejects it when null or empty.
        /// </summary>
        [StoringProperty]
        [ValidateReturnScript(DataType = typeof(string))]
        [LocalizedCategory("GROUP_SEQUENCE", typeof(Strings))]
        [LocalizedDisplayName(nameof(Properties.WFFindFilesAndFolders.PROP_QUERY_NAME), typeof(Properties.WFFindFilesAndFolders))]
        public string Query
        {
            get => query;
            set
            {
                query = value;
                InvokePropertyChanged();
            }
        }
        private string query;

        /// <summary>
        /// Stored as text even though its editor entry declares int?. SimpleAction evaluates it and
        /// uses the result only when it is an int.
        /// </summary>
        [StoringProperty]
        [LocalizedCategory("GROUP_SEQUENCE", typeof(Strings))]
        [LocalizedDisplayName(nameof(Properties.WFFindFilesAndFolders.PROP_MAX_NAME), typeof(Properties.WFFindFilesAndFolders))]
        public string Max
        {
            get => max;
            set
            {
                max = value;
                InvokePropertyChanged();
            }
        }
        private string max;

        /// <summary>
        /// Passed as a plain bool, without evaluation, as the third argument of
        /// FindFilesAndFolders.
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
        /// Names the variable that receives the full result list. File here is
        /// Google.Apis.Drive.v3.Data.File, since System.IO is not imported.
        /// </summary>
        [StoringProperty]
        [ValidateReturnScript(DataType = typeof(List<File>))]
        [LocalizedCategory("GROUP_OUTPUT", typeof(Strings))]
        [LocalizedDisplayName(nameof(Properties.WFFindFilesAndFolders.PROP_VARIABLE_NAME), typeof(Properties.WFFindFilesAndFolders))]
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

        /// <summary>
        /// Names the variable that receives only the first match, or null when the search returns
        /// nothing.
        /// </summary>
        [StoringProperty]
        [ValidateReturnScript(DataType = typeof(File))]
        [LocalizedCategory("GROUP_OUTPUT", typeof(Strings))]
        [LocalizedDisplayName(nameof(Properties.WFFindFilesAndFolders.PROP_FIRSTV_NAME), typeof(Properties.WFFindFilesAndFolders))]
        public string Vfirst
        {
            get => vfirst;
            set
            {
                vfirst = value;
                InvokePropertyChanged();
            }
        }
        private string vfirst;



        #endregion

        /// <summary>
        /// Passes a null container and skips the help, property list, InitClass and the defaults
        /// set by the other constructor.
        /// </summary>
        public WFFindFilesAndFolders() : base(null)
        {

        }
        public WFFindFilesAndFolders(IWFContainer container) : base(container)
        {
            #region Properties

            // Eleven placeholders are filled by eleven arguments: the help text followed by five
            // name and tooltip pairs in the order Query, Max, TeamDrive, Variable, Vfirst. Adding
            // a property means extending both the format string and the argument list, or the help
            // text will lose entries.
            sdkComponentHelp = "{0}\n{1}: {2}\n{3}: {4}\n{5}: {6}\n{7}: {8}\n{9}: {10}";
            sdkComponentHelp = string.Format(sdkComponentHelp,
                Properties.WFFindFilesAndFolders.PROP_HELP,
                Properties.WFFindFilesAndFolders.PROP_QUERY_NAME,
                Properties.WFFindFilesAndFolders.PROP_QUERY_TOOLTIP,
                Properties.WFFindFilesAndFolders.PROP_MAX_NAME,
                Properties.WFFindFilesAndFolders.PROP_MAX_TOOLTIP,
                Strings.PROP_TEAMDRIVES_NAME,
                Strings.PROP_TEAMDRIVES_TOOLTIP,
                Properties.WFFindFilesAndFolders.PROP_VARIABLE_NAME,
                Properties.WFFindFilesAndFolders.PROP_VARIABLE_TOOLTIP,
                Properties.WFFindFilesAndFolders.PROP_FIRSTV_NAME,
                Properties.WFFindFilesAndFolders.PROP_FIRSTV_TOOLTIP);
            sdkComponentName = Properties.WFFindFilesAndFolders.PROP_NAME;
            sdkComponentIcon = GoogleApi.GoogleDriveInst.CIcon;
            // The relative path is resolved against HELP_URL_ROOT by the Uri combining
            // constructor. A root without a trailing slash has its last segment replaced.
            sdkComponentHelpUrl = new Uri(new Uri(HELP_URL_ROOT), "g_elements/el_extra/welvalin/els_googledrive/el_fildfilesandfolders").ToString();

            // Query and Max are Editor entries. Variable and Vfirst are Return entries typed as a
            // list of files and a single file, matching the types in their ValidateReturnScript
            // attributes.
            sdkProperties = new List<WFHelper.PropertiesItem>()
            {
                new WFHelper.PropertiesItem
                {
                    PropName = nameof(Query),
                    PropertyType = WFHelper.PropertiesItem.PropertyTypes.Editor,
                    EditorType = ScriptEditorTypes.Unknown,
                    DataType = typeof(string),
                    ToolTip = Properties.WFFindFilesAndFolders.PROP_QUERY_TOOLTIP,
                    IsReadOnly = false,
                },
                new WFHelper.PropertiesItem
                {
                    PropName = nameof(Max),
                    PropertyType = WFHelper.PropertiesItem.PropertyTypes.Editor,
                    EditorType = ScriptEditorTypes.Unknown,
                    DataType = typeof(int?),
                    ToolTip = Properties.WFFindFilesAndFolders.PROP_MAX_TOOLTIP,
                    IsReadOnly = false,
                },
                new WFHelper.PropertiesItem
                {
                    PropName = nameof(TeamDrive),
                    PropertyType = WFHelper.PropertiesItem.PropertyTypes.Bool,
                    EditorType = ScriptEditorTypes.Unknown,
                    DataType = typeof(bool),
                    ToolTip = Strings.PROP_TEAMDRIVES_TOOLTIP,
                    IsReadOnly = false,
                },
                new WFHelper.PropertiesItem
                {
                    PropName = nameof(Variable),
                    PropertyType = WFHelper.PropertiesItem.PropertyTypes.Return,
                    EditorType = ScriptEditorTypes.Unknown,
                    DataType = typeof(List<Google.Apis.Drive.v3.Data.File>),
                    ToolTip = Properties.WFFindFilesAndFolders.PROP_VARIABLE_TOOLTIP,
                    IsReadOnly = false,
                },
                new WFHelper.PropertiesItem
                {
                    PropName = nameof(Vfirst),
                    PropertyType = WFHelper.PropertiesItem.PropertyTypes.Return,
                    EditorType = ScriptEditorTypes.Unknown,
                    DataType = typeof(Google.Apis.Drive.v3.Data.File),
                    ToolTip = Properties.WFFindFilesAndFolders.PROP_FIRSTV_TOOLTIP,
                    IsReadOnly = false,
                },
            };
            #endregion

            InitClass(container);
            // The defaults are assigned after InitClass and go through the setters, so each raises
            // a change notification. The "10" matches the fallback count used in SimpleAction.
            Max = "10";
            // IsNoCode decides the form of the sample query. One mode gets the raw text name =
            // 'testfile', and the other gets the same text wrapped in double quotes, the shape of
            // a string literal expression.
            Query = IsNoCode(nameof(Query)) ? "name = 'testfile'" : "\"name = 'testfile'\"";
        }

        public override ExecutionResult SimpleAction(ScriptingData sd)
        {
            // Query and Max are evaluated before the try, so an evaluation exception escapes the
            // method rather than becoming a failed result.
            var q = GetPropertyValue<string>(Query, nameof(Query), sd);
            // The non-generic GetPropertyValue result is cast with as int?, so any value that is
            // not a boxed int, including null, becomes null. For example, if Max evaluates to the
            // int 25 the search asks for 25, and if it evaluates to anything else the next call
            // uses 10.
            var maxResult = GetPropertyValue(Max, nameof(Max), sd) as int?;
            try
            {
                // Gives null when no enclosing scope is found, so the FindFilesAndFolders call
                // throws and the catch reports it.
                var googleDriveInst = GetContainerOfType<WFGoogleDriveScope>(WFContainer)?.GDrive;

                var result = googleDriveInst.FindFilesAndFolders(q, maxResult ?? 10, TeamDrive);

                // Fully qualified because the WFHelper alias in this file refers to
                // LTools.Common.Helpers.WFHelper, not to the SDK helper that writes variables.
                LTools.SDK.Helper.WFHelper.SetVariableValue(Variable, result, sd);
                // FirstOrDefault yields null for an empty result, so Vfirst receives null. A null
                // result list throws ArgumentNullException here after Variable has already been
                // written, and the catch turns it into a failed result.
                LTools.SDK.Helper.WFHelper.SetVariableValue(Vfirst, result.FirstOrDefault(), sd);

                return new ExecutionResult
                {
                    IsSuccess = true,
                    SuccessMessage = Properties.WFFindFilesAndFolders.MSG_SUCCESS,
                };
            }
            catch (Exception e)
            {
                // Reports only the exception message, whether the failure came from the scope
                // lookup, the search or the variable writes.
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
            // target container. A fresh search element built on that scope is added to it, and the
            // scope is returned instead of the element.
            if (GetContainerOfType<WFGoogleDriveScope>(container) == null)
            {
                var googleDriveScope = new WFGoogleDriveScope(container);
                googleDriveScope.AddComponent(new WFFindFilesAndFolders(googleDriveScope), null);
                return googleDriveScope;
            }
            else
            {
                return new WFFindFilesAndFolders(container);
            }
        }

        /// <summary>
        /// Only the stored Query text is checked. Max and the two output names are not validated
        /// here, and an empty Query yields a single item.
        /// </summary>
        public override ValidationResult Validate()
        {
            var validationResult = new ValidationResult();
            try
            {
                if (string.IsNullOrEmpty(Query))
                    validationResult.Items.Add(
                         new ValidationResult.ValidationItem()
                         {
                             PropertyName = Properties.WFFindFilesAndFolders.PROP_QUERY_NAME,
                             Error = Properties.WFFindFilesAndFolders.ERR_NOQUERY,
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
