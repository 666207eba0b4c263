// Stands in for the maker's platform (Welririx): the page editor, here showing which page it would edit.
using Welririx.Core;
using Welririx.UI.Web;

namespace Welririx.Content.Editor
{
    /// <summary>Shows the page (class) named; Close closes.</summary>
    public class PageEditorApplet : ChildVisualApplet
    {
        protected override string PageUrl
        {
            get { return PagePath + "/PageEditor.aspx"; }
        }

        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            this.ClearStateValue("className");
        }

        public Result InitView(bool bUseTitle, string className, string title, string path)
        {
            this.SaveStateValue("className", className);
            return this.OpenModalWindow(PageUrl, 400, 150, title);
        }

        protected override Result InitialLoad()
        {
            Result res = Result.Success;
            res += base.InitialLoad();
            res += this.SetControlValue("lblClassName", (string)this.GetStateValue("className"));
            return res;
        }

        public Result OnClose()
        {
            return this.CloseModalView();
        }
    }

    /// <summary>Code-behind of PageEditor.aspx.</summary>
    public class PageEditorPage : Welririx.UI.Web.Controls.Page
    {
    }
}
