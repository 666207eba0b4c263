/*
 * Acceptance tests for the cashiering charge setup screens. Each test drives an AppHost with
 * script-like command strings ("menu", "set", "click", "select", "grid") and then checks three
 * things: the host's control values and enabled or visible states, its node tree, and the records
 * read back through TestHost.Stored. A test begins either with TestHost.Start or with WithCharges,
 * which stores charge records and returns a restarted host. Formulas and detail types are added
 * directly as records before the screens are opened, and the keys they return are used to pick
 * grid rows and to compare against what a saved charge refers to.
 */
using System;
using System.Linq;
using Welririx.UI.Web;
using Xunit;

namespace Welririx.Cashiering.Tests
{
	/// <summary>
	/// Charge setups: adding, viewing, editing and deleting charges, the formula popup, the charge detail
	/// wizard and the detail type list, driven as a user would through the host.
	/// </summary>
	public class ChargeTests
	{
		#region Helpers
		/// <summary>Opens "Add New Charge" on the node, types the charge type and the other values (id value), saves.</summary>
		private static void AddCharge(AppHost host, string node, string chargeType, params string[] sets)
		{
			host.Run("menu " + node + " onAddNewChargeSetup", "set uccPageSwap_ebChgType " + chargeType);
			// Each entry of sets is "control value" and gets the uccPageSwap_ prefix, so
			// "ebBudgetNumber BN-7" becomes "set uccPageSwap_ebBudgetNumber BN-7". These sets run
			// after the charge type is typed and before btnSave.
			host.Run(sets.Select(s => "set uccPageSwap_" + s).ToArray());
			host.Execute("click btnSave");
		}

		private static ChargeSetup Stored(string chargeType)
		{
			// A deleted charge still comes back from this lookup, with IsLoaded false, as the
			// delete test relies on.
			return TestHost.Stored<ChargeSetup>(chargeType);
		}

		/// <summary>Stores charges (type, group) and starts again so that the tree shows them.</summary>
		private static AppHost WithCharges(params string[] typeAndGroup)
		{
			TestHost.Start();
			// typeAndGroup must hold type and group pairs. With an odd count, typeAndGroup[i + 1]
			// runs past the end on the last type.
			for (int i = 0; i < typeAndGroup.Length; i += 2)
			{
				ChargeSetup charge = new ChargeSetup { ChargeType = typeAndGroup[i] };
				charge.ChargeGroup.Code = typeAndGroup[i + 1];
				Assert.True(charge.Add().IsSuccess);
			}
			// Only the host from Restart is returned; the one from Start is not kept.
			return TestHost.Restart();
		}

		private static int AddFormula(string name, string owner, string evt)
		{
			Welririx.Core.EventHandler formula = new Welririx.Core.EventHandler
			{
				HandlerDisplayName = name, ProductFamilyName = "Cashiering", BusinessObjectName = owner, EventName = evt
			};
			Assert.True(formula.Add().IsSuccess);
			// HandlerKey is read after Add. Tests pass it to "grid CalcGrid select" and compare it
			// with a charge's stored formula.
			return formula.HandlerKey;
		}

		private static int AddDetailType(string description, DateTime effective, DateTime expire, string className = "Welririx.Cashiering.Search")
		{
			// Tests that are not about dates pass DateTime.MinValue for both dates, and such a
			// type is still expected in the list. A null className keeps the type out of the list.
			CashieringDetailType type = new CashieringDetailType { ClassName = className, Description = description, EffectiveDate = effective, ExpireDate = expire };
			Assert.True(type.Add().IsSuccess);
			return type.CashieringDetailTypeKey;
		}

		/// <summary>Opens the detail type list from a new charge's search page wizard; returns the descriptions listed.</summary>
		private static string[] BrowseDetailTypes(AppHost host)
		{
			// rbaBldgDetail1 is not set, so btnNext goes on with the wizard's preset choice before
			// btnBrowse opens the list.
			host.Run("menu nodeChargeSetups_0_0 onAddNewChargeSetup", "click uccPageSwap_ebSearchPage", "click btnNext", "click btnBrowse");
			string rows = host.Value("DetailTypeGrid");
			// An empty grid gives "" and so no descriptions. Otherwise the rows are split on "; "
			// and the second '|' cell of each row is trimmed, so a row "x | Dog licence | y" gives
			// "Dog licence".
			return rows == "" ? new string[0] : rows.Split(new[] { "; " }, StringSplitOptions.None).Select(r => r.Split('|')[1].Trim()).ToArray();
		}

