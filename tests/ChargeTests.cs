using System;
using System.Linq;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.Cashiering.Tests
{
	/// <summary>
	/// Charge setups (issue 8): adding, viewing, editing and deleting charges, the formula popup, the charge detail
	/// wizard and the detail type list, driven as a user would through the host.
	/// </summary>
	public class ChargeTests
	{
		#region Helpers
		private static void Run(AppHost host, params string[] lines)
		{
			foreach (string line in lines)
				host.Execute(line);
		}

		/// <summary>Opens "Add New Charge" on the node, types the charge type and the other values (id value), saves.</summary>
		private static void AddCharge(AppHost host, string node, string chargeType, params string[] sets)
		{
			Run(host, "menu " + node + " onAddNewChargeSetup", "set uccPageSwap_ebChgType " + chargeType);
			foreach (string set in sets)
				host.Execute("set uccPageSwap_" + set);
			host.Execute("click btnSave");
		}

		private static ChargeSetup Stored(string chargeType)
		{
			ChargeSetup charge = (ChargeSetup)ServerApplication.NewComponent("Welririx.Cashiering.ChargeSetup", ServerApplication.CurrentUser);
			charge.ChargeType = chargeType;
			charge.LoadByID();
			return charge;
		}

		/// <summary>Stores charges (type, group) and starts again so that the tree shows them.</summary>
		private static AppHost WithCharges(params string[] typeAndGroup)
		{
			TestHost.Start();
			for (int i = 0; i < typeAndGroup.Length; i += 2)
			{
				ChargeSetup charge = new ChargeSetup { ChargeType = typeAndGroup[i] };
				charge.ChargeGroup.Code = typeAndGroup[i + 1];
				Assert.True(charge.Add().IsSuccess);
			}
			return TestHost.Restart();
		}

		private static int AddFormula(string name, string owner, string evt)
		{
			Welririx.Core.EventHandler formula = new Welririx.Core.EventHandler
			{
				HandlerDisplayName = name, ProductFamilyName = "Cashiering", BusinessObjectName = owner, EventName = evt
			};
			Assert.True(formula.Add().IsSuccess);
			return formula.HandlerKey;
		}

		private static int AddDetailType(string className, string description, DateTime effective, DateTime expire)
		{
			CashieringDetailType type = new CashieringDetailType { ClassName = className, Description = description, EffectiveDate = effective, ExpireDate = expire };
			Assert.True(type.Add().IsSuccess);
			return type.CashieringDetailTypeKey;
		}

		private static int BudgetKey(string chargeType)
		{
			return ((BudgetNumber)Stored(chargeType).BudgetNumber).BudgetNumberKey;
		}

		private static TreeNodeWeb Node(TreeNodeWeb node, string id)
		{
			if (node == null || node.ID == id) return node;
			return node.Children.Select(c => Node(c, id)).FirstOrDefault(n => n != null);
		}

		private static string[] Rows(AppHost host, string grid)
		{
			string value = host.Value(grid);
			return value == "" ? new string[0] : value.Split(new[] { "; " }, StringSplitOptions.None);
		}
		#endregion

		#region Jobs
		[Fact]
		public void AddCharge_FromChargeSetupsAndFromItsGroup_SavesItAndRebuildsTheChargesNode()
		{
			AppHost host = TestHost.Start();
			int conversion = AddFormula("Convert fee", "Charge", "ConversionFormula");

			Run(host, "menu nodeChargeSetups_0_0 onAddNewChargeSetup", "click uccPageSwap_ebConversionFormula",
				"grid CalcGrid select " + conversion, "click button1");
			Assert.Equal("Convert fee", host.Value("uccPageSwap_ebConversionFormula"));
			Run(host, "set uccPageSwap_ebChgGroup Permits", "set uccPageSwap_ebChgType Permits.Building", "set uccPageSwap_ebChgDescription Building permit",
				"set uccPageSwap_ebChargeAmount 12.50", "set uccPageSwap_ebBudgetNumber BN-100", "set uccPageSwap_ChkCash yes",
				"set uccPageSwap_chkCredit yes", "click btnSave");
			AddCharge(host, "nodePermits_0_0", "Permits.Deck");

			Assert.Equal("Cashiering Setup", host.TopWindow.Title);
			TreeNodeWeb group = Node(host.ClientTree, "nodePermits_0_0");
			Assert.Equal(new[] { "nodePermits_0_Permits.Building", "nodePermits_0_Permits.Deck" }, group.Children.Select(n => n.ID));
			ChargeSetup charge = Stored("Permits.Building");
			Assert.Equal("Building permit", charge.Description);
			Assert.Equal(12.5m, charge.ChargeAmount);
			Assert.Equal("Permits", charge.ChargeGroup.Code);
			Assert.Equal("BN-100", charge.BudgetNumber.Code);
			Assert.Equal(1 | 4, charge.TenderAllowed);
			Assert.Equal(conversion, ((Welririx.Core.EventHandler)charge.ConversionFormula).HandlerKey);
			Assert.Equal("Permits", Stored("Permits.Deck").ChargeGroup.Code);
		}

		[Fact]
		public void FormulaPopup_ListsAddsRenamesDeletesAndSelectsTheEventsFormulas()
		{
			AppHost host = TestHost.Start();
			AddFormula("Other event", "ChargeSetup", "PerformReversalFormula");
			Run(host, "menu nodeChargeSetups_0_0 onAddNewChargeSetup", "set uccPageSwap_ebChgType Permits.Sign",
				"click uccPageSwap_ebPaymentFormula", "grid CalcGrid add", "set ebDisplayName Pay A", "click btnOK",
				"grid CalcGrid add", "set ebDisplayName Pay B", "click btnOK");
			string[] rows = Rows(host, "CalcGrid");
			string a = rows[0].Substring(1, rows[0].IndexOf(']') - 1), b = rows[1].Substring(1, rows[1].IndexOf(']') - 1);

			Run(host, "grid CalcGrid edit " + b, "set ebDisplayName Pay B2", "click btnOK", "grid CalcGrid delete " + a);
			Assert.Equal(new[] { "[" + b + "] Pay B2 | " + b }, Rows(host, "CalcGrid"));

			Run(host, "grid CalcGrid select " + b, "click button1", "click btnSave");
			Assert.Equal("Cashiering Setup", host.TopWindow.Title);
			Assert.Equal(b, ((Welririx.Core.EventHandler)Stored("Permits.Sign").PaymentFormula).HandlerKey.ToString());
			Assert.Equal("Pay B2", ((Welririx.Core.EventHandler)Stored("Permits.Sign").PaymentFormula).HandlerDisplayName);
		}

		[Fact]
		public void SearchPage_CreateNamesANewDetailType_SelectOpensThePageEditorOnIt()
		{
			AppHost host = TestHost.Start();
			Run(host, "menu nodeChargeSetups_0_0 onAddNewChargeSetup", "set uccPageSwap_ebChgType Permits.Fence",
				"click uccPageSwap_ebSearchPage", "click btnNext", "set ebClassName FenceSearch", "click btnOK");
			Assert.Equal("Welririx.Cashiering.FenceSearch", host.Value("uccPageSwap_ebSearchPage"));

			Run(host, "click uccPageSwap_ebSearchPage", "set rbaBldgDetail1 2", "click btnNext");
			Assert.Equal("Edit Charge Detail Type Page", host.TopWindow.Title);
			Assert.Equal("Welririx.Cashiering.FenceSearch", host.Value("lblClassName"));

			Run(host, "click btnClose", "click btnClose", "click btnSave");
			ChargeSetup charge = Stored("Permits.Fence");
			Assert.True(charge.SearchDetail.CashieringDetailTypeKey > 1);
			CashieringDetailType type = new CashieringDetailType { CashieringDetailTypeKey = charge.SearchDetail.CashieringDetailTypeKey };
			type.LoadByKey();
			Assert.Equal("Welririx.Cashiering.FenceSearch", type.ClassName);
		}

		[Fact]
		public void SelectCharge_EditUpdate_DonationAmountAndTendersBecomeEditable()
		{
			AppHost host = WithCharges("Billing.Donation", "Billing");
			Run(host, "select nodeBilling_0_Billing.Donation");
			Assert.Equal("/Cashiering/ChargeSetup/InternalChargeSetupInfoViewer.ascx", host.Value("uccDetailInfo"));
			Assert.False(host.IsEnabled("uccDetailInfo_ebChargeAmount"));

			Run(host, "click btnEdit", "set uccDetailInfo_ebChargeAmount 25", "set uccDetailInfo_chkCheck yes",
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
			Run(host, "select nodePermits_0_Permits.Fence", "menu nodePermits_0_Permits.Fence onDeleteChargeSetup");

			Assert.Null(Node(host.ClientTree, "nodePermits_0_Permits.Fence"));
			Assert.Equal("/Cashiering/BlankControl.ascx", host.Value("uccDetailInfo"));
			Assert.False(Stored("Permits.Fence").IsLoaded);
		}

		[Fact]
		public void DetailTypes_ListsThoseInEffectWithAClass_SelectReturnsNamespaceAndClass()
		{
			AppHost host = TestHost.Start();
			AddDetailType("Welririx.Cashiering.OldSearch", "Old", new DateTime(2000, 1, 1), new DateTime(2001, 1, 1));
			AddDetailType("Welririx.Cashiering.NextSearch", "Next", DateTime.Today.AddDays(1), DateTime.MinValue);
			int dog = AddDetailType("Welririx.Cashiering.DogSearch", "Dog licence", DateTime.MinValue, DateTime.MinValue);
			Welririx.Core.Data.Database.Execute("INSERT INTO CashieringDetailType (CashieringDetailTypeKey, Description) VALUES (99, 'No class')");

			Run(host, "menu nodeChargeSetups_0_0 onAddNewChargeSetup", "click uccPageSwap_ebSearchPage", "click btnNext", "click btnBrowse");
			Assert.Equal(new[] { "Dog licence" }, Rows(host, "DetailTypeGrid").Select(r => r.Split('|')[1].Trim()));
			Assert.False(host.IsEnabled("NavBarSelectButton"));

			Run(host, "grid DetailTypeGrid select " + dog);
			Assert.True(host.IsEnabled("NavBarSelectButton"));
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
			Run(host, "menu nodeChargeSetups_0_0 onAddNewChargeSetup");
			Assert.False(host.IsVisible("uccPageSwap_ebNSTaxRate"));

			Run(host, "set uccPageSwap_chkTaxable yes", "set uccPageSwap_chkChgByQuantity yes");
			Assert.True(host.IsVisible("uccPageSwap_ebNSTaxRate"));

			host.Execute("set uccPageSwap_chkEscrowDeposit yes");
			Assert.Equal("false", host.Value("uccPageSwap_chkTaxable"));
			Assert.Equal("false", host.Value("uccPageSwap_chkChgByQuantity"));
			Assert.False(host.IsEnabled("uccPageSwap_chkTaxable"));
			Assert.False(host.IsEnabled("uccPageSwap_chkChgByQuantity"));
			Assert.False(host.IsVisible("uccPageSwap_ebNSTaxRate"));

			host.Execute("set uccPageSwap_chkEscrowDeposit no");
			Assert.True(host.IsEnabled("uccPageSwap_chkTaxable"));
			Assert.True(host.IsEnabled("uccPageSwap_chkChgByQuantity"));
		}

		[Theory]
		[InlineData("CDR.Fee", "CDR", "InternalChargeSetupInfoViewer")]
		[InlineData("Billing.Water", "Billing", "InternalChargeSetupInfoViewer")]
		[InlineData("EscrowHold", "Misc", "InternalChargeSetupInfoViewer")]
		[InlineData("Permits.Fence", "Permits", "ExChargeSetupInfoViewer")]
		public void ChargeType_ChoosesInternalOrExternalViewer(string chargeType, string group, string viewer)
		{
			AppHost host = WithCharges(chargeType, group);
			host.Execute("select node" + group + "_0_" + chargeType);
			Assert.Equal("/Cashiering/ChargeSetup/" + viewer + ".ascx", host.Value("uccDetailInfo"));
			Assert.Equal(chargeType, host.Value("uccDetailInfo_ebChgType"));
		}

		[Fact]
		public void NonDonationInternalCharge_KeepsAmountAndTendersLockedInEdit()
		{
			AppHost host = WithCharges("Billing.Water", "Billing");
			Run(host, "select nodeBilling_0_Billing.Water", "click btnEdit");
			Assert.True(host.IsEnabled("uccDetailInfo_ebChgDescription"));
			Assert.False(host.IsEnabled("uccDetailInfo_ebChargeAmount"));
			Assert.False(host.IsEnabled("uccDetailInfo_ChkCash"));
		}

		[Fact]
		public void BudgetNumber_IsFoundByItsCode_AndClearedWhenBlank()
		{
			AppHost host = WithCharges("Permits.Fence", "Permits");
			AddCharge(host, "nodeChargeSetups_0_0", "Permits.Deck", "ebBudgetNumber BN-7");
			Run(host, "select nodePermits_0_Permits.Fence", "click btnEdit", "set uccDetailInfo_ebBudgetNumber BN-7", "click btnUpdate");
			Assert.Equal("BN-7", Stored("Permits.Fence").BudgetNumber.Code);
			Assert.Equal(BudgetKey("Permits.Deck"), BudgetKey("Permits.Fence"));

			Run(host, "click btnEdit", "set uccDetailInfo_ebBudgetNumber ", "click btnUpdate");
			Assert.Equal("", Stored("Permits.Fence").BudgetNumber.Code);
			Assert.Equal(1, BudgetKey("Permits.Fence"));
		}

		[Theory]
		[InlineData(0, 0, true)]
		[InlineData(-1, 0, true)]
		[InlineData(-2, -1, false)]
		[InlineData(1, 2, false)]
		public void DetailType_IsListedFromItsEffectiveDateThroughItsExpireDate(int effectiveDays, int expireDays, bool listed)
		{
			AppHost host = TestHost.Start();
			AddDetailType("Welririx.Cashiering.Dated", "Dated", DateTime.Today.AddDays(effectiveDays), DateTime.Today.AddDays(expireDays));
			Run(host, "menu nodeChargeSetups_0_0 onAddNewChargeSetup", "click uccPageSwap_ebSearchPage", "click btnNext", "click btnBrowse");
			Assert.Equal(listed ? 1 : 0, Rows(host, "DetailTypeGrid").Length);
		}
		#endregion
	}
}
