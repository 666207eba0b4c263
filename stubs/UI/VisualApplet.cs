// Stands in for the maker's platform (Welririx): the applet framework (applets, component list, view context).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using Welririx.Core;
using Welririx.Core.Security;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web.Events
{
    public delegate Result EventDelegate(params object[] args);
}

namespace Welririx.UI.Web
{
    public enum PageValidationMode { ON_SUBMIT, CONTROL_CHANGE }

    /// <summary>The applet's view: its window, the control that raised the current rule, the client values.</summary>
    public class ViewContext : Context
    {
        private readonly VisualApplet m_oApplet;

        internal ViewContext(VisualApplet applet) { m_oApplet = applet; }

        public string ViewID { get { return InstanceId; } }
        public string SourceID { get; internal set; }

        /// <summary>Client id -> value (string, GridState or TreeSelectionState) of the window's controls.</summary>
        public Hashtable ControlValues
        {
            get
            {
                Hashtable values = new Hashtable();
                foreach (WebControlBase c in m_oApplet.Window.Controls)
                    if (AppHost.HasValue(c)) values[c.ClientID] = AppHost.ValueOf(c);
                return values;
            }
        }
    }

    /// <summary>The applet's components by id (markup binds to them).</summary>
    public class ComponentList
    {
        private readonly Hashtable m_oItems = new Hashtable();

        internal ComponentList() { }

        public Result Add(object component, string id)
        {
            m_oItems[id] = component;
            return Result.Success;
        }

        /// <summary>Creates the component from its moniker.</summary>
        public Result Add(string moniker, string id) { return Add(ServerApplication.NewComponent(moniker, ServerApplication.CurrentUser), id); }

        public object GetByID(string id) { return m_oItems[id]; }

        public Result Clear()
        {
            m_oItems.Clear();
            return Result.Success;
        }
    }

    /// <summary>Common base of the applets: life (set by the host), state, views, controls, messages.</summary>
    public class VisualApplet
    {
        internal AppHost Host;
        internal AppHost.Window Window;
        internal VisualApplet Parent;
        internal EventDelegate Callback;
        internal string ParentSource, ReqUrl, ReqTitle;
        internal readonly Dictionary<string, string> Pending = new Dictionary<string, string>();
        private readonly Hashtable m_oState = new Hashtable();

        public VisualApplet() { VContext = new ViewContext(this); }

        #region Properties
        public ComponentList CompList { get; } = new ComponentList();
        public ViewContext VContext { get; }
        public AccessUser CurrentUser { get { return ServerApplication.CurrentUser; } }
        public Controls.Page Page { get { return Window?.Page; } }
        public PageValidationMode PageValidationMode { get; set; }
        public bool IsClean { get; set; }

        /// <summary>"/" + the last segment of the applet's namespace.</summary>
        public string PagePath
        {
            get
            {
                string ns = GetType().Namespace;
                return "/" + ns.Substring(ns.LastIndexOf('.') + 1);
            }
        }

        protected virtual string PageUrl { get { return null; } }
        #endregion

        #region Life (overridden by the applets)
        public virtual Result InitView() { return Result.Success; }
        public virtual Result InitView(object args) { return InitView(); }
        protected virtual Result InitialLoad() { return Result.Success; }
        protected virtual Result SetDefaultValues() { return Result.Success; }
        protected virtual void CleanUpStateSettings() { }
        protected virtual Result RetrieveStateSettings() { return Result.Success; }
        protected virtual void SaveStateSettings(bool final) { }
        public virtual Result DefaultSaveRule() { return Result.Success; }
        public virtual Result DefaultSelectRule() { return Result.Success; }
        public virtual Result DefaultSearchRule() { return Result.Success; }
        public virtual Result DefaultClearRule() { return Result.Success; }

        /// <summary>Ends the edit state of the view.</summary>
        public virtual Result DefaultUpdateRule()
        {
            Host.SetEditMode(Window, false);
            return Result.Success;
        }

        /// <summary>Enables the view's bound input controls.</summary>
        public virtual Result InfoEditButtonClicked(string editID)
        {
            Host.SetEditMode(Window, true);
            return Result.Success;
        }

        internal Result DoSetDefaultValues() { return SetDefaultValues(); }
        internal Result DoInitialLoad() { return InitialLoad(); }
        internal void DoCleanUp() { CleanUpStateSettings(); }

        /// <summary>A rule between reading and saving the state settings.</summary>
        internal Result DoRule(Func<Result> rule)
        {
            Result res = RetrieveStateSettings();
            res += rule();
            SaveStateSettings(false);
            return res;
        }
        #endregion

        #region State
        public object GetStateValue(string key) { return m_oState[key]; }

        public Result SaveStateValue(string key, object value)
        {
            m_oState[key] = value;
            return Result.Success;
        }

        public Result ClearStateValue(string key)
        {
            m_oState.Remove(key);
            return Result.Success;
        }
        #endregion

        #region Views and child applets
        public Result SetViewPage(string aspxPath) { return OpenModalWindow(aspxPath, 0, 0, null); }

        /// <summary>The window opens with this page when InitView returns.</summary>
        public Result OpenModalWindow(string url, int width, int height, string title)
        {
            ReqUrl = url;
            ReqTitle = title;
            return Result.Success;
        }

