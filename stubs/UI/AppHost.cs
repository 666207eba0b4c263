// Stands in for the maker's platform (Welririx): the application server and the browser in one (applet windows, views, rules).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Welririx.Core;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using WxPage = Welririx.UI.Web.Controls.Page;

namespace Welririx.UI.Web
{
    /// <summary>
    /// Runs applets as the server does and shows their windows as the browser does. Execute takes one user command
    /// (show, tree, set, click, select, menu, grid, answer, quit) and returns what the browser shows after it.
    /// </summary>
    public class AppHost
    {
        private const BindingFlags ANY = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private readonly TextWriter m_oOut;
        private readonly StringBuilder m_oPrinted = new StringBuilder();
        private readonly Queue<Action> m_oEvents = new Queue<Action>();
        private readonly List<Box> m_oBoxes = new List<Box>();
        private readonly HashSet<WebControlBase> m_oSetNow = new HashSet<WebControlBase>();
        private readonly Dictionary<WebControlBase, string> m_oBoundAtRule = new Dictionary<WebControlBase, string>();
        private Dictionary<WebControlBase, string> m_oBefore = new Dictionary<WebControlBase, string>();

        public AppHost(TextWriter output) { m_oOut = output; }

        #region What the browser shows
        /// <summary>The open windows, the first opened first; the last is on top.</summary>
        public List<Window> Windows { get; } = new List<Window>();
        public Window TopWindow { get { return Windows.Count > 0 ? Windows[Windows.Count - 1] : null; } }
        /// <summary>Message box texts and "error: ..." lines, newest last.</summary>
        public List<string> Messages { get; } = new List<string>();
        /// <summary>The text of the message box waiting for an answer.</summary>
        public string PendingMessage { get { return m_oBoxes.Count > 0 ? m_oBoxes[0].Text : null; } }

        public TreeNodeWeb ClientTree { get { return ShownTree?.ClientRoot; } }
        private Tree ShownTree { get { return Enumerable.Reverse(Windows).SelectMany(w => w.Controls.OfType<Tree>()).FirstOrDefault(t => t.ClientRoot != null); } }

        public string Value(string idOrClientId) { WebControlBase c = TopFind(idOrClientId); return c != null ? Display(c) : null; }
        public string ValidationMessage(string id) { WebControlBase c = TopFind(id); return c != null ? c.ValidationMessage : null; }
        public bool IsEnabled(string id) { WebControlBase c = TopFind(id); return c != null && c.Enabled; }
        public bool IsVisible(string id) { WebControlBase c = TopFind(id); return c != null && c.Visible; }
        private WebControlBase TopFind(string id) { return TopWindow?.Find(id); }
        #endregion

        #region User commands
        /// <summary>Starts the applet (InitView gets args) and shows its window.</summary>
        public Result Open(string appletClass, params object[] args)
        {
            Begin();
            Result res = Run(() => Start(appletClass, null, null, args));
            Drain();
            End();
            return res;
        }

        public string Execute(string commandLine)
        {
            Begin();
            Match m = Regex.Match(commandLine, @"^\s*(\S*)\s*(\S*)\s*(.*?)\s*$");
            string cmd = m.Groups[1].Value, id = m.Groups[2].Value, rest = m.Groups[3].Value;
            Window w = TopWindow;
            if (cmd == "quit") Quit();
            else if (cmd == "") { }
            else if (w == null) Error("no window is open");
            else if (m_oBoxes.Count > 0 && cmd != "answer" && cmd != "show" && cmd != "tree") Error("answer the message first: " + PendingMessage);
            else if (cmd == "show") Show(w);
            else if (cmd == "tree") ShowTree();
            else if (cmd == "set") UserSet(w, id, rest);
            else if (cmd == "click") UserClick(w, id);
            else if (cmd == "select") UserSelect(w, id);
            else if (cmd == "menu") UserMenu(w, id, rest);
            else if (cmd == "grid") UserGrid(w, id, rest);
            else if (cmd == "answer") Answer(id);
            else Error("unknown command " + cmd);
            Drain();
            return End();
        }

