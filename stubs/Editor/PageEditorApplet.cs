// Stands in for the maker's platform (Welririx): the page editor, here showing which page it would edit.
using Welririx.Core;
using Welririx.UI.Web;

namespace Welririx.Content.Editor
{
    /// <summary>Shows the page (class) named; Close closes.</summary>
    public class PageEditorApplet : ChildVisualApplet
    {
        public Result InitView(bool bUseTitle, string className, string title, string path)
        {
            this.SetControlValue("lblClassName", className);
            return this.OpenModalWindow(PagePath + "/PageEditor.aspx", 400, 150, title);
        }

        public Result OnClose()
        {
            return this.CloseModalView();
        }
    }
}
