/*
 * Code-behind for a user control whose Page_Load handler is empty, so it adds no server-side
 * behaviour.
 */
namespace Welririx.Cashiering
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;
	using Welririx.UI.Web.Events;

	public class AddPaymentProcessingPage : System.Web.UI.UserControl
	{
		protected void Page_Load(object sender, System.EventArgs e)
		{
		}
	}
}
