/*
 * Runs a modal dialog that changes a merchant account's password. InitView keeps the account in
 * CompList and opens EditPassword.aspx. InitialLoad reads the account back from CompList.
 * DefaultSaveRule validates the form, stores the new password as state "NewPass", and onCloseRule
 * closes the dialog with that password. CleanUpStateSettings clears "NewPass".
 */
using System;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.Cashiering
{
	internal class EditPasswordApplet : InfoViewerApplet
	{
		private const string m_sMerchantAccount			= "MerchantAccount";
		private const string m_sMerchantAccountPass		= "MerchantAccountPass";

		public EditPasswordApplet()
		{
		}

		protected override void CleanUpStateSettings()
		{
			this.ClearStateValue("NewPass");

			base.CleanUpStateSettings();
		}

		public Result InitView(IMerchantAccount ma)
		{
			Result result = new Result (Result.SUCCESS);

			this.CompList.Add(ma, m_sMerchantAccount);
			// Open popup
			result += this.OpenModalWindow(PagePath + "/PaymentProcessingSetup/EditPassword.aspx", 450, 336, "Edit Password");

			return result;
		}

		protected override Result InitialLoad()
		{
			Result result = new Result (Result.SUCCESS);

			IMerchantAccount ma = this.CompList.GetByID(m_sMerchantAccount) as IMerchantAccount;

			// Only when a password is already stored and the processing key is above 1 is the
			// original-password box enabled, the same two cases in which DefaultSaveRule checks
			// it.
			if(ma.AccountPassword.Length > 0 && ma.PaymentProcessing.PaymentProcessingKey > 1)
			{
				EditBox orginal = FindControl(this.GetDecoratedName("orgPass")) as EditBox;

				if(orginal != null)
				{
					orginal.Enabled = true;
				}
			}
			
			result = base.InitialLoad();

			return result;
		}

		protected override Result SetDefaultValues()
		{
			Result result = new Result (Result.SUCCESS);

			result = base.SetDefaultValues();

			return result;
		}

		public Result DefaultSaveRule()
		{
			Result result = new Result (Result.SUCCESS);

			IMerchantAccount ma = this.CompList.GetByID(m_sMerchantAccount) as IMerchantAccount;

			if(result.IsSuccess)
			{
				string sOrg;

				sOrg = ma.AccountPasswordString;

				string sOrginal = (string)GetControlValueContaining("orgPass");

				// With no stored password, the typed value is compared with itself, so the
				// original check passes; an empty store and typed "abc" make sOrg "abc".
				if(ma.AccountPassword.Length == 0)
				{
					sOrg = sOrginal;
				}

				if(sOrg.Equals(sOrginal) || ma.PaymentProcessing.PaymentProcessingKey <= 1)
				{
					string sPass1 = (string)GetControlValueContaining("newPass1");
					string sPass2 = (string)GetControlValueContaining("newPass2");

					// A mismatch of the two new entries sets a message on newPass2 and does not
					// close the dialog.
					if(sPass1.Equals(sPass2))
					{
						this.SaveStateValue("NewPass", sPass1);
						result = onCloseRule();
					}
					else
					{
						SetValidationMessage("newPass2", "New passwords do not match. Try again.");
					}
				}
				else
				{
					SetValidationMessage("orgPass", "Original password does not match. Try again.");
				}
			}

			return result;
		}

		public Result onCloseRule()
		{
			Result result = new Result (Result.SUCCESS);
			// Reads the value DefaultSaveRule saved just before and passes it as the modal close
			// value.
			string sPass = (string)this.GetStateValue("NewPass");

			result += this.CloseModalView(true, sPass);

			return result;
		}
	}
}
