/*
 * Sets up a Google Drive connection as a workflow container element. The designer fills string
 * properties that may hold scripts. SimpleAction evaluates them through GetPropertyValue against
 * the run's ScriptingData, creates a fresh GoogleDriveInst in GDrive, and calls the Login overload
 * that ConnType selects. Validate checks AppName plus only the fields the chosen connection type
 * needs. The constructor fills the SDK metadata, calls InitClass, then assigns defaults and wires
 * the scopes button. That button's dialog replaces Scopes only when it is confirmed.
 */
using LTools.Common.Helpers;
using LTools.Common.Model;
using LTools.Common.Model.Serialization;
using LTools.Common.Model.Studio;
using LTools.Common.UIElements;
using LTools.SDK;
using Cyvevio.WelvaLin.GoogleDrive.Controls;
using Cyvevio.WelvaLin.GoogleDrive.GoogleApi;
using Cyvevio.WelvaLin.GoogleDrive.Model;
using Cyvevio.WelvaLin.GoogleDrive.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Cyvevio.WelvaLin.GoogleDrive.Elements
{
	/// <summary>
	/// GDrive is assigned here but not declared in this class, so the session it holds lives in a
	/// base class.
	/// </summary>
	public class WFGoogleDriveScope : WFGoogleDriveContainerBase<WFGoogleDriveScopeBase>
	{
		/// <summary>
		/// Fallback for To, used twice: its text "10000" is the initial property value, and the
		/// number itself is used when the evaluated To is not an int.
		/// </summary>
		public const int DEFAULT_TO = 10000;

		[StoringProperty]
		[LocalizedCategory("GROUP_CONN", typeof(Properties.WFGoogleDriveScope))]
		[LocalizedDisplayName("PROP_CONNTYPE_NAME", typeof(Properties.WFGoogleDriveScope))]
		public ConnectionTypes ConnType
		{
			get { return connType; }
			set
			{ connType = value; InvokePropertyChanged(this, "ConnType"); }
		}
		ConnectionTypes connType;

		[StoringProperty]
		[ValidateReturnScript(DataType = typeof(string))]
		[LocalizedCategory("GROUP_CONN", typeof(Properties.WFGoogleDriveScope))]
		[LocalizedDisplayName("POP_APPNAME_NAME", typeof(Properties.WFGoogleDriveScope))]
		public string AppName
		{
			get { return appName; }
			set
			{ appName = value; InvokePropertyChanged(this, "AppName"); }
		}
		string appName = null;

		[StoringProperty]
		[ValidateReturnScript(DataType = typeof(int?))]
		[LocalizedCategory("GROUP_CONN", typeof(Properties.WFGoogleDriveScope))]
		[LocalizedDisplayName("PROP_TO_NAME", typeof(Properties.WFGoogleDriveScope))]
		public string To
		{
			get { return to; }
			set
			{ to = value; InvokePropertyChanged(this, "To"); }
		}
		string to = null;

		[StoringProperty]
		[ValidateReturnScript(DataType = typeof(string))]
		[LocalizedCategory("GROUP_CONN", typeof(Properties.WFGoogleDriveScope))]
		[LocalizedDisplayName("PROP_TOKENPATH_NAME", typeof(Properties.WFGoogleDriveScope))]
		public string TokenPath
		{
			get { return tokenPath; }
			set
			{ tokenPath = value; InvokePropertyChanged(this, "TokenPath"); }
		}
		string tokenPath = null;

		[StoringProperty]
		public List<string> Scopes
		{
			get { return scopes; }
			set
			{ scopes = value; InvokePropertyChanged(this, "Scopes"); }
		}
		List<string> scopes;

		[StoringProperty]
		[ValidateReturnScript(DataType = typeof(string))]
		[LocalizedCategory("GROUP_TOKEN", typeof(Properties.WFGoogleDriveScope))]
		[LocalizedDisplayName("PROP_JSONPATH_NAME", typeof(Properties.WFGoogleDriveScope))]
		public string JsonPath
		{
			get { return jsonPath; }
			set
			{ jsonPath = value; InvokePropertyChanged(this, "JsonPath"); }
		}
		string jsonPath = null;

		[StoringProperty]
		[ValidateReturnScript(DataType = typeof(string))]
		[LocalizedCategory("GROUP_TOKEN", typeof(Properties.WFGoogleDriveScope))]
		[LocalizedDisplayName("PROP_USER_NAME", typeof(Properties.WFGoogleDriveScope))]
		public string User
		{
			get { return user; }
			set
			{ user = value; InvokePropertyChanged(this, "User"); }
		}
		string user = null;

		[StoringProperty]
		[ValidateReturnScript(DataType = typeof(string))]
		[LocalizedCategory("GROUP_CLIENT", typeof(Properties.WFGoogleDriveScope))]
		[LocalizedDisplayName("PROP_CLENTID_NAME", typeof(Properties.WFGoogleDriveScope))]
		public string ClientId
		{
			get { return clientId; }
			set
			{ clientId = value; InvokePropertyChanged(this, "ClientId"); }
		}
		string clientId = null;


		[StoringProperty]
		[ValidateReturnScript(DataType = typeof(string))]
		[LocalizedCategory("GROUP_CLIENT", typeof(Properties.WFGoogleDriveScope))]
		[LocalizedDisplayName("PROP_CLIENTSECRET_NAME", typeof(Properties.WFGoogleDriveScope))]
		public string ClientSecret
		{
			get { return clientSecret; }
			set
			{ clientSecret = value; InvokePropertyChanged(this, "ClientSecret"); }
		}
		string clientSecret = null;


		[StoringProperty]
		[ValidateReturnScript(DataType = typeof(string))]
		[LocalizedCategory("GROUP_SC", typeof(Properties.WFGoogleDriveScope))]
		[LocalizedDisplayName("PROP_SCEMAIL_NAME", typeof(Properties.WFGoogleDriveScope))]
		public string ScEmail
		{
			get { return scEmail; }
			set
			{ scEmail = value; InvokePropertyChanged(this, "ScEmail"); }
		}
		string scEmail = null;

		[StoringProperty]
		[ValidateReturnScript(DataType = typeof(string))]
		[LocalizedCategory("GROUP_SC", typeof(Properties.WFGoogleDriveScope))]
		[LocalizedDisplayName("PROP_SCCERTSN_NAME", typeof(Properties.WFGoogleDriveScope))]
		public string ScCertSn
		{
			get { return scCertSn; }
			set
			{ scCertSn = value; InvokePropertyChanged(this, "ScCertSn"); }
		}
		string scCertSn = null;

		/// <summary>
		/// Passes a null container and skips the other constructor's metadata, InitClass and
		/// defaults. Properties therefore keep their field initializers: strings and Scopes stay
		/// null, and ConnType takes the enum's default value.
		/// </summary>
		public WFGoogleDriveScope() : base(null) { }

		public WFGoogleDriveScope(IWFContainer container) : base(container)
		{ //stuff needed by the SDK
			// The help text is the general help followed by one "name: tooltip" line per property,
			// in the same order as sdkProperties. Scopes has no line.
			sdkComponentHelp = Properties.WFGoogleDriveScope.PROP_HELP +
				"\n" + Properties.WFGoogleDriveScope.PROP_CONNTYPE_NAME + ": " + Properties.WFGoogleDriveScope.PROP_CONNTYPE_TOOLTIP +
				"\n" + Properties.WFGoogleDriveScope.POP_APPNAME_NAME + ": " + Properties.WFGoogleDriveScope.POP_APPNAME_TOOLTIP +
				"\n" + Properties.WFGoogleDriveScope.PROP_TO_NAME + ": " + Properties.WFGoogleDriveScope.PROP_TO_TOOLTIP +
				"\n" + Properties.WFGoogleDriveScope.PROP_TOKENPATH_NAME + ": " + Properties.WFGoogleDriveScope.PROP_TOKENPATH_TOOLTIP +
				"\n" + Properties.WFGoogleDriveScope.PROP_JSONPATH_NAME + ": " + Properties.WFGoogleDriveScope.PROP_JSONPATH_TOOLTIP +
				"\n" + Properties.WFGoogleDriveScope.PROP_USER_NAME + ": " + Properties.WFGoogleDriveScope.PROP_USER_TOOLTIP +
				"\n" + Properties.WFGoogleDriveScope.PROP_CLENTID_NAME + ": " + Properties.WFGoogleDriveScope.PROP_CLENTID_TOOLTIP +
				"\n" + Properties.WFGoogleDriveScope.PROP_CLIENTSECRET_NAME + ": " + Properties.WFGoogleDriveScope.PROP_CLIENTSECRET_TOOLTIP +
				"\n" + Properties.WFGoogleDriveScope.PROP_SCEMAIL_NAME + ": " + Properties.WFGoogleDriveScope.PROP_SCEMAIL_TOOLTIP +
				"\n" + Properties.WFGoogleDriveScope.PROP_SCCERTSN_NAME + ": " + Properties.WFGoogleDriveScope.PROP_SCCERTSN_TOOLTIP;
			sdkComponentName = Properties.WFGoogleDriveScope.PROP_NAME;
			sdkComponentIcon = GoogleDriveInst.CIcon;
			sdkComponentHelpUrl = new Uri(new Uri(HELP_URL_ROOT), "g_elements/el_extra/welvalin/els_googledrive/el_googledrivescope").ToString();
			// One entry per user-editable property except Scopes. TokenPath and JsonPath get the
			// C# syntax editor; the rest use the plain text editor.
			sdkProperties = new List<WFHelper.PropertiesItem> {
					new WFHelper.PropertiesItem{ PropName = "ConnType", PropertyType = WFHelper.PropertiesItem.PropertyTypes.Dropdown, EditorType = ScriptEditorTypes.Text, DataType = typeof(ConnectionTypes), ToolTip = Properties.WFGoogleDriveScope.PROP_CONNTYPE_TOOLTIP, IsReadOnly = false},
					new WFHelper.PropertiesItem{ PropName = "AppName", PropertyType = WFHelper.PropertiesItem.PropertyTypes.Text, EditorType = ScriptEditorTypes.Text, DataType = typeof(string), ToolTip = Properties.WFGoogleDriveScope.POP_APPNAME_TOOLTIP, IsReadOnly = false},
					new WFHelper.PropertiesItem{ PropName = "To", PropertyType = WFHelper.PropertiesItem.PropertyTypes.Text, EditorType = ScriptEditorTypes.Text, DataType = typeof(int?), ToolTip = Properties.WFGoogleDriveScope.PROP_TO_TOOLTIP, IsReadOnly = false},
					new WFHelper.PropertiesItem{ PropName = "TokenPath", PropertyType = WFHelper.PropertiesItem.PropertyTypes.Text, EditorType = ScriptEditorTypes.CSharpSyntax, DataType = typeof(string), ToolTip = Properties.WFGoogleDriveScope.PROP_TOKENPATH_TOOLTIP, IsReadOnly = false},
					new WFHelper.PropertiesItem{ PropName = "JsonPath", PropertyType = WFHelper.PropertiesItem.PropertyTypes.Text, EditorType = ScriptEditorTypes.CSharpSyntax, DataType = typeof(string), ToolTip = Properties.WFGoogleDriveScope.PROP_JSONPATH_TOOLTIP, IsReadOnly = false},
					new WFHelper.PropertiesItem{ PropName = "User", PropertyType = WFHelper.PropertiesItem.PropertyTypes.Text, EditorType = ScriptEditorTypes.Text, DataType = typeof(string), ToolTip = Properties.WFGoogleDriveScope.PROP_USER_TOOLTIP, IsReadOnly = false},
					new WFHelper.PropertiesItem{ PropName = "ClientId", PropertyType = WFHelper.PropertiesItem.PropertyTypes.Text, EditorType = ScriptEditorTypes.Text, DataType = typeof(string), ToolTip = Properties.WFGoogleDriveScope.PROP_CLENTID_TOOLTIP, IsReadOnly = false},
					new WFHelper.PropertiesItem{ PropName = "ClientSecret", PropertyType = WFHelper.PropertiesItem.PropertyTypes.Text, EditorType = ScriptEditorTypes.Text, DataType = typeof(string), ToolTip = Properties.WFGoogleDriveScope.PROP_CLIENTSECRET_TOOLTIP, IsReadOnly = false},
					new WFHelper.PropertiesItem{ PropName = "ScEmail", PropertyType = WFHelper.PropertiesItem.PropertyTypes.Text, EditorType = ScriptEditorTypes.Text, DataType = typeof(string), ToolTip = Properties.WFGoogleDriveScope.PROP_SCEMAIL_TOOLTIP, IsReadOnly = false},
					new WFHelper.PropertiesItem{ PropName = "ScCertSn", PropertyType = WFHelper.PropertiesItem.PropertyTypes.Text, EditorType = ScriptEditorTypes.Text, DataType = typeof(string), ToolTip = Properties.WFGoogleDriveScope.PROP_SCCERTSN_TOOLTIP, IsReadOnly = false}
				};
			InitClass(container);

			// Defaults are set after InitClass, and each assignment goes through its setter, so
			// each raises PropertyChanged.
			ConnType = ConnectionTypes.Token;
			To = DEFAULT_TO.ToString();
			// In no-code mode the value is plain text; otherwise it is written as a C# string
			// literal. For example, "\"token.json\"" is stored so that evaluating the script
			// yields token.json.
			TokenPath = IsNoCode("TokenPath") ? "token.json" : "\"token.json\"";
			// The default grants both the full Drive scope and the per-file scope constants from
			// the Drive v3 client library.
			Scopes = new List<string>() { Google.Apis.Drive.v3.DriveService.Scope.Drive, Google.Apis.Drive.v3.DriveService.Scope.DriveFile };
			User = IsNoCode("User") ? "user" : "\"user\"";

			try
			{ //the following try-catch is needed so the design mode of the container doesn't break
				// UIControl may be unavailable when the container is in design mode. The swallowed
				// exception lets construction finish, and the button is then simply not hooked up.
				UIControl.btnScopes.Click += BtnScopes_Click;
			}
			catch { }

		} //constructor

		/// <summary>
		/// Opens the scopes editor on the current list. ShowDialog returns bool?, and only true
		/// assigns the edited model back; false or null keeps the existing Scopes.
		/// </summary>
		private void BtnScopes_Click(object sender, RoutedEventArgs e)
		{
			var w = new ScopesEditWindow() { Model = Scopes };
			var b = w.ShowDialog();
			if (b == true) Scopes = w.Model;
		}

		public override ExecutionResult SimpleAction(ScriptingData sd)
		{ //called when the element is executed by the flow

			// All nine values are evaluated whatever ConnType is, and before the try. An error
			// raised by evaluation therefore leaves this method as an exception instead of
			// becoming a failed ExecutionResult.
			var appName = GetPropertyValue<string>(AppName, "AppName", sd);
			// The untyped result is cast with as int?. A script returning 30000 gives 30000, while
			// a null, a string or a long gives null, so Login receives DEFAULT_TO (10000).
			var to = GetPropertyValue(To, "To", sd) as int?;
			var tokenPath = GetPropertyValue<string>(TokenPath, "TokenPath", sd);
			var jsonPath = GetPropertyValue<string>(JsonPath, "JsonPath", sd);
			var user = GetPropertyValue<string>(User, "User", sd);
			var clientId = GetPropertyValue<string>(ClientId, "ClientId", sd);
			var clientSecret = GetPropertyValue<string>(ClientSecret, "ClientSecret", sd);
			var scEmail = GetPropertyValue<string>(ScEmail, "ScEmail", sd);
			var scCertSn = GetPropertyValue<string>(ScCertSn, "ScCertSn", sd);

			try
			{
				// A new instance is created on every run and replaces whatever GDrive held before.
				GDrive = new GoogleDriveInst();
				switch (ConnType)
				{
					case ConnectionTypes.Token:
						// Token login takes the JSON path and user, and keeps its token at
						// tokenPath.
						GDrive.Login(jsonPath, user, Scopes.ToArray(), appName, tokenPath, to ?? DEFAULT_TO);
						break;
					case ConnectionTypes.Client:
						// Client login uses the id and secret in place of the JSON path, with the
						// same user and token path.
						GDrive.Login(clientId, clientSecret, user, Scopes.ToArray(), appName, tokenPath, to ?? DEFAULT_TO);
						break;
					case ConnectionTypes.ServiceAccount:
						// Service account login identifies by email and certificate value only,
						// with no user or token path.
						GDrive.Login(scEmail, scCertSn, Scopes.ToArray(), appName, to ?? DEFAULT_TO);
						break;
				}

				return new ExecutionResult { IsSuccess = true, SuccessMessage = Properties.WFGoogleDriveScope.MSG_SUCCESS };

			}
			catch (Exception ex)
			{
				// Only the exception's message is carried into the result; the exception itself is
				// not rethrown.
				return new ExecutionResult { IsSuccess = false, ErrorMessage = ex.Message };
			}
		}

		/// <summary>
		/// Checks the raw property text, not evaluated values. A script that would evaluate to an
		/// empty string still passes, while an empty field fails.
		/// </summary>
		public override ValidationResult Validate()
		{ //called to check if there are missing or invalid parameters

			var vr = new ValidationResult();
			// Each missing field adds its own item, so every problem is reported together rather
			// than stopping at the first.
			try
			{
				//check for the required properties and add appropriate errors for missing ones
				if (string.IsNullOrEmpty(AppName)) vr.Items.Add(new ValidationResult.ValidationItem() { PropertyName = Properties.WFGoogleDriveScope.POP_APPNAME_NAME, Error = Properties.WFGoogleDriveScope.ERR_NOAPPNAME });

				// Only the fields used by the selected connection type are required. For example,
				// with Client, an empty JsonPath is not reported.
				switch (ConnType)
				{
					case ConnectionTypes.Token:
						if (string.IsNullOrEmpty(JsonPath)) vr.Items.Add(new ValidationResult.ValidationItem() { PropertyName = Properties.WFGoogleDriveScope.PROP_JSONPATH_NAME, Error = Properties.WFGoogleDriveScope.ERR_NOJSONPATH });
						if (string.IsNullOrEmpty(User)) vr.Items.Add(new ValidationResult.ValidationItem() { PropertyName = Properties.WFGoogleDriveScope.PROP_USER_NAME, Error = Properties.WFGoogleDriveScope.ERR_NOUSER });
						if (string.IsNullOrEmpty(TokenPath)) vr.Items.Add(new ValidationResult.ValidationItem() { PropertyName = Properties.WFGoogleDriveScope.PROP_TOKENPATH_NAME, Error = Properties.WFGoogleDriveScope.ERR_NOTOKENPATH });
						break;
					case ConnectionTypes.Client:
						if (string.IsNullOrEmpty(ClientId)) vr.Items.Add(new ValidationResult.ValidationItem() { PropertyName = Properties.WFGoogleDriveScope.PROP_CLENTID_NAME, Error = Properties.WFGoogleDriveScope.ERR_NOCLIENTID });
						if (string.IsNullOrEmpty(ClientSecret)) vr.Items.Add(new ValidationResult.ValidationItem() { PropertyName = Properties.WFGoogleDriveScope.PROP_CLIENTSECRET_NAME, Error = Properties.WFGoogleDriveScope.ERR_NOCLIENTSECRET });
						if (string.IsNullOrEmpty(User)) vr.Items.Add(new ValidationResult.ValidationItem() { PropertyName = Properties.WFGoogleDriveScope.PROP_USER_NAME, Error = Properties.WFGoogleDriveScope.ERR_NOUSER });
						if (string.IsNullOrEmpty(TokenPath)) vr.Items.Add(new ValidationResult.ValidationItem() { PropertyName = Properties.WFGoogleDriveScope.PROP_TOKENPATH_NAME, Error = Properties.WFGoogleDriveScope.ERR_NOTOKENPATH });
						break;
					case ConnectionTypes.ServiceAccount:
						if (string.IsNullOrEmpty(ScEmail)) vr.Items.Add(new ValidationResult.ValidationItem() { PropertyName = Properties.WFGoogleDriveScope.PROP_SCEMAIL_NAME, Error = Properties.WFGoogleDriveScope.ERR_NOSCEMAIL });
						if (string.IsNullOrEmpty(ScCertSn)) vr.Items.Add(new ValidationResult.ValidationItem() { PropertyName = Properties.WFGoogleDriveScope.PROP_SCCERTSN_NAME, Error = Properties.WFGoogleDriveScope.ERR_NOSCCERTSN });
						break;
				}
			}
			catch (Exception ex)
			{
				// An unexpected exception becomes an item with an empty PropertyName, so it is
				// tied to no single property.
				vr.Items.Add(new ValidationResult.ValidationItem() { PropertyName = "", Error = ex.Message });
			}

			return vr;
		}
	}
}