        private void UserSet(Window w, string id, string value)
        {
            WebControlBase c = Usable(w, id);
            if (c == null) return;
            if (!c.IsInput) { Error(id + " takes no value"); return; }
            DropDownBox dd = c as DropDownBox;
            if (c is CheckBox) value = Regex.IsMatch(value, "^(true|yes|y|1|on)$", RegexOptions.IgnoreCase) ? "true" : "false";
            else if (dd != null && dd.Items.Count > 0)
            {
                DropDownItem item = dd.Items.FirstOrDefault(i => i.Value == value) ?? dd.Items.FirstOrDefault(i => i.Text == value);
                if (item == null) { Error(id + " has no item " + value); return; }
                value = item.Value;
            }
            c.Val = value;
            if (c.OnChange != null) RaiseRule(w, c.OnChange, c.ClientID);
            string rule = c is CheckBox ? (value == "true" ? c.OnSelect : c.OnDeselect) : null;
            if (rule != null) RaiseRule(w, rule, c.ClientID);
            if (w.Applet.PageValidationMode == PageValidationMode.CONTROL_CHANGE && c.Required && value.Trim() == "")
                SetValidation(w, c.ClientID, (c.Label ?? c.ID) + " is required.");
        }

        private void UserClick(Window w, string id)
        {
            WebControlBase c = Usable(w, id);
            if (c == null) return;
            string rule = c is EditBox ? c.OnPopup : c is Button || c is Label ? c.OnClick : null;
            if (rule == null) { Error(id + " has no click rule"); return; }
            if (c is Button && ((Button)c).CausesValidation && !Validate(w)) return;
            if (rule == "InfoEditButtonClicked") SetEditMode(w, true);
            RaiseRule(w, rule, c.ClientID);
        }

        private void UserSelect(Window w, string node)
        {
            Tree t = TreeOf(w, node);
            if (t == null) return;
            t.State.SelectedNodeIds.Clear();
            t.State.SelectedNodeIds.Add(node);
            if (t.OnSelect != null) RaiseRule(w, t.OnSelect, t.ClientID);
        }

        private void UserMenu(Window w, string node, string handler)
        {
            Tree t = TreeOf(w, node);
            if (t == null) return;
            if (!FindNode(t.ClientRoot, node).ContextMenu.Items.Any(i => i.Event == handler)) { Error(node + " has no menu item " + handler); return; }
            t.State.ActionNodeId = node;
            RaiseRule(w, handler, t.ClientID);
        }

        private void UserGrid(Window w, string id, string rest)
        {
            WebControlBase c = Usable(w, id);
            Grid g = c as Grid;
            string[] p = rest.Split(new[] { ' ' }, 2);
            string op = p[0], key = p.Length > 1 ? p[1].Trim() : null;
            if (g == null) { if (c != null) Error(id + " is not a grid"); return; }
            GridState.Row row = key == null ? null : g.State.Rows.FirstOrDefault(r => Format(g.State.KeyOf(r)) == key);
            if (key != null && row == null) { Error(id + " has no row " + key); return; }
            string rule = op == "select" ? g.OnSelect : op == "add" ? g.OnAdd : op == "edit" ? g.OnEdit : op == "delete" ? g.OnDelete : null;
            int access = op == "add" ? g.AddAccessID : op == "edit" ? g.EditAccessID : op == "delete" ? g.DeleteAccessID : 0;
            if (op != "add" && row == null) { Error("grid " + op + " needs a row key"); return; }
            if (rule == null && op != "select") { Error(id + " has no " + op + " rule"); return; }
            if (access > 0 && !w.Applet.CurrentUser.HasAccess(access)) { Error("no right to " + op + " in " + id); return; }
            if (op == "delete") { g.State.DeletedKeys.Clear(); g.State.DeletedKeys.Add(g.State.KeyOf(row)); }
            else if (row != null) g.State.Select(row);
            if (rule != null && RaiseRule(w, rule, g.ClientID, op == "edit" ? key : null).IsSuccess && op == "delete") g.State.Rows.Remove(row);
        }

        private void Answer(string button)
        {
            Box box = m_oBoxes.FirstOrDefault();
            string b = box == null ? null : box.Buttons.FirstOrDefault(x => string.Equals(x, button, StringComparison.OrdinalIgnoreCase));
            if (b == null) { Error(box == null ? "no message waits for an answer" : "answer " + string.Join(" or ", box.Buttons)); return; }
            m_oBoxes.Remove(box);
            Raise(((VisualApplet)box.OnClose.Target).Window, null, () => box.OnClose(b));
        }

