// Stands in for the maker's platform (Welririx): web pages, controls, grid and tree state, client commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Welririx.Core;
using Welririx.Core.Data.Paging;

namespace Welririx.UI.Web.Controls
{
    /// <summary>A page of an applet's window; collects the client commands of the current request.</summary>
    public class Page : System.Web.UI.Page
    {
        internal readonly List<ClientCommand> Commands = new List<ClientCommand>();

        public Result AddCommand(ClientCommand cmd)
        {
            Commands.Add(cmd);
            return Result.Success;
        }
    }

    public class InfoViewerPage : Page
    {
    }

    /// <summary>Base of the controls: markup attributes, client id and client value.</summary>
    public class WebControlBase : System.Web.UI.WebControls.WebControl
    {
        internal string m_sClientId;
        internal string Val;
        internal string ValidationMessage;
        internal bool MarkupEnabled = true, InfoViewerEnable, DisabledCanEdit;

        public override string ClientID { get { return m_sClientId ?? ID; } }
        public string Text { get; set; }
        public string Label { get; set; }
        public string Bind { get; set; }
        public bool Required { get; set; }
        public string Default { get; set; }
        public string OnChange { get; set; }
        public string OnClick { get; set; }
        public string OnPopup { get; set; }
        public string OnSelect { get; set; }
        public string OnDeselect { get; set; }
        public string OnAdd { get; set; }
        public string OnEdit { get; set; }
        public string OnDelete { get; set; }

        /// <summary>True for controls the user types in, ticks or chooses (posted with each request).</summary>
        internal bool IsInput { get { return this is EditBox || this is CheckBox || this is HTMLComments || this is DropDownBox; } }
    }

    public class EditBox : WebControlBase { }
    public class CheckBox : WebControlBase { }
    public class HTMLComments : WebControlBase { }
    /// <summary>CausesValidation: the browser checks the window's required controls before it posts the click.</summary>
    public class Button : WebControlBase { public bool CausesValidation { get; set; } }
    public class Label : WebControlBase { }
    public class GroupBox : WebControlBase { }
    public class GroupArea : WebControlBase { }
    public class NavigationBar : WebControlBase { }
    public class GridColumn : WebControlBase { public string Field { get; set; } }

    public class UserControlContainer : WebControlBase
    {
        internal string ViewPath;
    }

    public class DropDownItem : WebControlBase
    {
        public string Value { get; set; }
        public string Image { get; set; }
    }

    public class DropDownBox : WebControlBase
    {
        internal readonly List<DropDownItem> Items = new List<DropDownItem>();

        public Result AddItem(DropDownItem item)
        {
            Items.Add(item);
            return Result.Success;
        }

        public string SelectedValue { set { Val = value; } }

        /// <summary>The value shown while nothing is chosen.</summary>
        public string DefaultValue { set { if (string.IsNullOrEmpty(Val)) Val = value; } }
    }

    public class RadioButtonArray : DropDownBox { }

    public class Grid : WebControlBase
    {
        internal readonly GridState State;
        internal readonly List<GridColumn> Columns = new List<GridColumn>();

        public Grid() { State = new GridState(this); }

        public string KeyColumn { get; set; }
        public string SortColumn { get; set; }
        public int AddAccessID { get; set; }
        public int EditAccessID { get; set; }
        public int DeleteAccessID { get; set; }

        public Result AddData(DataTable table) { return State.AddData(table, false); }
        public Result AddData(DataTablePager pager) { return State.AddData(pager); }
    }

    /// <summary>The client value of a grid: its rows, the selection and the deleted keys.</summary>
    public sealed class GridState
    {
        private readonly Grid m_oGrid;
        internal readonly List<Row> Rows = new List<Row>();
        internal bool NeedsRead = true;

        internal GridState(Grid grid) { m_oGrid = grid; }

        public List<Row> SelectedRows { get; } = new List<Row>();
        public object SelectedKey { get; internal set; }
        public ArrayList DeletedKeys { get; } = new ArrayList();

        /// <summary>Shows the rows of the table.</summary>
        public Result AddData(DataTable table, bool append)
        {
            Rows.Clear();
            foreach (DataRow r in table.Rows)
            {
                Row row = new Row();
                foreach (DataColumn c in table.Columns)
                    row.Cells[c.ColumnName] = new Cell { Value = r[c] is DBNull ? null : r[c] };
                Rows.Add(row);
            }
            NeedsRead = false;
            Select(null);
            return Result.Success;
        }

        public Result AddData(DataTablePager pager) { return AddData(pager.Table, false); }

        /// <summary>Re-reads the rows from the bound collection when the page is rendered.</summary>
        public Result Refresh(bool reload)
        {
            NeedsRead = true;
            return Result.Success;
        }

        /// <summary>Selected key -> (column -> value) of each selected row.</summary>
        public Hashtable GetSelectedList()
        {
            Hashtable list = new Hashtable();
            foreach (Row row in SelectedRows)
            {
                Hashtable cells = new Hashtable();
                foreach (KeyValuePair<string, Cell> c in row.Cells) cells[c.Key] = c.Value.Value;
                list[KeyOf(row) ?? ""] = cells;
            }
            return list;
        }

