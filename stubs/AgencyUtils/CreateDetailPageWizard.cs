// Stands in for the maker's platform (Welririx): the wizard that names a new detail page.
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;

namespace Welririx.Core.AgencyUtils
{
    /// <summary>Asks for the namespace and class of a new detail page; closes with (namespace, className).</summary>
    public class CreateDetailPageWizard : ChildVisualApplet
    {
        private const string m_sNamespace = "ebNamespace";
        private const string m_sClassName = "ebClassName";

        /// <summary>Proposes the base class's namespace.</summary>
        public Result InitView(string title, string baseClass, string popupApplet, string path)
        {
            this.SaveStateValue("popupApplet", popupApplet);
            this.SetControlValue(m_sNamespace, baseClass.Substring(0, baseClass.LastIndexOf('.')));
            return this.OpenModalWindow(PagePath + "/CreateDetailPageWizard.aspx", 400, 200, title);
        }

        /// <summary>Picks an existing page through the popup applet given.</summary>
        public Result OnBrowse()
        {
            return this.CallChildApplet((string)this.GetStateValue("popupApplet"), new EventDelegate(this.OnBrowseClosed), new object[] { null });
        }

        /// <summary>The popup closes with (namespace, className, key).</summary>
        public Result OnBrowseClosed(params object[] val)
        {
            Result res = Result.Success;
            if (val.Length > 1 && Converter.CastToString(val[1]).Length > 0)
            {
                res += this.SetControlValue(m_sNamespace, Converter.CastToString(val[0]));
                res += this.SetControlValue(m_sClassName, Converter.CastToString(val[1]));
            }
            return res;
        }

        public Result OnOK()
        {
            if (!this.ValidatePageControls())
                return Result.Success;
            return this.CloseModalView(Converter.CastToString(this.GetControlValue(m_sNamespace)).Trim(),
                Converter.CastToString(this.GetControlValue(m_sClassName)).Trim());
        }

        public Result OnCancel()
        {
            return this.CloseModalView();
        }
    }
}