        private void Quit()
        {
            for (int i = Windows.Count - 1; i >= 0; i--) Windows[i].Applet.DoCleanUp();
            Windows.Clear();
            m_oBoxes.Clear();
        }

        /// <summary>The visible, enabled control of that id or client id in the window (an error line when not).</summary>
        private WebControlBase Usable(Window w, string id)
        {
            WebControlBase c = w.Find(id);
            string why = c == null ? "no control " + id : !c.Visible ? id + " is hidden" : !c.Enabled && !c.DisabledCanEdit ? id + " is disabled" : null;
            if (why != null) Error(why);
            return why == null ? c : null;
        }

        private Tree TreeOf(Window w, string node)
        {
            Tree t = w.Controls.OfType<Tree>().FirstOrDefault(x => x.Visible && FindNode(x.ClientRoot, node) != null);
            if (t == null) Error("no tree node " + node);
            return t;
        }
        #endregion

        #region Output
        internal void Print(string line) { m_oPrinted.AppendLine(line); }

        internal void Error(string message)
        {
            Messages.Add("error: " + message);
            Print("error: " + message);
        }

        internal Result ShowMessage(string text, string[] buttons, EventDelegate onClose)
        {
            Messages.Add(text);
            Print("message: " + text + (onClose != null ? " [" + string.Join("/", buttons) + "]" : ""));
            if (onClose != null) m_oBoxes.Add(new Box { Text = text, Buttons = buttons, OnClose = onClose });
            return Result.Success;
        }

        internal void SetValidation(Window w, string id, string message)
        {
            WebControlBase c = w.Find(id);
            if (c != null) c.ValidationMessage = message;
            Print("invalid " + (c != null ? c.ClientID : id) + ": " + message);
        }

        private void Begin()
        {
            m_oPrinted.Length = 0;
            m_oBefore = Windows.SelectMany(w => w.Controls).Where(HasValue).ToDictionary(c => c, Display);
        }

        /// <summary>Prints the changed values (and the non-empty values of controls shown new) and returns the output.</summary>
        private string End()
        {
            foreach (WebControlBase c in Windows.SelectMany(w => w.Controls).Where(x => HasValue(x) && !(x is Tree)))
            {
                string now = Display(c), was;
                bool known = m_oBefore.TryGetValue(c, out was);
                if (known ? now != was : (c.IsInput || c is Grid || c.Val != null) && now != "" && !(c is CheckBox && now == "false"))
                    Print("value " + c.ClientID + " = " + now);
            }
            string text = m_oPrinted.ToString();
            m_oOut.Write(text);
            m_oOut.Flush();
            return text;
        }

        private void Show(Window w)
        {
            Print("[" + w.Title + "]");
            foreach (WebControlBase c in w.Controls.Where(x => !(x is GridColumn)))
            {
                DropDownBox dd = c as DropDownBox;
                string items = dd != null && dd.Items.Count > 0 ? " {" + string.Join(", ", dd.Items.Select(i => i.Value + ":" + i.Text)) + "}" : "";
                Print(c.ClientID + " " + c.GetType().Name + " = " + Display(c) + items + (c.Enabled ? "" : " [disabled]") + (c.Visible ? "" : " [hidden]")
                    + (c.ValidationMessage != null ? " ! " + c.ValidationMessage : ""));
            }
        }

        private void ShowTree()
        {
            Tree t = ShownTree;
            if (t == null) Error("no tree is shown");
            else ShowNode(t, t.ClientRoot, "");
        }

        private void ShowNode(Tree t, TreeNodeWeb n, string indent)
        {
            string menu = n.ContextMenu.Items.Count > 0 ? " [" + string.Join(", ", n.ContextMenu.Items.Select(i => i.Text + "=" + i.Event)) + "]" : "";
            Print(indent + n.ID + " \"" + n.Text + "\"" + menu + (t.State.SelectedNodeIds.Contains(n.ID) ? " *" : ""));
            foreach (TreeNodeWeb c in n.Children) ShowNode(t, c, indent + "  ");
        }

        internal static bool HasValue(WebControlBase c) { return c.IsInput || c is Grid || c is Tree || c is Label; }