		private static int BudgetKey(string chargeType)
		{
			// BudgetNumber_IsFoundByItsCode compares these keys to show that two charges refer to
			// one budget number.
			return ((BudgetNumber)Stored(chargeType).BudgetNumber).BudgetNumberKey;
		}

		private static int HandlerKey(object formula)
		{
			// The stored formula is cast to read its key; a null formula throws a
			// NullReferenceException here.
			return ((Welririx.Core.EventHandler)formula).HandlerKey;
		}
		#endregion

		#region Jobs
		[Fact]
		public void AddCharge_FromChargeSetupsAndFromItsGroup_SavesItAndRebuildsTheChargesNode()
		{
			AppHost host = TestHost.Start();
			int conversion = AddFormula("Convert fee", "Charge", "ConversionFormula");

			// CalcGrid rows are picked by handler key, so the key from AddFormula selects the row.
			// button1 returns that choice to the add page, whose box then shows the formula's
			// display name.
			host.Run("menu nodeChargeSetups_0_0 onAddNewChargeSetup", "click uccPageSwap_ebConversionFormula",
				"grid CalcGrid select " + conversion, "click button1");
			Assert.Equal("Convert fee", host.Value("uccPageSwap_ebConversionFormula"));
			// The two tenders ticked with "yes", ChkCash and chkCredit, are expected to give
			// TenderAllowed 1 | 4, that is 5.
			host.Run("set uccPageSwap_ebChgGroup Permits", "set uccPageSwap_ebChgType Permits.Building", "set uccPageSwap_ebChgDescription Building permit",
				"set uccPageSwap_ebChargeAmount 12.50", "set uccPageSwap_ebBudgetNumber BN-100", "set uccPageSwap_ChkCash yes",
				"set uccPageSwap_chkCredit yes", "click btnSave");
			// The second charge is added from the Permits group node, which the first save put in
			// the tree.
			AddCharge(host, "nodePermits_0_0", "Permits.Deck");

			Assert.Equal("Cashiering Setup", host.TopWindow.Title);
			// Child node ids are "node" + group + "_0_" + charge type, listed in the order the
			// charges were added.
			Assert.Equal(new[] { "nodePermits_0_Permits.Building", "nodePermits_0_Permits.Deck" }, host.Node("nodePermits_0_0").Children.Select(n => n.ID));
			ChargeSetup charge = Stored("Permits.Building");
			Assert.Equal("Building permit", charge.Description);
			Assert.Equal(12.5m, charge.ChargeAmount);
			Assert.Equal("Permits", charge.ChargeGroup.Code);
			Assert.Equal("BN-100", charge.BudgetNumber.Code);
			Assert.Equal(1 | 4, charge.TenderAllowed);
			Assert.Equal(conversion, HandlerKey(charge.ConversionFormula));
			Assert.Equal("Permits", Stored("Permits.Deck").ChargeGroup.Code);
		}

		[Fact]
		public void SelectCharge_EditUpdate_DonationAmountAndTendersBecomeEditable()
		{
			AppHost host = WithCharges("Billing.Donation", "Billing");
			// Selecting the node loads a viewer into uccDetailInfo, whose value is the path of the
			// loaded control. Controls inside it carry the uccDetailInfo_ prefix.
			host.Execute("select nodeBilling_0_Billing.Donation");
			Assert.Equal("/Cashiering/ChargeSetup/InternalChargeSetupInfoViewer.ascx", host.Value("uccDetailInfo"));
			Assert.False(host.IsEnabled("uccDetailInfo_ebChargeAmount"));

			// For the donation charge, btnEdit opens the amount and the tenders. btnUpdate saves
			// and leaves edit mode, so chkCheck is disabled again afterwards.
			host.Run("click btnEdit", "set uccDetailInfo_ebChargeAmount 25", "set uccDetailInfo_chkCheck yes",
				"set uccDetailInfo_ebChgDescription Gifts", "click btnUpdate");

			ChargeSetup charge = Stored("Billing.Donation");
			Assert.Equal(25m, charge.ChargeAmount);
			Assert.Equal("Gifts", charge.Description);
			Assert.True(charge.IsCheckAllowed);
			Assert.False(host.IsEnabled("uccDetailInfo_chkCheck"));
		}

