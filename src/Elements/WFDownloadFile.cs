/*
 * Downloads a Drive file by its id to a local path, using the GoogleDriveInst of an enclosing
 * WFGoogleDriveScope. FileId and FilePath are stored string properties set in the designer. The
 * container constructor builds their help text, editors and help link, then calls InitClass.
 * SimpleAction resolves both values and calls DownloadFile, turning any exception into a failed
 * result. Validate requires both values to be non-empty.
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
    public class WFDownloadFile : WFGoogleDriveElementBase<WFDownloadFileBase>
    {
        private string fileId;
        private string filePath;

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
        [ValidateReturnScript(DataType = typeof(string))]
        [LocalizedCategory("GROUP_SEQUENCE", typeof(Strings))]
        [LocalizedDisplayName("PROP_PATH_NAME", typeof(Properties.WFDownloadFile))]
        public string FilePath
        {
            get => filePath;
            set
            {
                filePath = value;
                InvokePropertyChanged(this, nameof(FilePath));
            }
        }

        /// <summary>
        /// Leaves help, editors and InitClass unset; the container constructor is the one that
        /// configures the element.
        /// </summary>
        public WFDownloadFile() : base(null)
        {
        }

        public WFDownloadFile(IWFContainer container) : base(container)
        {
            // Three help lines: the element's help, then "name: tooltip" for FileId and for
            // FilePath.
            sdkComponentHelp = Properties.WFDownloadFile.PROP_HELP + "\n"
                                                                   + Strings.PROP_FILEID_NAME + ": " + Strings.PROP_FILEID_TOOLTIP + "\n"
                                                                   + Properties.WFDownloadFile.PROP_PATH_NAME + ": " + Properties.WFDownloadFile.PROP_PATH_TOOLTIP;
            sdkComponentName = Properties.WFDownloadFile.PROP_NAME;
            sdkComponentIcon = GoogleDriveInst.CIcon;
            // If HELP_URL_ROOT has no trailing slash, Uri resolution drops its last segment before
            // appending the relative path.
            sdkComponentHelpUrl = new Uri(new Uri(HELP_URL_ROOT), "g_elements/el_extra/welvalin/els_googledrive/el_downloadfile").ToString();
            // FilePath uses the Path editor, while FileId is plain text; both resolve to strings.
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
                { // no tab + no group specified
                    PropName = nameof(FilePath),
                    PropertyType = WFHelper.PropertiesItem.PropertyTypes.Textbox,
                    EditorType = ScriptEditorTypes.Path,
                    DataType = typeof(string),
                    ToolTip = Properties.WFDownloadFile.PROP_PATH_TOOLTIP,
                    IsReadOnly = false
                }
            };

            InitClass(container);
        }
        public override ExecutionResult SimpleAction(ScriptingData sd)
        {
            // Both values are resolved outside the try block, so a resolution error is not
            // converted into a failed ExecutionResult.
            string fileIdResolve = GetPropertyValue<string>(FileId, nameof(FileId), sd);
            string pathResolve = GetPropertyValue<string>(FilePath, nameof(FilePath), sd);
            try
            {
                // Without a surrounding scope driveInst is null; the call below then throws, and
                // the catch reports it as a failure.
                GoogleDriveInst driveInst = GetContainerOfType<WFGoogleDriveScope>(this.WFContainer)?.GDrive;
                // No workflow variable is written, so success means only that DownloadFile
                // returned without throwing.
                driveInst.DownloadFile(fileIdResolve, pathResolve);
                ExecutionResult res = new ExecutionResult {IsSuccess = true, SuccessMessage = Properties.WFDownloadFile.MSG_SUCCESS};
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
            // The element may only move where GetContainerOfType finds a WFGoogleDriveScope.
            if (GetContainerOfType<WFGoogleDriveScope>(cont) != null)
                return true;

            return false;
        }
        public override IWFComponent ProduceControl(IWFContainer container)
        {
            // With no scope present, the element is wrapped in a new WFGoogleDriveScope and the
            // scope is returned instead of the element.
            if(GetContainerOfType<WFGoogleDriveScope>(container) == null)
            {
                var wfContainer = new WFGoogleDriveScope(container);
                wfContainer.AddComponent(new WFDownloadFile(wfContainer), null);
                return wfContainer;
            }
            else return new WFDownloadFile(container);
        }

        public override ValidationResult Validate()
        {
            ValidationResult res = new ValidationResult();
            try
            {
                // The checks are independent. With both properties empty, Validate returns two
                // items, one per property.
                if (string.IsNullOrEmpty(FileId))
                    res.Items.Add(new ValidationResult.ValidationItem { PropertyName = Strings.PROP_FILEID_NAME, Error = Strings.ERR_NOFILEID });
                if (string.IsNullOrEmpty(FilePath))
                    res.Items.Add(new ValidationResult.ValidationItem { PropertyName = Properties.WFDownloadFile.PROP_PATH_NAME, Error = Properties.WFDownloadFile.ERR_NOPATH });
            }
            catch (Exception e)
            {
                // An exception thrown during the checks is reported as an item with an empty
                // property name.
                res.Items.Add(new ValidationResult.ValidationItem { PropertyName = "", Error = e.Message });
            }
            return res;
        }
    }
}