        /// <summary>The value the applet reads: GridState, TreeSelectionState or the client string.</summary>
        internal static object ValueOf(WebControlBase c)
        {
            Grid g = c as Grid;
            Tree t = c as Tree;
            return g != null ? (object)g.State : t != null ? (object)t.State : c.Val ?? c.Text ?? "";
        }

        internal static string Display(WebControlBase c)
        {
            Grid g = c as Grid;
            if (g != null)
                return string.Join("; ", g.State.Rows.Select(r => "[" + Format(g.State.KeyOf(r)) + "] " + string.Join(" | ",
                    g.Columns.Select(col => r.Cells.ContainsKey(col.Field) ? Format(r.Cells[col.Field].Value) : ""))));
            if (c is Tree) return string.Join(",", ((Tree)c).State.SelectedNodeIds.Cast<object>());
            if (c is UserControlContainer) return ((UserControlContainer)c).ViewPath ?? "";
            return c.Val ?? c.Text ?? "";
        }
        #endregion

        #region Applets and windows
        /// <summary>Creates the applet, SetDefaultValues, the InitView that fits args, then its window and InitialLoad.</summary>
        internal Result Start(string className, VisualApplet parent, EventDelegate callback, object[] args)
        {
            VisualApplet a = (VisualApplet)Activator.CreateInstance(ServerApplication.FindType(className), true);
            a.Host = this;
            a.Parent = parent;
            a.Callback = callback;
            a.ParentSource = parent?.VContext.SourceID;
            Result res = a.DoSetDefaultValues() + Invoke(a, "InitView", args ?? new object[0]);
            if (a.ReqUrl == null) return res;

            Window w = new Window(a, a.ReqTitle);
            a.Window = w;
            w.Page = (WxPage)Attach(w, a.ReqUrl, "");
            Windows.Add(w);
            Print("window+ " + w.Title);
            return res + a.DoInitialLoad();
        }

        /// <summary>Closes the applet's window, cleans its state and, given values, calls its callback (SourceID back at the opener).</summary>
        internal Result Close(VisualApplet a, object[] values)
        {
            if (Windows.Remove(a.Window)) Print("window- " + a.Window.Title);
            a.DoCleanUp();
            if (values == null || a.Callback == null) return Result.Success;
            a.Parent.VContext.SourceID = a.ParentSource;
            NewRequest(a.Parent);
            return a.Callback(values);
        }

        /// <summary>Runs a rule of the window's applet: post values, rule, refresh, client commands.</summary>
        private Result Raise(Window w, string sourceId, Func<Result> rule)
        {
            VisualApplet a = w.Applet;
            if (sourceId != null) a.VContext.SourceID = sourceId;
            NewRequest(a);
            m_oSetNow.Clear();
            foreach (WebControlBase c in w.Controls) c.ValidationMessage = null;
            return Run(() =>
            {
                Post(w);
                m_oBoundAtRule.Clear();
                foreach (Window x in Windows)
                    foreach (WebControlBase c in x.Controls.Where(y => y.Bind != null && !(y is Grid)))
                    {
                        object v;
                        if (ReadBind(x.Applet, c.Bind, out v)) m_oBoundAtRule[c] = Format(v);
                    }
                return a.DoRule(rule);
            });
        }

        /// <summary>Runs the work (a failure or exception is shown as an error), then refreshes the windows.</summary>
        private Result Run(Func<Result> work)
        {
            Result res;
            try { res = work(); }
            catch (Exception ex)
            {
                while (ex is TargetInvocationException) ex = ex.InnerException;
                res = new Result(-1, ResultSeverity.ERROR, ex.GetType().Name + ": " + ex.Message);
            }
            if (!res.IsSuccess) Error(res.Message);
            Flush();
            return res;
        }

        /// <summary>The server makes a new applet object for each request: the module's own fields start as a new one's and values set
        /// for controls not shown are gone (CompList and state stay).</summary>
        private static void NewRequest(VisualApplet a)
        {
            a.Pending.Clear();
            object fresh = Activator.CreateInstance(a.GetType(), true);
            for (Type t = a.GetType(); t != null && t.Assembly != typeof(VisualApplet).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(ANY).Where(x => !x.IsStatic && !x.IsInitOnly))
                    f.SetValue(a, f.GetValue(fresh));
        }

