/*
 * Declares a partial page class built on the InfoViewerPage base; Page_Load is empty, so any
 * load-time behavior comes from InfoViewerPage itself.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Welririx.Cashiering;
using Welririx.UI.Web.Controls;

namespace Welririx.Cashiering
{
    public partial class NewRecordSwapPage : Welririx.UI.Web.Controls.InfoViewerPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
