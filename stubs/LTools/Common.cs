// Stand-in for the RPA host's SDK (LTools.Common.*): the types and members that the plug-in calls.
using LTools.Common.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace LTools.Common.UIElements
{
    /// <summary>An activity in a process, as the host runs it.</summary>
    public interface IWFComponent
    {
        IWFContainer WFContainer { get; }

        ExecutionResult SimpleAction(ScriptingData sd);

        ValidationResult Validate();
    }

    public interface IWFContainer : IWFComponent
    {
        void AddComponent(IWFComponent component, IWFComponent after);
    }
}

namespace LTools.Common.Model
{
    public class ExecutionResult
    {
        public bool IsSuccess { get; set; }
        public string SuccessMessage { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class ValidationResult
    {
        public List<ValidationItem> Items { get; } = new List<ValidationItem>();

        public class ValidationItem
        {
            public string PropertyName { get; set; }
            public string Error { get; set; }
        }
    }

    /// <summary>The process variables, by name.</summary>
    public class ScriptingData
    {
        public Dictionary<string, object> Variables { get; } = new Dictionary<string, object>();
    }

    public enum ScriptEditorTypes { None, Unknown, Text, NORMAL, CSharpSyntax, Path, FILE_SELECTOR }

    public abstract class WFElementBase
    {
        public const string HELP_URL_ROOT = "https://help.example.com/";
    }
}

namespace LTools.Common.Model.Serialization
{
    [AttributeUsage(AttributeTargets.Property)]
    public class StoringPropertyAttribute : Attribute { }
}

namespace LTools.Common.Model.Studio
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ValidateReturnScriptAttribute : Attribute
    {
        public Type DataType { get; set; }
    }
}

namespace LTools.Common.Helpers
{
    public class WFHelper
    {
        public class PropertiesItem
        {
            public enum PropertyTypes { Text, String, Textbox, Editor, Dropdown, Bool, CheckBox, INPUT, OPTION, OUTPUT, Property, Parameter, Variable, Return, Out }

            public string PropName { get; set; }
            public PropertyTypes PropertyType { get; set; }
            public Model.ScriptEditorTypes EditorType { get; set; }
            public Type DataType { get; set; }
            public string ToolTip { get; set; }
            public bool IsReadOnly { get; set; }
        }

        /// <summary>The text of the static property <paramref name="key"/> of a resource class.</summary>
        internal static string Localize(string key, Type resourceType) =>
            resourceType.GetProperty(key, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(null) as string ?? key;
    }

    public class LocalizedCategoryAttribute : CategoryAttribute
    {
        readonly Type resourceType;

        public LocalizedCategoryAttribute(string key, Type resourceType) : base(key) { this.resourceType = resourceType; }

        protected override string GetLocalizedString(string value) => WFHelper.Localize(value, resourceType);
    }

    public class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        public LocalizedDisplayNameAttribute(string key, Type resourceType) : base(WFHelper.Localize(key, resourceType)) { }
    }
}