        private Result RaiseRule(Window w, string name, string sourceId, object arg = null)
        {
            return Raise(w, sourceId, () => Invoke(w.Applet, name, new object[0]) ?? Invoke(w.Applet, name, new[] { arg ?? sourceId })
                ?? new Result(-1, ResultSeverity.ERROR, "No rule " + name + " in " + w.Applet.GetType().Name + "."));
        }

        /// <summary>Calls the most derived public method of that name whose parameters fit args (a lone object[] parameter takes them all);
        /// null when none fits.</summary>
        private static Result Invoke(object target, string name, object[] args)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(x => x.Name == name))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && ps[0].ParameterType == typeof(object[])) return (Result)m.Invoke(target, new object[] { args });
                    if (ps.Length == args.Length && !ps.Where((p, i) => args[i] == null ? p.ParameterType.IsValueType : !p.ParameterType.IsInstanceOfType(args[i])).Any())
                        return (Result)m.Invoke(target, args);
                }
            return null;
        }

        /// <summary>Refreshes (a value the rule set that its bound property can't take stays unless the rule changed that property),
        /// renders and delivers the client commands of every open window.</summary>
        private void Flush()
        {
            foreach (Window w in Windows.ToArray())
            {
                foreach (WebControlBase c in w.Controls)
                {
                    object v;
                    string was;
                    if (c.Bind != null && !(c is Grid) && ReadBind(w.Applet, c.Bind, out v)
                        && (!m_oSetNow.Contains(c) || m_oBoundAtRule.TryGetValue(c, out was) && was != Format(v))) c.Val = Format(v);
                }
                foreach (Tree t in w.Controls.OfType<Tree>()) if (t.ClientRoot == null) t.ClientRoot = t.RootNode.Clone();
                foreach (Grid g in w.Controls.OfType<Grid>()) Render(w, g);
                ClientCommand[] cmds = w.Page.Commands.ToArray();
                w.Page.Commands.Clear();
                foreach (ClientCommand cmd in cmds) Deliver(w, cmd);
            }
        }

        /// <summary>Runs the events the client queued (scripts, device answers) one by one.</summary>
        private void Drain()
        {
            for (int n = 0; m_oEvents.Count > 0; n++)
            {
                if (n == 100) { m_oEvents.Clear(); Error("too many queued events"); break; }
                m_oEvents.Dequeue()();
            }
        }

        private void Deliver(Window w, ClientCommand cmd)
        {
            if (cmd is CmdAddTreeNode || cmd is CmdTreeReplaceNode || cmd is CmdTreeDeleteNode || cmd is CmdTreeSelectNode || cmd is CmdTreeCollapseNode)
            {
                Tree t = w.Find(cmd.A) as Tree;
                TreeNodeWeb node = t != null ? FindNode(t.ClientRoot, cmd.B) : null, parent = t != null ? FindParent(t.ClientRoot, cmd.B) : null;
                if (node == null) Error("no tree node " + cmd.B);
                else if (cmd is CmdAddTreeNode)
                {
                    node.Children.Add(cmd.Node.Clone());
                    Print("tree+ " + cmd.Node.ID + " under " + node.ID + " \"" + cmd.Node.Text + "\"");
                }
                else if (cmd is CmdTreeReplaceNode)
                {
                    parent.Children[parent.Children.IndexOf(node)] = cmd.Node.Clone();
                    Print("tree= " + node.ID + " \"" + cmd.Node.Text + "\"");
                }
                else if (cmd is CmdTreeDeleteNode)
                {
                    parent.Children.Remove(node);
                    t.State.SelectedNodeIds.Remove(node.ID);
                    Print("tree- " + node.ID);
                }
                else if (cmd is CmdTreeSelectNode)
                {
                    t.State.SelectedNodeIds.Clear();
                    t.State.SelectedNodeIds.Add(node.ID);
                    Print("tree> " + node.ID);
                }
            }
            else if (cmd is CmdSetControlValue) SetValue(w, w.Find(cmd.A), cmd.B);
            else if (cmd is CmdSetControlAttribute) SetAttribute(w, cmd.A, cmd.B, cmd.Flag);
            else if (cmd is CmdUpdateRecordSuccess) SetEditMode(w, false);
            else if (cmd is CmdRenderScript)
            {
                Match m = Regex.Match(cmd.A, @"queueEvent\(\s*""([^""]+)""\s*,\s*""([^""]*)""");
                m_oEvents.Enqueue(() => RaiseRule(w, m.Groups[1].Value, m.Groups[2].Value));
            }
            else if (cmd is CmdLoadDeviceClient) m_oEvents.Enqueue(() => RaiseRule(w, cmd.A, null, true));
            else if (cmd is CmdSendDeviceClientCommand) m_oEvents.Enqueue(() => RaiseRule(w, cmd.A, null, Infor.Devices.DeviceClient.Respond(cmd.B)));
        }

        private static TreeNodeWeb FindNode(TreeNodeWeb n, string id)
        {
            if (n == null || n.ID == id) return n;
            return n.Children.Select(c => FindNode(c, id)).FirstOrDefault(x => x != null);
        }

        private static TreeNodeWeb FindParent(TreeNodeWeb n, string id)
        {
            if (n == null || n.Children.Any(c => c.ID == id)) return n;
            return n.Children.Select(c => FindParent(c, id)).FirstOrDefault(x => x != null);
        }
        #endregion

        #region Controls
        /// <summary>A value a rule sets: it goes into the bound property as a post would; one that can't stays on screen.</summary>
        internal void SetValue(Window w, WebControlBase c, string value)
        {
            c.Val = value;
            if (Store(w.Applet, c) == true) m_oSetNow.Remove(c);
            else m_oSetNow.Add(c);
        }

        internal void SetAttribute(Window w, string id, string attribute, bool value)
        {
            WebControlBase c = w.Find(id);
            if (c == null) return;
            switch (attribute.ToLowerInvariant())
            {
                case "enabled": c.Enabled = value; break;
                case "infoviewerenable": c.InfoViewerEnable = value; c.Enabled = value; break;
                case "disabledcanedit": c.DisabledCanEdit = value; break;
                case "visible": c.Visible = value; break;
            }
        }

        /// <summary>Edit mode of an InfoViewer window (one with an InfoEditButtonClicked button): bound inputs enabled.</summary>
        internal void SetEditMode(Window w, bool on)
        {
            if (!HasEditButton(w)) return;
            w.EditMode = on;
            foreach (WebControlBase c in w.Controls.Where(x => x.IsInput && x.Bind != null))
            {
                if (on && c.MarkupEnabled) c.Enabled = true;
                else if (!on && !c.InfoViewerEnable) c.Enabled = false;
            }
        }

        private static bool HasEditButton(Window w) { return w.Controls.Any(c => c is Button && c.OnClick == "InfoEditButtonClicked"); }

        internal bool Validate(Window w)
        {
            bool ok = true;
            foreach (WebControlBase c in w.Controls.Where(x => x.IsInput && x.Required && x.Visible && (x.Val ?? "").Trim() == ""))
            {
                SetValidation(w, c.ClientID, (c.Label ?? c.ID) + " is required.");
                ok = false;
            }
            return ok;
        }

        /// <summary>Posts the values of the visible, enabled bound inputs into the component properties.</summary>
        private void Post(Window w)
        {
            foreach (WebControlBase c in w.Controls.Where(x => x.IsInput && x.Bind != null && x.Visible && (x.Enabled || x.DisabledCanEdit)))
                if (Store(w.Applet, c) == false) { SetValidation(w, c.ClientID, "Invalid value."); m_oSetNow.Add(c); }
        }

        /// <summary>Puts the control's value into its bound property: true when it is there, false when the property can't take
        /// it, null when the control has no settable bound property.</summary>
        private static bool? Store(VisualApplet a, WebControlBase c)
        {
            object owner, v;
            PropertyInfo p;
            if (c.Bind == null || c is Grid || !Resolve(a, c.Bind, out owner, out p, out v) || p.GetSetMethod() == null) return null;
            if (Format(v) == (c.Val ?? "")) return true;
            try { p.SetValue(owner, Parse(c.Val ?? "", p.PropertyType), null); return true; }
            catch (Exception) { return false; }
        }

        private static bool ReadBind(VisualApplet a, string bind, out object value)
        {
            object owner;
            PropertyInfo p;
            return Resolve(a, bind, out owner, out p, out value);
        }

        /// <summary>"CompListId.Property[.Property...]": the value, its owner and property.</summary>
        private static bool Resolve(VisualApplet a, string bind, out object owner, out PropertyInfo prop, out object value)
        {
            string[] parts = bind.Split('.');
            value = a.CompList.GetByID(parts[0]);
            owner = null;
            prop = null;
            for (int i = 1; i < parts.Length; i++)
            {
                if (value == null) return false;
                owner = value;
                prop = owner.GetType().GetProperty(parts[i]);
                if (prop == null) return false;
                value = prop.GetValue(owner, null);
            }
            return true;
        }

        internal static string Format(object v)
        {
            if (v == null) return "";
            if (v is bool) return (bool)v ? "true" : "false";
            if (v is DateTime)
            {
                DateTime d = (DateTime)v;
                return d == DateTime.MinValue ? "" : d.ToString(d.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            IFormattable f = v as IFormattable;
            return f != null ? f.ToString(null, CultureInfo.InvariantCulture) : v.ToString();
        }

        private static object Parse(string s, Type t)
        {
            if (t == typeof(string)) return s;
            if (t == typeof(bool)) return Regex.IsMatch(s, "^(true|y|yes|1|on)$", RegexOptions.IgnoreCase);
            if (t.IsEnum) { int n; return int.TryParse(s, out n) ? Enum.ToObject(t, n) : Enum.Parse(t, s, true); }
            if (t == typeof(DateTime)) return s.Trim() == "" ? DateTime.MinValue : DateTime.Parse(s, CultureInfo.InvariantCulture);
            return Convert.ChangeType(s.Trim() == "" ? "0" : s, t, CultureInfo.InvariantCulture);
        }

        /// <summary>Rows from the bound collection (when it is to be read), sorted by SortColumn.</summary>
        private static void Render(Window w, Grid g)
        {
            object coll;
            if (g.State.NeedsRead && g.Bind != null && ReadBind(w.Applet, g.Bind, out coll) && coll is System.Collections.IEnumerable)
            {
                g.State.Rows.Clear();
                foreach (object item in (System.Collections.IEnumerable)coll)
                {
                    GridState.Row row = new GridState.Row();
                    foreach (string f in g.Columns.Select(c => c.Field).Concat(new[] { g.KeyColumn }))
                    {
                        object o = item;
                        foreach (string part in f.Split('.'))
                        {
                            PropertyInfo p = o == null ? null : o.GetType().GetProperty(part);
                            o = p != null ? p.GetValue(o, null) : null;
                        }
                        row.Cells[f] = new GridState.Cell { Value = o };
                    }
                    g.State.Rows.Add(row);
                }
                g.State.Select(null);
            }
            g.State.NeedsRead = false;
            if (g.SortColumn != null)
                g.State.Rows.Sort((x, y) => string.Compare(Format(x.Cells[g.SortColumn].Value), Format(y.Cells[g.SortColumn].Value), StringComparison.OrdinalIgnoreCase));
        }
        #endregion

        #region Views (markup)
        internal Result SwapView(VisualApplet a, string containerId, string path)
        {
            UserControlContainer ucc = (UserControlContainer)a.Window.Find(containerId);
            Attach(a.Window, path, ucc.ClientID + "_");
            ucc.ViewPath = path;
            Print("view " + ucc.ClientID + " <- " + path);
            return Result.Success;
        }

        /// <summary>Reads the markup file of the virtual path, replaces the controls of the prefix with its controls, creates its
        /// code-behind (returned), sets fields, Init and Load.</summary>
        private object Attach(Window w, string url, string prefix)
        {
            string text = Regex.Replace(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Web", url.TrimStart('/'))),
                "<%--.*?--%>", "", RegexOptions.Singleline);
            Dictionary<string, string> dir = Attributes(Regex.Match(text, @"<%@\s*(?:Page|Control)\b(.*?)%>", RegexOptions.Singleline).Groups[1].Value);
            object codeBehind = Activator.CreateInstance(ServerApplication.FindType(dir["Inherits"]), true);
            w.Controls.RemoveAll(c => c.ClientID.StartsWith(prefix));
            string title;
            if (w.Title == null && dir.TryGetValue("Title", out title)) w.Title = title;

            Stack<object> open = new Stack<object>();
            open.Push(null);
            foreach (Match m in Regex.Matches(text, @"<(/?)wx:(\w+)((?:\s+[\w.:-]+\s*=\s*""[^""]*"")*)\s*(/?)>"))
            {
                if (m.Groups[1].Value == "/") { open.Pop(); continue; }
                object c = Create(w, m.Groups[2].Value, Attributes(m.Groups[3].Value), open.Peek(), prefix);
                if (m.Groups[4].Value != "/") open.Push(c);
            }
            bool viewMode = HasEditButton(w) && !w.EditMode;
            foreach (WebControlBase c in w.Controls.Where(x => x.ClientID.StartsWith(prefix)))
            {
                if (viewMode && c.IsInput && c.Bind != null) c.Enabled = false;
                FieldInfo f = codeBehind.GetType().GetField(c.ID, ANY);
                if (f != null) f.SetValue(codeBehind, c);
            }
            typeof(System.Web.UI.Control).GetMethod("OnInit", ANY).Invoke(codeBehind, new object[] { EventArgs.Empty });
            typeof(System.Web.UI.Control).GetMethod("OnLoad", ANY).Invoke(codeBehind, new object[] { EventArgs.Empty });
            return codeBehind;
        }

        /// <summary>Creates the control of a wx: tag under its parent; registers it in the window and gives it its first value.</summary>
        private static object Create(Window w, string tag, Dictionary<string, string> attrs, object parent, string prefix)
        {
            if (tag == "MenuCommand")
            {
                ((TreeNodeWeb)parent).ContextMenu.Add(new MenuCommand(attrs["Text"], attrs["Event"]));
                return null;
            }
            Type t = typeof(WebControlBase).Assembly.GetType("Welririx.UI.Web.Controls." + tag);
            WebControlBase c = (WebControlBase)Activator.CreateInstance(t);
            foreach (KeyValuePair<string, string> a in attrs)
            {
                PropertyInfo p = t.GetProperty(a.Key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (p != null) p.SetValue(c, Parse(a.Value, p.PropertyType), null);
            }
            c.MarkupEnabled = c.Enabled;
            if (c is TreeNodeWeb)
            {
                if (parent is Tree) ((Tree)parent).RootNode = (TreeNodeWeb)c;
                else if (parent is TreeNodeWeb) ((TreeNodeWeb)parent).Children.Add((TreeNodeWeb)c);
                return c;
            }
            if (c is DropDownItem)
            {
                ((DropDownBox)parent).Items.Add((DropDownItem)c);
                return c;
            }
            if (c is GridColumn) ((Grid)parent).Columns.Add((GridColumn)c);
            c.m_sClientId = prefix + c.ID;
            object v;
            if (c.Bind != null && !(c is Grid) && ReadBind(w.Applet, c.Bind, out v)) c.Val = Format(v);
            else if (c.IsInput) c.Val = c.Default ?? (c is CheckBox ? "false" : "");
            string s;
            if (w.Applet.Pending.TryGetValue(c.ID, out s) || w.Applet.Pending.TryGetValue(c.ClientID, out s))
            {
                c.Val = s;
                w.Applet.Pending.Remove(c.ID);
                w.Applet.Pending.Remove(c.ClientID);
            }
            w.Controls.Add(c);
            return c;
        }

        private static Dictionary<string, string> Attributes(string text)
        {
            Dictionary<string, string> d = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (Match m in Regex.Matches(text, @"([\w.:-]+)\s*=\s*""([^""]*)"""))
                d[m.Groups[1].Value] = m.Groups[2].Value;
            return d;
        }
        #endregion

        /// <summary>A window of the browser: an applet's page with the views swapped into it.</summary>
        public class Window
        {
            internal readonly List<WebControlBase> Controls = new List<WebControlBase>();
            internal bool EditMode;

            internal Window(VisualApplet applet, string title) { Applet = applet; Title = title; }

            public string Title { get; internal set; }
            public VisualApplet Applet { get; }
            public WxPage Page { get; internal set; }

            internal WebControlBase Find(string id)
            {
                return Controls.FirstOrDefault(c => c.ClientID == id) ?? Controls.FirstOrDefault(c => c.ID == id);
            }

            internal WebControlBase FindContaining(string part)
            {
                return Controls.FirstOrDefault(c => HasValue(c) && c.ClientID.Contains(part));
            }
        }

        private class Box
        {
            public string Text;
            public string[] Buttons;
            public EventDelegate OnClose;
        }
    }
}
