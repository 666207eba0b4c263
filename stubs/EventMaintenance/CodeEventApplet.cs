// Stands in for the maker's platform (Welririx): names a new formula of an owner's event, or renames one.
using Welririx.Core;
using Welririx.UI.Web;

namespace Welririx.EventMaintenance
{
    /// <summary>Stores a formula (EventHandler row) for an owner/event under the name the user gives.</summary>
    public class CodeEventApplet : ChildVisualApplet
    {
        private const string m_sName = "ebDisplayName";

        /// <summary>A new formula for the owner's event.</summary>
        public Result InitView(string owner, string evtName, string kind)
        {
            return Open(owner, evtName, 1, "New Formula");
        }

        /// <summary>Renames the owner/event formula whose key or display name is methodName.</summary>
        public Result InitView(string owner, string evtName, string kind, string code, string methodName)
        {
            Result res = Result.Success;
            foreach (IEventHandler handler in FormulaPopupApplet.Formulas(owner, evtName, this.CurrentUser, ref res))
            {
                if (handler.HandlerKey.ToString() == methodName || handler.HandlerDisplayName == methodName)
                    return res + this.SetControlValue(m_sName, handler.HandlerDisplayName) + Open(owner, evtName, handler.HandlerKey, "Edit Formula");
            }
            return new Result(-1, ResultSeverity.ERROR, "No formula '" + methodName + "' for " + evtName + ".");
        }

        private Result Open(string owner, string evtName, int handlerKey, string title)
        {
            this.SaveStateValue("owner", owner);
            this.SaveStateValue("event", evtName);
            this.SaveStateValue("handlerKey", handlerKey);
            return this.OpenModalWindow(PagePath + "/CodeEvent.aspx", 400, 150, title);
        }

        /// <summary>Stores the name (adding the formula when new) and closes with its HandlerKey.</summary>
        public Result OnOK()
        {
            Result res = Result.Success;
            if (!this.ValidatePageControls())
                return res;

            EventHandler handler = LoadHandler(ref res);
            handler.HandlerDisplayName = Converter.CastToString(this.GetControlValue(m_sName)).Trim();
            if (handler.HandlerKey > 1)
                res += handler.Update();
            else
            {
                string owner = (string)this.GetStateValue("owner");
                handler.ProductFamilyName = Moniker.GetFamilyName(owner);
                handler.BusinessObjectName = Moniker.GetCompName(owner);
                handler.EventName = (string)this.GetStateValue("event");
                res += handler.Add();
            }
            if (res.IsSuccess)
                res += this.CloseModalView(handler.HandlerKey);
            return res;
        }

        public Result OnCancel()
        {
            return this.CloseModalView();
        }

        private EventHandler LoadHandler(ref Result res)
        {
            EventHandler handler = (EventHandler)ServerApplication.NewComponent("Welririx.Core.EventHandler", null, this.CurrentUser);
            handler.HandlerKey = (int)this.GetStateValue("handlerKey");
            if (handler.HandlerKey > 1)
                res += handler.LoadByKey();
            return handler;
        }
    }
}