		[Fact]
		public void DeleteCharge_FromItsMenu_RemovesNodeAndRecord()
		{
			AppHost host = WithCharges("Permits.Fence", "Permits");
			// The charge is selected before its delete menu is used. The detail area is then
			// expected back on BlankControl.ascx.
			host.Run("select nodePermits_0_Permits.Fence", "menu nodePermits_0_Permits.Fence onDeleteChargeSetup");

			Assert.Null(host.Node("nodePermits_0_Permits.Fence"));
			Assert.Equal("/Cashiering/BlankControl.ascx", host.Value("uccDetailInfo"));
			Assert.False(Stored("Permits.Fence").IsLoaded);
		}

		[Fact]
		public void FormulaPopup_ListsAddsRenamesDeletesAndSelectsTheEventsFormulas()
		{
			AppHost host = TestHost.Start();
			// This formula has another owner and event, so it must not appear in the payment
			// formula popup, which ends up holding Pay B2 alone.
			AddFormula("Other event", "ChargeSetup", "PerformReversalFormula");
			host.Run("menu nodeChargeSetups_0_0 onAddNewChargeSetup", "set uccPageSwap_ebChgType Permits.Sign",
				"click uccPageSwap_ebPaymentFormula", "grid CalcGrid add", "set ebDisplayName Pay A", "click btnOK",
				"grid CalcGrid add", "set ebDisplayName Pay B", "click btnOK");
			// RowKey finds each new formula's key by its display name, so the later edit, delete
			// and select commands can name rows by key.
			string a = host.RowKey("CalcGrid", "Pay A"), b = host.RowKey("CalcGrid", "Pay B");

			host.Run("grid CalcGrid edit " + b, "set ebDisplayName Pay B2", "click btnOK", "grid CalcGrid delete " + a);
			// After B is renamed and A deleted, the grid text holds one row in the form "[key]
			// display name | key".
			Assert.Equal("[" + b + "] Pay B2 | " + b, host.Value("CalcGrid"));

			// button1 returns the selected formula and btnSave stores the charge. The stored
			// PaymentFormula's key is compared with the grid key as an int.
			host.Run("grid CalcGrid select " + b, "click button1", "click btnSave");
			Assert.Equal("Cashiering Setup", host.TopWindow.Title);
			Assert.Equal(int.Parse(b), HandlerKey(Stored("Permits.Sign").PaymentFormula));

			// opened by owner and event alone (no access ids given), it lists the same formulas
			Assert.True(host.Open("Welririx.Cashiering.FormulaPopUpApplet", "Welririx.Cashiering.ChargeSetup", "PerformPaymentFormula").IsSuccess);
			Assert.Equal("[" + b + "] Pay B2 | " + b, host.Value("CalcGrid"));
		}

		[Fact]
		public void DetailTypes_ListsThoseWithAClass_SelectReturnsNamespaceAndClass()
		{
			AppHost host = TestHost.Start();
			int dog = AddDetailType("Dog licence", DateTime.MinValue, DateTime.MinValue, "Welririx.Cashiering.DogSearch");
			// This type has no class name and is expected to be left out, while Dog licence is
			// listed even with both dates at DateTime.MinValue.
			AddDetailType("No class", DateTime.MinValue, DateTime.MinValue, null);

			Assert.Equal(new[] { "Dog licence" }, BrowseDetailTypes(host));
			Assert.False(host.IsEnabled("NavBarSelectButton"));
			host.Execute("grid DetailTypeGrid select " + dog);
			Assert.True(host.IsEnabled("NavBarSelectButton"));
			// The chosen class "Welririx.Cashiering.DogSearch" is expected back on the create
			// page, split at its last dot into namespace and class.
			host.Execute("click NavBarSelectButton");
			Assert.Equal("Create Charge Detail Type Page", host.TopWindow.Title);
			Assert.Equal("Welririx.Cashiering", host.Value("ebNamespace"));
			Assert.Equal("DogSearch", host.Value("ebClassName"));
		}
		#endregion

