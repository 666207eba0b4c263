/*
 * User control declaring the fields of a charge setup information panel: type and description
 * boxes, overpayment and partial-payment check boxes, comments, and effective and expiry date
 * boxes. Its Page_Load does nothing.
 */
namespace Welririx.Cashiering
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;	

	using Welririx.Core;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;
	using Welririx.UI.Web.Events;

	public class InternalChargeSetupInfoViewer : System.Web.UI.UserControl
	{
		protected Welririx.UI.Web.Controls.GroupArea gaInformation; 
		protected Welririx.UI.Web.Controls.EditBox ebChgType;
		protected Welririx.UI.Web.Controls.EditBox ebChgDescription;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
		protected Welririx.UI.Web.Controls.CheckBox chkOverpaymentAllowed;
		protected Welririx.UI.Web.Controls.CheckBox chkPartialPayAllowed;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox2;
		protected Welririx.UI.Web.Controls.HTMLComments ChgComments;
		protected Welririx.UI.Web.Controls.EditBox ebEffDate;
		protected Welririx.UI.Web.Controls.EditBox ebExpDate;

		protected void Page_Load(object sender, System.EventArgs e)
		{
		}
	}
}
