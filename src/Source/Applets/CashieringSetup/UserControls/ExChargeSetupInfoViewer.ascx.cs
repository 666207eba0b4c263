/*
 * Code-behind for a viewer user control that declares the same fields, with the same names and
 * types, as ChargeSetupAdd. Only the order of the checkboxes in the first group box differs. Its
 * Page_Load is also empty, so the control only declares its fields and has no logic of its own.
 * The using directives sit inside the namespace rather than above it.
 */
namespace Welririx.Cashiering
{
	using System;
	using System.Web;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;

	/// <summary>
	///		Summary description for ExChargeSetupInfoViewer.
	/// </summary>
	public class ExChargeSetupInfoViewer : System.Web.UI.UserControl
	{
		protected GroupArea gaInformation;
		protected EditBox ebChgGroup;
		protected EditBox ebChgType;
		protected EditBox ebChgDescription;
		protected EditBox ebTitleText;
		protected EditBox ebBudgetNumber;
		protected EditBox ebAccessID;
		protected GroupBox GroupBox1;
		/// <summary>
		/// Charge behaviour flags, followed by the non-standard tax rate box.
		/// </summary>
		protected CheckBox chkChgByQuantity;
		protected CheckBox chkEscrowDeposit;
		protected CheckBox chkPartialPayAllowed;
		protected CheckBox chkOverpaymentAllowed;
		protected CheckBox cbMenuDisplay;
		protected CheckBox chkIsContactRequired;
		protected CheckBox chkTaxable;
		protected EditBox ebNSTaxRate;
		protected GroupBox gbTenderType;
		protected CheckBox ChkCash;
		protected CheckBox chkCheck;
		protected CheckBox chkCredit;
		protected CheckBox chkDebit;
		protected CheckBox ChkEscrow;
		protected CheckBox ChkMisc;
		protected GroupBox GroupBox2;
		protected HTMLComments ChgComments;
		protected EditBox ebEffDate;
		protected EditBox ebExpDate;
		protected EditBox ebChargeAmount;
		protected GroupBox gaExtChargeInfo;
		protected EditBox ebSearchPage;
		protected EditBox ebConversionFormula;
		protected EditBox ebPaymentFormula;
		protected EditBox ebReversalFormula;
	

		/// <summary>
		/// Empty handler; nothing runs on load.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{
		}
	}
}
