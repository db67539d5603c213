// Stand-in for the RPA host's SDK (LTools.SDK.*): the component and container bases that the plug-in's
// activities derive from, with the host's plain part of running them.
using LTools.Common.Model;
using LTools.Common.UIElements;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace LTools.SDK.Helper
{
    public static class WFHelper
    {
        /// <summary>Stores <paramref name="value"/> as the process variable <paramref name="name"/> (nothing when the name is empty).</summary>
        public static void SetVariableValue(string name, object value, ScriptingData sd)
        {
            if (!string.IsNullOrEmpty(name)) sd.Variables[name] = value;
        }
    }
}

namespace LTools.SDK
{
    public abstract class CyvevioComponent<T> : WFElementBase, IWFComponent, INotifyPropertyChanged where T : new()
    {
        protected static string sdkComponentHelp;
        protected static string sdkComponentName;
        protected static string sdkComponentIcon;
        protected static string sdkComponentHelpUrl;
        protected static List<Common.Helpers.WFHelper.PropertiesItem> sdkProperties;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The activity's design view.</summary>
        public T UIControl { get; private set; }

        /// <summary>The container that holds this activity.</summary>
        public IWFContainer WFContainer { get; private set; }

        protected CyvevioComponent(IWFContainer container) { }

        protected void InitClass(IWFContainer container)
        {
            WFContainer = container;
            UIControl = new T();
        }

        protected void InvokePropertyChanged(object sender, string name) => PropertyChanged?.Invoke(sender, new PropertyChangedEventArgs(name));

        protected void InvokePropertyChanged([CallerMemberName] string name = null) => InvokePropertyChanged(this, name);

        /// <summary>This stand-in has no no-code mode: every property is typed as code.</summary>
        protected bool IsNoCode(string propName) => false;

        /// <summary>
        /// Evaluates a property's text: empty is null; a quoted string literal is its value; the name of a process
        /// variable is that variable's value; else the text converted to the DataType declared for the property.
        /// </summary>
        protected object GetPropertyValue(string text, string propName, ScriptingData sd)
        {
            if (string.IsNullOrEmpty(text)) return null;
            if (text.Length > 1 && text[0] == '"' && text[text.Length - 1] == '"') return Regex.Unescape(text.Substring(1, text.Length - 2));
            if (sd.Variables.TryGetValue(text, out var value)) return value;
            var type = sdkProperties?.Find(p => p.PropName == propName)?.DataType ?? typeof(string);
            return Convert.ChangeType(text, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
        }

        protected TV GetPropertyValue<TV>(string text, string propName, ScriptingData sd) => (TV)(GetPropertyValue(text, propName, sd) ?? default(TV));

        protected void SetVariableValue<TV>(string name, TV value, ScriptingData sd) => Helper.WFHelper.SetVariableValue(name, value, sd);

        /// <summary>The container itself or its nearest ancestor of type <typeparamref name="TC"/>, else null.</summary>
        protected TC GetContainerOfType<TC>(IWFContainer container) where TC : class
        {
            for (IWFComponent c = container; c != null; c = c.WFContainer)
                if (c is TC found) return found;
            return null;
        }

        public abstract ExecutionResult SimpleAction(ScriptingData sd);

        public abstract ValidationResult Validate();

        public virtual bool IsAllowedMoveToContainer(IWFContainer cont) => true;

        public virtual IWFComponent ProduceControl(IWFContainer container) => (IWFComponent)Activator.CreateInstance(GetType(), container);
    }

    public abstract class CyvevioContainer<T> : CyvevioComponent<T>, IWFContainer where T : new()
    {
        /// <summary>The activities inside this container, in the order they run.</summary>
        public List<IWFComponent> Components { get; } = new List<IWFComponent>();

        protected CyvevioContainer(IWFContainer container) : base(container) { }

        public void AddComponent(IWFComponent component, IWFComponent after) => Components.Insert(after == null ? Components.Count : Components.IndexOf(after) + 1, component);
    }
}
