// Stands in for the maker's platform (Welririx): the popup that lists the formulas of an owner's event.
using System.Data;
using Welririx.Core;
using Welririx.Core.Security;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.EventMaintenance
{
    /// <summary>Lists the formulas (event handlers) of an owner/event; closes with the chosen HandlerKey.</summary>
    public class FormulaPopupApplet : ChildVisualApplet
    {
        private const string m_sGrid = "grdFormulas";

        public Result InitView(bool bUseTitle, string owner, string evtName, int selectedIdent, string sPopupTitle,
                               int nAddAccess, int nUpdAccess, int nDelAccess)
        {
            this.SaveStateValue("owner", owner);
            this.SaveStateValue("event", evtName);
            return this.OpenModalWindow(PagePath + "/FormulaPopup.aspx", 600, 286, sPopupTitle);
        }

        protected override Result InitialLoad()
        {
            Result res = Result.Success;
            res += base.InitialLoad();
            res += RefreshGrid();
            return res;
        }

        /// <summary>Closes with the selected formula's HandlerKey (an int).</summary>
        public Result OnSelect()
        {
            GridState gs = this.GetControlValue(m_sGrid) as GridState;
            if (gs == null || gs.SelectedKey == null)
                return this.OpenMessageBox("Select a formula.");
            return this.CloseModalView(Converter.CastToInt(gs.SelectedKey));
        }

        public Result OnNewFormula()
        {
            return this.CallChildApplet("Welririx.EventMaintenance.CodeEventApplet", new EventDelegate(this.RefreshGrid),
                (string)this.GetStateValue("owner"), (string)this.GetStateValue("event"), "component");
        }

        /// <summary>Shows the owner/event's formulas: dispName = HandlerDisplayName, intName = HandlerKey.</summary>
        public Result RefreshGrid(params object[] args)
        {
            Result res = Result.Success;
            DataTable dt = new DataTable();
            dt.Columns.Add("dispName");
            dt.Columns.Add("intName", typeof(int));
            foreach (IEventHandler handler in Formulas((string)this.GetStateValue("owner"), (string)this.GetStateValue("event"), this.CurrentUser, ref res))
                dt.Rows.Add(handler.HandlerDisplayName, handler.HandlerKey);
            ((GridState)this.GetControlValue(m_sGrid)).AddData(dt, false);
            return res;
        }

        public Result OnCancel()
        {
            return this.CloseModalView();
        }

        /// <summary>The formulas (event handlers) of the owner's event.</summary>
        internal static IEventHandlerCollection Formulas(string owner, string evtName, AccessUser user, ref Result res)
        {
            IWelririxEvent evt = ServerApplication.NewComponent("Welririx.Core.WelririxEvent", null, user) as IWelririxEvent;
            evt.ProductFamilyName = Moniker.GetFamilyName(owner);
            evt.BusinessObjectName = Moniker.GetCompName(owner);
            evt.Name = evtName;
            res += evt.Load();
            return evt.AssociatedEvents;
        }
    }
}