        public Result SwapView(string userControlContainerId, string ascxPath) { return Host.SwapView(this, userControlContainerId, ascxPath); }

        /// <summary>Opens the applet named; its CloseModalView calls onClosed with the values it returns.</summary>
        public Result CallChildApplet(string appletClassName, EventDelegate onClosed, params object[] initViewArgs)
        {
            return Host.Start(appletClassName, this, onClosed, initViewArgs);
        }

        public Result CloseModalView(params object[] returnValues) { return Host.Close(this, returnValues ?? new object[0]); }

        /// <summary>The flag is not passed on: the callback gets returnValues only.</summary>
        public Result CloseModalView(bool flag, params object[] returnValues) { return CloseModalView(returnValues); }

        public Result CloseView() { return Host.Close(this, null); }

        public object NewComponent(string moniker) { return ServerApplication.NewComponent(moniker, CurrentUser); }
        public object NewComponent(string moniker, AccessUser user) { return ServerApplication.NewComponent(moniker, user); }
        #endregion

        #region Controls
        private WebControlBase Find(string id) { return Window?.Find(id); }

        public System.Web.UI.Control FindControl(string id) { return Find(id); }
        public T FindControl<T>(string id) where T : System.Web.UI.Control { return Find(id) as T; }

        /// <summary>The client id of the control in the current view (the id itself when not found).</summary>
        public string GetDecoratedName(string id)
        {
            WebControlBase c = Find(id);
            return c != null ? c.ClientID : id;
        }

        public object GetControlValue(string id)
        {
            WebControlBase c = Find(id);
            return c != null ? AppHost.ValueOf(c) : null;
        }

        public object GetDecoratedControlValue(string id) { return GetControlValue(GetDecoratedName(id)); }

        /// <summary>The value of the first control whose client id contains partialId.</summary>
        public object GetControlValueContaining(string partialId)
        {
            WebControlBase c = Window?.FindContaining(partialId);
            return c != null ? AppHost.ValueOf(c) : null;
        }

        /// <summary>Sets the client value (kept until the control is loaded when it isn't there yet).</summary>
        public Result SetControlValue(string id, string value)
        {
            WebControlBase c = Find(id);
            if (c == null) Pending[id] = value;
            else Host.SetValue(Window, c, value);
            return Result.Success;
        }

        public Result SetControlValueContaining(string partialId, object value)
        {
            Host.SetValue(Window, Window.FindContaining(partialId), Convert.ToString(value, CultureInfo.InvariantCulture));
            return Result.Success;
        }

        /// <summary>Attributes: "enabled", "InfoViewerEnable" (enabled also outside edit mode), "DisabledCanEdit", "Visible".</summary>
        public Result SetControlAttribute(string id, string attribute, bool value)
        {
            Host.SetAttribute(Window, id, attribute, value);
            return Result.Success;
        }

        public Result EnableControl(string id, bool enabled) { return SetControlAttribute(id, "enabled", enabled); }

        public Result SetValidationMessage(string id, string message)
        {
            Host.SetValidation(Window, id, message);
            return Result.Success;
        }

        /// <summary>Required controls must have a value; sets their validation messages.</summary>
        public bool ValidatePageControls() { return Host.Validate(Window); }
        #endregion

        #region Messages and strings
        public Result OpenMessageBox(string message) { return Host.ShowMessage(message, null, null); }

        public Result OpenMessageBox(string message, CmdShowMessageBox.MessageBoxType type) { return OpenMessageBox(message); }

        public Result OpenMessageBox(string message, EventDelegate onClose, CmdShowMessageBox.MessageBoxButton buttons)
        {
            return Host.ShowMessage(message, new[] { "Yes", "No" }, onClose);
        }

        public Result OpenMessageBox(string message, CmdShowMessageBox.MessageBoxType type, EventDelegate onClose, CmdShowMessageBox.MessageBoxButton defaultButton)
        {
            return Host.ShowMessage(message, Buttons(type), onClose);
        }

        public Result OpenMessageBox(string message, CmdShowMessageBox.MessageBoxType type, int width, int height, bool resizable, string title, EventDelegate onClose)
        {
            return Host.ShowMessage(title + ": " + message, Buttons(type), onClose);
        }

        private static string[] Buttons(CmdShowMessageBox.MessageBoxType type)
        {
            return type == CmdShowMessageBox.MessageBoxType.YesNo ? new[] { "Yes", "No" } : new[] { "OK" };
        }

        public Result OpenErrorBox(Exception ex)
        {
            Host.Error(ex.Message);
            return Result.Success;
        }

        /// <summary>Reads the string of that key from Resources/&lt;Family&gt;.strings.xml.</summary>
        public Result LoadLocalString(out string text, string key, string[] args)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", PagePath.Substring(1) + ".strings.xml"));
            XmlNode e = doc.SelectSingleNode("/strings/string[@key='" + key + "']");
            text = e != null ? e.InnerText : key;
            return e != null ? Result.Success : Result.NoDataFound;
        }
        #endregion
    }

    public class ChildVisualApplet : VisualApplet
    {
    }

    public class InfoViewerApplet : VisualApplet
    {
    }
}
