/*
 * Defines a workflow element that moves a Google Drive file under another parent folder. The
 * constructor registers the help text, icon, help link and property list for the SDK, and every
 * stored property raises a change notification when set. At run time SimpleAction resolves the
 * text properties through the scripting data and passes them to the GDrive client of the enclosing
 * WFGoogleDriveScope. ProduceControl and IsAllowedMoveToContainer together keep the element inside
 * such a scope, and Validate flags an empty file id or file name.
 */
using Serialization = LTools.Common.Model.Serialization;
using Studio = LTools.Common.Model.Studio;
using LTools.Common.Helpers;
using LTools.Common.Model;
using LTools.Common.UIElements;
using LTools.SDK;
using Cyvevio.WelvaLin.GoogleDrive.GoogleApi;
using Cyvevio.WelvaLin.GoogleDrive.Properties;
using Cyvevio.WelvaLin.GoogleDrive.Views;
using System;
using System.Collections.Generic;

namespace Cyvevio.WelvaLin.GoogleDrive.Elements
{
    public class WFMoveFile : WFGoogleDriveElementBase<WFMoveFileBase>
    {
        /// <summary>
        /// Passes a null container and skips all the SDK setup below, so an instance built this way
        /// has no help text or property list and InitClass is not called.
        /// </summary>
        public WFMoveFile() : base(null) { }

        public WFMoveFile(IWFContainer container) : base(container)
        {
            #region SDK
            // The help is one block: the element's own help line, then one "name: tooltip" line
            // for each of the four properties, in the same order as sdkProperties.
            sdkComponentHelp = Properties.WFMoveFile.PROP_HELP + "\n" +
                Strings.PROP_FILEID_NAME + @": " + Strings.PROP_FILEID_TOOLTIP + "\n" +
                Strings.PROP_FILENAME_NAME + @": " + Strings.PROP_FILENAME_TOOLTIP + "\n" +
                Strings.PROP_PARENTID_NAME + @": " + Strings.PROP_PARENTID_TOOLTIP + "\n" +
                Strings.PROP_TEAMDRIVES_NAME + @": " + Strings.PROP_TEAMDRIVES_TOOLTIP;

            sdkComponentName = Properties.WFMoveFile.PROP_NAME;
            sdkComponentIcon = GoogleDriveInst.CIcon;
            // The relative path is resolved against HELP_URL_ROOT by standard Uri rules, so the
            // root keeps its last path segment only if it ends with a slash.
            sdkComponentHelpUrl = new Uri(new Uri(HELP_URL_ROOT), @"g_elements/el_extra/welvalin/els_googledrive/el_movefile").ToString();

            // FileId, FileName and ParentId are text entries resolved at run time; TeamDrive is a
            // bool Parameter that SimpleAction reads directly as stored.
            sdkProperties = new List<WFHelper.PropertiesItem>
            {
                {new WFHelper.PropertiesItem{ PropName = nameof(FileId), PropertyType = WFHelper.PropertiesItem.PropertyTypes.Property,
                    EditorType = ScriptEditorTypes.Text, DataType = typeof(string), ToolTip = Strings.PROP_FILEID_TOOLTIP, IsReadOnly = false }},
                {new WFHelper.PropertiesItem{ PropName = nameof(FileName), PropertyType = WFHelper.PropertiesItem.PropertyTypes.Property,
                    EditorType = ScriptEditorTypes.Text, DataType = typeof(string), ToolTip = Strings.PROP_FILENAME_TOOLTIP, IsReadOnly = false }},
                {new WFHelper.PropertiesItem{ PropName = nameof(ParentId), PropertyType = WFHelper.PropertiesItem.PropertyTypes.Property,
                    EditorType = ScriptEditorTypes.Text, DataType = typeof(string), ToolTip = Strings.PROP_PARENTID_TOOLTIP, IsReadOnly = false }},
                {new WFHelper.PropertiesItem{ PropName = nameof(TeamDrive), PropertyType = WFHelper.PropertiesItem.PropertyTypes.Parameter,
                    EditorType = ScriptEditorTypes.Text, DataType = typeof(bool), ToolTip = Strings.PROP_TEAMDRIVES_TOOLTIP, IsReadOnly = false }}
            };
            #endregion

            InitClass(container);
        }

