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

        public WFCopyFile()
          : base(null)
        {
        }

        public WFCopyFile(IWFContainer container)
          : base(container)
        {
            CyvevioComponent<WFCopyFileBase>.sdkComponentHelp = Cyvevio.WelvaLin.GoogleDrive.Properties.WFCopyFile.PROP_HELP + "\n" + Strings.PROP_FILEID_NAME + ": " + Strings.PROP_FILEID_TOOLTIP + "\n" + Strings.PROP_FILENAME_NAME + ": " + Strings.PROP_FILENAME_TOOLTIP + "\n" + Strings.PROP_PARENTID_NAME + ": " + Strings.PROP_PARENTID_TOOLTIP + "\n" + Strings.PROP_TEAMDRIVES_NAME + ": " + Strings.PROP_TEAMDRIVES_TOOLTIP + "\n" + Cyvevio.WelvaLin.GoogleDrive.Properties.WFCopyFile.PROP_VARIABLE_NAME + ": " + Cyvevio.WelvaLin.GoogleDrive.Properties.WFCopyFile.PROP_VARIABLE_TOOLTIP;
            CyvevioComponent<WFCopyFileBase>.sdkComponentName = Cyvevio.WelvaLin.GoogleDrive.Properties.WFCopyFile.PROP_NAME;
            CyvevioComponent<WFCopyFileBase>.sdkComponentIcon = GoogleDriveInst.CIcon;
            CyvevioComponent<WFCopyFileBase>.sdkComponentHelpUrl = new Uri(new Uri(WFElementBase.HELP_URL_ROOT), "g_elements/el_extra/welvalin/els_googledrive/el_copyfile").ToString();
            List<WFHelper.PropertiesItem> propertiesItemList = new List<WFHelper.PropertiesItem>();
            List<WFHelper.PropertiesItem> pInfo1 = propertiesItemList;
            WFHelper.PropertiesItem propertiesItem1 = new WFHelper.PropertiesItem();
            propertiesItem1.PropName = "FileId";
            propertiesItem1.PropertyType = WFHelper.PropertiesItem.PropertyTypes.String;
            propertiesItem1.EditorType = ScriptEditorTypes.None;
            propertiesItem1.DataType = typeof(string);
            propertiesItem1.ToolTip = Strings.PROP_FILEID_TOOLTIP;
            propertiesItem1.IsReadOnly = false;
            pInfo1.Add(propertiesItem1);
            List<WFHelper.PropertiesItem> pInfo2 = propertiesItemList;
            var propertiesItem2 = new WFHelper.PropertiesItem();
            propertiesItem2.PropName = "FileName";
            propertiesItem2.PropertyType = WFHelper.PropertiesItem.PropertyTypes.String;
            propertiesItem2.EditorType = ScriptEditorTypes.None;
            propertiesItem2.DataType = typeof(string);
            propertiesItem2.ToolTip = Strings.PROP_FILENAME_TOOLTIP;
            propertiesItem2.IsReadOnly = false;
            pInfo2.Add(propertiesItem2);
            List<WFHelper.PropertiesItem> pInfo3 = propertiesItemList;
            var propertiesItem3 = new WFHelper.PropertiesItem();
            propertiesItem3.PropName = "ParentId";
            propertiesItem3.PropertyType = WFHelper.PropertiesItem.PropertyTypes.String;
            propertiesItem3.EditorType = ScriptEditorTypes.None;
            propertiesItem3.DataType = typeof(string);
            propertiesItem3.ToolTip = Strings.PROP_PARENTID_TOOLTIP;
            propertiesItem3.IsReadOnly = false;
            pInfo3.Add(propertiesItem3);
            List<WFHelper.PropertiesItem> pInfo4 = propertiesItemList;
            var propertiesItem4 = new WFHelper.PropertiesItem();
            propertiesItem4.PropName = "TeamDrive";
            propertiesItem4.PropertyType = WFHelper.PropertiesItem.PropertyTypes.Bool;
            propertiesItem4.EditorType = ScriptEditorTypes.None;
            propertiesItem4.DataType = typeof(bool);
            propertiesItem4.ToolTip = Strings.PROP_TEAMDRIVES_TOOLTIP;
            propertiesItem4.IsReadOnly = false;
            pInfo4.Add(propertiesItem4);
            List<WFHelper.PropertiesItem> pInfo5 = propertiesItemList;
            var propertiesItem5 = new WFHelper.PropertiesItem();
            propertiesItem5.PropName = "Variable";
            propertiesItem5.PropertyType = WFHelper.PropertiesItem.PropertyTypes.Variable;
            propertiesItem5.EditorType = ScriptEditorTypes.None;
            propertiesItem5.DataType = typeof(string);
            propertiesItem5.ToolTip = Cyvevio.WelvaLin.GoogleDrive.Properties.WFCopyFile.PROP_VARIABLE_TOOLTIP;
            propertiesItem5.IsReadOnly = false;
            pInfo5.Add(propertiesItem5);
            CyvevioComponent<WFCopyFileBase>.sdkProperties = propertiesItemList;
            InitClass(container);
        }

        public override ExecutionResult SimpleAction(ScriptingData sd)
        {
            var fileId = GetPropertyValue<string>(FileId, nameof(FileId), sd);
            var fileName = GetPropertyValue<string>(FileName, nameof(FileName), sd);
            var parentId = GetPropertyValue<string>(ParentId, nameof(ParentId), sd);

            try
            {
                var googleDriveInst = GetContainerOfType<WFGoogleDriveScope>(WFContainer)?.GDrive;
                var file = googleDriveInst.CopyFile(fileId, fileName, parentId, TeamDrive);
                LTools.SDK.Helper.WFHelper.SetVariableValue(Variable, file.Id, sd);
                return new ExecutionResult { IsSuccess = true, SuccessMessage = Cyvevio.WelvaLin.GoogleDrive.Properties.WFCopyFile.MSG_SUCCESS };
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

        public override IWFComponent ProduceControl(IWFContainer container)
        {
            if (GetContainerOfType<WFGoogleDriveScope>(container) != null)
            {
                return new WFCopyFile(container);
            }

            var googleDriveScope = new WFGoogleDriveScope(container);
            googleDriveScope.AddComponent((IWFComponent)new WFCopyFile(googleDriveScope), null);
            return (IWFComponent)googleDriveScope;
        }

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
