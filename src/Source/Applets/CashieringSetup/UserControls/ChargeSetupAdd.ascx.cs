/*
 * Code-behind for a user control that declares a charge setup form. The fields cover the charge
 * group, type and description; title, budget and access fields; tax and payment behaviour flags;
 * accepted tender types; comments; effective and expiry dates; the amount; and a search page with
 * three formula boxes. Page_Load is empty, so the control itself contains no logic.
 */
using System;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web;


namespace Welririx.Cashiering
{
	/// <summary>
	///		Summary description for ChargeSetupAdd.
	/// </summary>
	public class ChargeSetupAdd : System.Web.UI.UserControl
	{
		protected GroupArea gaInformation;
		protected EditBox ebChgGroup;
		protected EditBox ebChgType;
		protected EditBox ebChgDescription;
		protected EditBox ebTitleText;
		protected EditBox ebBudgetNumber;
		protected EditBox ebAccessID;
		protected GroupBox GroupBox1;
		protected CheckBox chkTaxable;
		protected CheckBox chkIsContactRequired;
		protected EditBox ebNSTaxRate;
		protected CheckBox chkChgByQuantity;
		protected CheckBox chkEscrowDeposit;
		protected CheckBox cbMenuDisplay;
		protected CheckBox chkOverpaymentAllowed;
		protected CheckBox chkPartialPayAllowed;
		/// <summary>
		/// One checkbox for each tender kind named below.
		/// </summary>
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
		/// <summary>
		/// Search page followed by the conversion, payment and reversal formula boxes.
		/// </summary>
		protected EditBox ebSearchPage;
		protected EditBox ebConversionFormula;
		protected EditBox ebPaymentFormula;
		protected EditBox ebReversalFormula;
	

		protected void Page_Load(object sender, System.EventArgs e)
		{
		}
	}
}