        #region Custom properties
        /// <summary>
        /// Each property follows the same pattern: the setter stores the value, then raises a
        /// change notification carrying the property name.
        /// </summary>
        string fileId;
        [Serialization.StoringProperty]
        [Studio.ValidateReturnScript(DataType = typeof(string))]
        [LocalizedCategory("GROUP_SEQUENCE", typeof(Strings))]
        [LocalizedDisplayName("PROP_FILEID_NAME", typeof(Strings))]
        public string FileId { get => fileId; set { fileId = value; InvokePropertyChanged(this, nameof(FileId)); } }

        string fileName;
        [Serialization.StoringProperty]
        [LocalizedCategory("GROUP_SEQUENCE", typeof(Strings))]
        [LocalizedDisplayName("PROP_FILENAME_NAME", typeof(Strings))]
        public string FileName { get => fileName; set { fileName = value; InvokePropertyChanged(this, nameof(FileName)); } }

        string parentId;
        [Serialization.StoringProperty]
        [Studio.ValidateReturnScript(DataType = typeof(string))]
        [LocalizedCategory("GROUP_SEQUENCE", typeof(Strings))]
        [LocalizedDisplayName("PROP_PARENTID_NAME", typeof(Strings))]
        public string ParentId { get => parentId; set { parentId = value; InvokePropertyChanged(this, nameof(ParentId)); } }

        bool teamDrive;
        [Serialization.StoringProperty]
        [LocalizedCategory("GROUP_MISC", typeof(Strings))]
        [LocalizedDisplayName("PROP_TEAMDRIVES_NAME", typeof(Strings))]
        public bool TeamDrive { get => teamDrive; set { teamDrive = value; InvokePropertyChanged(this, nameof(TeamDrive)); } }
        #endregion

        public override ExecutionResult SimpleAction(ScriptingData sd)
        {
            // Each value is obtained from the stored text together with the property name and the
            // scripting data, so what reaches the Drive call is the run-time value rather than the
            // raw entry.
            var fid = GetPropertyValue<string>(FileId, nameof(FileId), sd);
            var fname = GetPropertyValue<string>(FileName, nameof(FileName), sd);
            var pid = GetPropertyValue<string>(ParentId, nameof(ParentId), sd);
            //--action
            try
            {
                // The null-conditional only guards the lookup: with no enclosing scope gd is null,
                // the next call throws, and the catch turns that into a failed result.
                var gd = GetContainerOfType<WFGoogleDriveScope>(WFContainer)?.GDrive;
                gd.MoveFile(fid, fname, pid, TeamDrive);
                return new ExecutionResult() { IsSuccess = true, SuccessMessage = Properties.WFMoveFile.MSG_SUCCESS };
            }
            catch (Exception ex)
            {
                // Any exception from the lookup or the Drive call becomes a failed result carrying
                // its message instead of being rethrown.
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
                // Dropped outside any scope, the element is wrapped: a new scope is created in the
                // target container, a new WFMoveFile is added to it, and the scope is what gets
                // inserted.
                var cont = new WFGoogleDriveScope(container);
                cont.AddComponent(new WFMoveFile(cont), null);
                return cont;
            }

            return new WFMoveFile(container);
        }

        public override ValidationResult Validate()
        {
            var res = new ValidationResult();
            try
            {
                // Checks run on the stored text, not on resolved values, so an expression that
                // later yields an empty string still passes here; ParentId is not checked.
                if (string.IsNullOrEmpty(FileId))
                    res.Items.Add(new ValidationResult.ValidationItem { PropertyName = Strings.PROP_FILEID_NAME, Error = Strings.ERR_NOFILEID });
                if (string.IsNullOrEmpty(FileName))
                    res.Items.Add(new ValidationResult.ValidationItem { PropertyName = Strings.PROP_FILENAME_NAME, Error = Strings.ERR_NOFILEID });
            }
            catch (Exception ex)
            {
                // An exception during the checks becomes a single item with an empty property
                // name.
                res.Items.Add(new ValidationResult.ValidationItem { PropertyName = "", Error = ex.Message });
            }
            return res;
        }
    }
}