        internal object KeyOf(Row row)
        {
            Cell c;
            return row.Cells.TryGetValue(m_oGrid.KeyColumn, out c) ? c.Value : null;
        }

        internal void Select(Row row)
        {
            SelectedRows.Clear();
            if (row != null) SelectedRows.Add(row);
            SelectedKey = row == null ? null : KeyOf(row);
        }

        public class Row
        {
            public Dictionary<string, Cell> Cells { get; } = new Dictionary<string, Cell>(StringComparer.OrdinalIgnoreCase);
        }

        public class Cell
        {
            public object Value { get; internal set; }
        }
    }

    public class Tree : WebControlBase
    {
        internal readonly TreeSelectionState State = new TreeSelectionState();
        internal TreeNodeWeb ClientRoot;

        public TreeNodeWeb RootNode { get; internal set; }
    }

    public class TreeNodeWeb : WebControlBase
    {
        public TreeNodeWeb() { }
        public TreeNodeWeb(string id, string text) { ID = id; Text = text; }

        public MenuCommandCollection ContextMenu { get; } = new MenuCommandCollection();
        public List<TreeNodeWeb> Children { get; } = new List<TreeNodeWeb>();
        public bool IsInitiallyExpanded { get; set; }
        public string IconUrl { get; set; }
        public bool MightHaveChildren { get; set; }

        internal TreeNodeWeb Clone()
        {
            TreeNodeWeb n = new TreeNodeWeb(ID, Text);
            foreach (MenuCommand m in ContextMenu) n.ContextMenu.Add(m);
            foreach (TreeNodeWeb c in Children) n.Children.Add(c.Clone());
            return n;
        }
    }

    public class TreeSelectionState
    {
        public ArrayList SelectedNodeIds { get; } = new ArrayList();
        public string ActionNodeId { get; internal set; }
    }

    public class MenuCommand
    {
        public MenuCommand(string text, string eventName) { Text = text; Event = eventName; }

        public string Text { get; }
        public string Event { get; }
    }

    public class MenuCommandCollection : IEnumerable
    {
        internal readonly List<MenuCommand> Items = new List<MenuCommand>();

        public void Add(MenuCommand command) { Items.Add(command); }
        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
    }

    #region Client commands
    /// <summary>A command for the browser, delivered after the rule that added it.</summary>
    public class ClientCommand
    {
        internal string A, B;
        internal bool Flag;
        internal TreeNodeWeb Node;
    }

    public class CmdSetInternalButtonDisabled : CmdSetControlAttribute
    {
        public CmdSetInternalButtonDisabled(string buttonId, bool disabled) : base(buttonId, "enabled", !disabled) { }
    }

    public class CmdSetInternalButtonAlternateState : ClientCommand
    {
        public CmdSetInternalButtonAlternateState(string viewId, string buttonId, bool alternate) { }
    }

    public class CmdRenderScript : ClientCommand
    {
        public CmdRenderScript(string script) { A = script; }
    }

    public class CmdSendDeviceClientCommand : ClientCommand
    {
        public CmdSendDeviceClientCommand(string instanceId, string appletClass, string callbackMethod, string deviceName, string serializedCommand)
        { A = callbackMethod; B = serializedCommand; }
    }

    public class CmdLoadDeviceClient : ClientCommand
    {
        public CmdLoadDeviceClient(string instanceId, string appletClass, string callbackMethod) { A = callbackMethod; }
    }

    public class CmdSetControlAttribute : ClientCommand
    {
        public CmdSetControlAttribute(string controlId, string attribute, bool value) { A = controlId; B = attribute; Flag = value; }
    }

    public class CmdUpdateRecordSuccess : ClientCommand
    {
    }

    public class CmdSetControlValue : ClientCommand
    {
        public CmdSetControlValue(string controlId, string value) { A = controlId; B = value; }
    }

    public class CmdSetDropDownBoxSelectedValue : CmdSetControlValue
    {
        public CmdSetDropDownBoxSelectedValue(string controlId, string value) : base(controlId, value) { }
    }

    public class CmdAddTreeNode : ClientCommand
    {
        public CmdAddTreeNode(string treeId, string parentNodeId, TreeNodeWeb node) { A = treeId; B = parentNodeId; Node = node; }
    }

    public class CmdTreeReplaceNode : ClientCommand
    {
        public CmdTreeReplaceNode(string treeId, string nodeId, TreeNodeWeb node) { A = treeId; B = nodeId; Node = node; }
    }

    public class CmdTreeDeleteNode : ClientCommand
    {
        public CmdTreeDeleteNode(string treeId, string nodeId) { A = treeId; B = nodeId; }
    }

    public class CmdTreeSelectNode : ClientCommand
    {
        public CmdTreeSelectNode(string treeId, string nodeId) { A = treeId; B = nodeId; }
    }

    public class CmdTreeCollapseNode : ClientCommand
    {
        public CmdTreeCollapseNode(string treeId, string nodeId) { A = treeId; B = nodeId; }
    }

    /// <summary>Message boxes are opened by the applet (OpenMessageBox); these are their kinds and buttons.</summary>
    public class CmdShowMessageBox : ClientCommand
    {
        public enum MessageBoxType { OK, YesNo }
        public enum MessageBoxButton { YESNO, Yes }
    }
    #endregion
}