		#region Rules
		[Fact]
		public void EscrowDeposit_UnticksAndDisablesQuantityAndTaxable_TaxableShowsTheTaxRate()
		{
			AppHost host = TestHost.Start();
			// The tax rate box is hidden until Taxable is ticked.
			host.Execute("menu nodeChargeSetups_0_0 onAddNewChargeSetup");
			Assert.False(host.IsVisible("uccPageSwap_ebNSTaxRate"));

			host.Run("set uccPageSwap_chkTaxable yes", "set uccPageSwap_chkChgByQuantity yes");
			Assert.True(host.IsVisible("uccPageSwap_ebNSTaxRate"));

			// Ticking Escrow deposit clears and disables both Taxable and Charge by quantity. With
			// Taxable cleared, the tax rate box is hidden again.
			host.Execute("set uccPageSwap_chkEscrowDeposit yes");
			Assert.Equal("false", host.Value("uccPageSwap_chkTaxable"));
			Assert.Equal("false", host.Value("uccPageSwap_chkChgByQuantity"));
			Assert.False(host.IsEnabled("uccPageSwap_chkTaxable"));
			Assert.False(host.IsEnabled("uccPageSwap_chkChgByQuantity"));
			Assert.False(host.IsVisible("uccPageSwap_ebNSTaxRate"));

			// After unticking, only the enabled state is checked, not the values.
			host.Execute("set uccPageSwap_chkEscrowDeposit no");
			Assert.True(host.IsEnabled("uccPageSwap_chkTaxable"));
			Assert.True(host.IsEnabled("uccPageSwap_chkChgByQuantity"));
		}

		/// <summary>CDR., Billing. (see the select job) and Escrow charge types open the internal viewer, others the external one.</summary>
		[Theory]
		[InlineData("CDR.Fee", "CDR", "InternalChargeSetupInfoViewer")]
		[InlineData("EscrowHold", "Misc", "InternalChargeSetupInfoViewer")]
		[InlineData("Permits.Fence", "Permits", "ExChargeSetupInfoViewer")]
		public void ChargeType_ChoosesInternalOrExternalViewer(string chargeType, string group, string viewer)
		{
			// The node id is built from the data as WithCharges stores it; for example, "CDR.Fee"
			// in group "CDR" gives nodeCDR_0_CDR.Fee.
			AppHost host = WithCharges(chargeType, group);
			host.Execute("select node" + group + "_0_" + chargeType);
			Assert.Equal("/Cashiering/ChargeSetup/" + viewer + ".ascx", host.Value("uccDetailInfo"));
			Assert.Equal(chargeType, host.Value("uccDetailInfo_ebChgType"));
		}

		[Fact]
		public void NonDonationInternalCharge_KeepsAmountAndTendersLockedInEdit()
		{
			AppHost host = WithCharges("Billing.Water", "Billing");
			// Billing.Water is internal but not a donation. In edit mode its description opens
			// while the amount and the cash tender stay disabled, unlike Billing.Donation in the
			// select job.
			host.Run("select nodeBilling_0_Billing.Water", "click btnEdit");
			Assert.True(host.IsEnabled("uccDetailInfo_ebChgDescription"));
			Assert.False(host.IsEnabled("uccDetailInfo_ebChargeAmount"));
			Assert.False(host.IsEnabled("uccDetailInfo_ChkCash"));
		}

		[Fact]
		public void BudgetNumber_IsFoundByItsCode_AndClearedWhenBlank()
		{
			AppHost host = WithCharges("Permits.Fence", "Permits");
			// Permits.Deck is saved with BN-7 first. Permits.Fence, given the same code
			// afterwards, is expected to refer to the same budget number key.
			AddCharge(host, "nodeChargeSetups_0_0", "Permits.Deck", "ebBudgetNumber BN-7");
			host.Run("select nodePermits_0_Permits.Fence", "click btnEdit", "set uccDetailInfo_ebBudgetNumber BN-7", "click btnUpdate");
			Assert.Equal("BN-7", Stored("Permits.Fence").BudgetNumber.Code);
			Assert.Equal(BudgetKey("Permits.Deck"), BudgetKey("Permits.Fence"));

			// The set command ends with a space and no value, which blanks the box. The charge is
			// then expected to hold a budget number with an empty code and key 1.
			host.Run("click btnEdit", "set uccDetailInfo_ebBudgetNumber ", "click btnUpdate");
			Assert.Equal("", Stored("Permits.Fence").BudgetNumber.Code);
			Assert.Equal(1, BudgetKey("Permits.Fence"));
		}

		/// <summary>The search page wizard's two choices: "create" (value 1) and "select" (value 2).</summary>
		[Fact]
		public void SearchPage_CreateNamesANewDetailType_SelectOpensThePageEditorOnIt()
		{
			AppHost host = TestHost.Start();
			// With the preset choice, btnNext leads to the page where ebClassName is typed. The
			// search page box then shows that class with Welririx.Cashiering in front.
			host.Run("menu nodeChargeSetups_0_0 onAddNewChargeSetup", "set uccPageSwap_ebChgType Permits.Fence",
				"click uccPageSwap_ebSearchPage", "click btnNext", "set ebClassName FenceSearch", "click btnOK");
			Assert.Equal("Welririx.Cashiering.FenceSearch", host.Value("uccPageSwap_ebSearchPage"));

			// Choosing 2 opens the editor on the class already in the search page box instead of
			// naming a new one.
			host.Run("click uccPageSwap_ebSearchPage", "set rbaBldgDetail1 2", "click btnNext");
			Assert.Equal("Edit Charge Detail Type Page", host.TopWindow.Title);
			Assert.Equal("Welririx.Cashiering.FenceSearch", host.Value("lblClassName"));

			// After two btnClose clicks and btnSave, the charge's SearchDetail is expected to lead
			// to a detail type with the new class.
			host.Run("click btnClose", "click btnClose", "click btnSave");
			ChargeSetup charge = Stored("Permits.Fence");
			Assert.Equal("Welririx.Cashiering.FenceSearch", TestHost.Stored<CashieringDetailType>(charge.SearchDetail.CashieringDetailTypeKey).ClassName);
		}

		/// <summary>Choosing a search page for a charge that has a display detail but no search detail keeps the display detail.</summary>
		[Fact]
		public void SearchPage_NewForAChargeWithADisplayDetail_KeepsTheDisplayDetail()
		{
			// The host from WithCharges is not used. The display detail is set on the stored
			// record directly, and the host is restarted so that the screens read it.
			WithCharges("Permits.Fence", "Permits");
			int display = AddDetailType("Fence detail", DateTime.MinValue, DateTime.MinValue, "Welririx.Cashiering.FenceDetail");
			ChargeSetup stored = Stored("Permits.Fence");
			stored.DisplayDetail = TestHost.Stored<CashieringDetailType>(display);
			Assert.True(stored.Update().IsSuccess);
			AppHost host = TestHost.Restart();

			// Here the wizard opens from the viewer in edit mode, hence the uccDetailInfo_ prefix.
			// Create is chosen explicitly with 1, and btnUpdate saves the charge.
			host.Run("select nodePermits_0_Permits.Fence", "click btnEdit", "click uccDetailInfo_ebSearchPage", "set rbaBldgDetail1 1",
				"click btnNext", "set ebClassName FenceSearch", "click btnOK", "click btnUpdate");
			ChargeSetup charge = Stored("Permits.Fence");
			Assert.Equal(display, charge.DisplayDetail.CashieringDetailTypeKey);
			Assert.Equal("Welririx.Cashiering.FenceSearch", TestHost.Stored<CashieringDetailType>(charge.SearchDetail.CashieringDetailTypeKey).ClassName);
		}

		/// <summary>A detail type is listed from its effective date through its expire date, both days included.</summary>
		[Fact]
		public void DetailTypes_AreListedOnlyWhileInEffect()
		{
			AppHost host = TestHost.Start();
			// The dates are relative to DateTime.Today. "Today only" starts and ends today, so it
			// is listed; "Expired" ended yesterday and "Later" starts tomorrow, so neither is.
			DateTime today = DateTime.Today;
			AddDetailType("Today only", today, today);
			AddDetailType("Expired", today.AddDays(-2), today.AddDays(-1));
			AddDetailType("Later", today.AddDays(1), today.AddDays(2));
			Assert.Equal(new[] { "Today only" }, BrowseDetailTypes(host));
		}
		#endregion
	}
}
