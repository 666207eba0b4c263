using System.Collections.Generic;
using System.Linq;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.Cashiering.Tests
{
	/// <summary>
	/// Issue 5: the start, the setup center's tree, general settings and the receipt number formula.
	/// </summary>
	public class StartTests
	{
		private const string CANT_DELETE = "Can't Delete Record: Formula is currently being used in the Cashiering Setup.";

		#region Helpers
		private static T Load<T>(string moniker, int key) where T : class
		{
			T comp = ServerApplication.NewComponent("Welririx.Cashiering." + moniker, ServerApplication.CurrentUser) as T;
			typeof(T).GetProperty(moniker + "Key").SetValue(comp, key, null);
			((Welririx.Core.Business.IComponent)comp).LoadByKey();
			return comp;
		}

		private static CashieringSetup StoredSetup()
		{
			return Load<CashieringSetup>("CashieringSetup", CashieringSetup.SETUP_KEY);
		}

		/// <summary>A register group with a register, a charge, a payment server with a merchant account, as stored earlier.</summary>
		private static int[] Seed()
		{
			RegisterGroupSetup group = new RegisterGroupSetup { RegisterGroup = "North" };
			CashRegister register = new CashRegister { RegisterID = "R1", RegisterGroupSetupKey = group };
			PaymentProcessing server = new PaymentProcessing { Name = "Server A" };
			MerchantAccount account = new MerchantAccount { AccountName = "Acct 1", PaymentProcessing = server };
			ChargeSetup charge = new ChargeSetup { ChargeType = "Permit.Building" };
			Result res = group.Add() + register.Add() + server.Add() + account.Add() + charge.Add();
			group.AccessItem.AccessId = 36151;	// a right the clerk has: the clerk may view the group
			res += group.AccessItem.Update();
			Assert.True(res.IsSuccess, res.Message);
			return new[] { group.RegisterGroupSetupKey, register.CashRegisterKey, server.PaymentProcessingKey, account.MerchantAccountKey };
		}

		private static TreeNodeWeb Node(AppHost host, string id)
		{
			Stack<TreeNodeWeb> todo = new Stack<TreeNodeWeb>(new[] { host.ClientTree });
			while (todo.Count > 0)
			{
				TreeNodeWeb n = todo.Pop();
				if (n.ID == id) return n;
				foreach (TreeNodeWeb c in n.Children) todo.Push(c);
			}
			return null;
		}

		private static string Menu(AppHost host, string id)
		{
			TreeNodeWeb n = Node(host, id);
			Assert.True(n != null, "no tree node " + id);
			return string.Join(",", n.ContextMenu.Cast<MenuCommand>().Select(m => m.Event));
		}

		private static string Key(AppHost host, string name)
		{
			string row = host.Value("CalcGrid").Split(';').Select(r => r.Trim()).First(r => r.Contains("] " + name + " |"));
			return row.Substring(1, row.IndexOf(']') - 1);
		}

		/// <summary>General settings in edit mode with the receipt formula popup open and formulas added by name.</summary>
		private static AppHost OpenFormulaPopup(AppHost host, params string[] newFormulas)
		{
			host.Execute("select nodeGeneral_0_1");
			host.Execute("click btnEdit");
			host.Execute("click uccDetailInfo_ebReceiptFormula");
			Assert.Equal("Formula Popup", host.TopWindow.Title);
			foreach (string name in newFormulas)
			{
				host.Execute("grid CalcGrid add");
				host.Execute("set ebDisplayName " + name);
				host.Execute("click btnOK");
			}
			return host;
		}
		#endregion

		#region Jobs
		[Fact]
		public void OpenSetupCenter_CreatesTheSetupAndShowsTheTreeWithMenus()
		{
			AppHost host = TestHost.Start();
			CashieringSetup setup = StoredSetup();
			Assert.True(setup.IsLoaded);
			Assert.Equal(CashDrawerStyle.Locked, setup.CashDrawerStyle);
			Assert.Equal("Cashiering Setup", host.TopWindow.Title);
			Assert.Equal(new[] { "nodeGeneral_0_1", "nodeRegisterGroups_0_0", "nodeChargeSetups_0_0", "nodePaymentProcessing_0_0" },
				host.ClientTree.Children.Select(n => n.ID));
			Assert.Equal("/Cashiering/BlankControl.ascx", host.Value("uccDetailInfo"));

			int[] k = Seed();
			host = TestHost.Restart();
			Assert.Equal("North", Node(host, "nodeRegisterGroups_0_" + k[0]).Text);
			Assert.Equal("R1", Node(host, "nodeRegister_" + k[0] + "_" + k[1]).Text);
			Assert.Equal("Server A", Node(host, "nodePaymentProcessing_0_" + k[2]).Text);
			Assert.Equal("Acct 1", Node(host, "nodeMerchantAccount_" + k[2] + "_" + k[3]).Text);
			Assert.Equal("Permit.Building", Node(host, "nodePermit_0_Permit.Building").Text);
			Assert.Equal("onRegisterGroupsAdd", Menu(host, "nodeRegisterGroups_0_0"));
			Assert.Equal("onAddPaymentProcessing", Menu(host, "nodePaymentProcessing_0_0"));
			Assert.Equal("onAddCashRegister,onDeleteRegisterGroupSetup", Menu(host, "nodeRegisterGroups_0_" + k[0]));
		}

		[Fact]
		public void GeneralSettings_ComputesCountsAndRollsAndStoresThemOnUpdate()
		{
			TestHost.Start();
			CashieringSetup setup = StoredSetup();
			setup.Coin1 = 0.05m;
			setup.CoinRoll1 = 2m;
			Assert.True(setup.Update().IsSuccess);
			AppHost host = TestHost.Restart();

			host.Execute("select nodeGeneral_0_1");
			Assert.Equal("0.05", host.Value("uccDetailInfo_EBCoins1"));
			Assert.Equal("40", host.Value("uccDetailInfo_EBCoinNum1"));
			Assert.False(host.IsEnabled("uccDetailInfo_EBCoins1"));

			host.Execute("click btnEdit");
			host.Execute("set uccDetailInfo_EBCoins3 0.25");
			host.Execute("set uccDetailInfo_EBCoinNum3 40");
			Assert.Equal("10.00", host.Value("uccDetailInfo_EBCoinRolls3"));
			host.Execute("set uccDetailInfo_EBCoinNum1 50");
			Assert.Equal("2.50", host.Value("uccDetailInfo_EBCoinRolls1"));
			host.Execute("click btnUpdate");
			Assert.DoesNotContain(host.Messages, m => m.StartsWith("error"));

			host = TestHost.Restart();
			host.Execute("select nodeGeneral_0_1");
			Assert.Equal("0.25", host.Value("uccDetailInfo_EBCoins3"));
			Assert.Equal("40", host.Value("uccDetailInfo_EBCoinNum3"));
			Assert.Equal("50", host.Value("uccDetailInfo_EBCoinNum1"));
			setup = StoredSetup();
			Assert.Equal(10m, setup.CoinRoll3);
			Assert.Equal(2.5m, setup.CoinRoll1);
		}

		[Fact]
		public void ReceiptFormula_AddSelectStoreAndRefuseToDeleteItWhileUsed()
		{
			AppHost host = OpenFormulaPopup(TestHost.Start(), "Receipt A", "Receipt B");
			string a = Key(host, "Receipt A"), b = Key(host, "Receipt B");
			host.Execute("grid CalcGrid select " + a);
			host.Execute("click button1");
			Assert.Equal("Cashiering Setup", host.TopWindow.Title);
			Assert.Equal("Receipt A", host.Value("uccDetailInfo_ebReceiptFormula"));
			Assert.Equal(1, StoredSetup().ReceiptFormulaKey.HandlerKey);
			host.Execute("click btnUpdate");
			Assert.Equal(int.Parse(a), StoredSetup().ReceiptFormulaKey.HandlerKey);

			host.Execute("click btnEdit");
			host.Execute("click uccDetailInfo_ebReceiptFormula");
			host.Execute("grid CalcGrid delete " + a);
			Assert.Equal(CANT_DELETE, host.Messages.Last());
			host.Execute("grid CalcGrid delete " + b);
			Assert.Equal("[" + a + "] Receipt A | " + a, host.Value("CalcGrid"));

			host = TestHost.Restart();
			host.Execute("select nodeGeneral_0_1");
			Assert.Equal("Receipt A", host.Value("uccDetailInfo_ebReceiptFormula"));
		}
		#endregion

		#region Rules
		/// <summary>TreeMenuFactory gives a node's menu by the user's rights: no 36150, no register group or register menus.</summary>
		[Theory]
		[InlineData("admin", "onAddCashRegister,onDeleteRegisterGroupSetup", "onDeleteCashRegister", "onAddNewChargeSetup")]
		[InlineData("clerk", "", "", "")]
		public void TreeMenus_FollowTheUsersRights(string user, string groupMenu, string registerMenu, string chargesMenu)
		{
			TestHost.Start();
			int[] k = Seed();
			AppHost host = TestHost.Restart(user);
			Assert.Equal(groupMenu, Menu(host, "nodeRegisterGroups_0_" + k[0]));
			Assert.Equal(registerMenu, Menu(host, "nodeRegister_" + k[0] + "_" + k[1]));
			Assert.Equal(chargesMenu, Menu(host, "nodeChargeSetups_0_0"));
			Assert.Equal("onAddMerchantAccount,onDeletePaymentServer", Menu(host, "nodePaymentProcessing_0_" + k[2]));
			Assert.Equal("onDeleteMerchantAccount", Menu(host, "nodeMerchantAccount_" + k[2] + "_" + k[3]));
			Assert.Equal("onAddNewChargeSetup", Menu(host, "nodePermit_0_0"));
			Assert.Equal("onDeleteChargeSetup", Menu(host, "nodePermit_0_Permit.Building"));
		}

		/// <summary>Coins per roll = roll value / coin value, rounded (0 without a coin value); roll value = coin value x count.</summary>
		[Theory]
		[InlineData("0.25", "10.10", "40", "x", "0.00")]
		[InlineData("0", "5", "0", "12", "0")]
		[InlineData("1", "0.4", "0", "3", "3")]
		public void CoinCounts_AreComputedFromCoinAndRollValues(string coin, string roll, string shownCount, string newCount, string newRoll)
		{
			TestHost.Start();
			CashieringSetup setup = StoredSetup();
			setup.Coin2 = decimal.Parse(coin, System.Globalization.CultureInfo.InvariantCulture);
			setup.CoinRoll2 = decimal.Parse(roll, System.Globalization.CultureInfo.InvariantCulture);
			Assert.True(setup.Update().IsSuccess);
			AppHost host = TestHost.Restart();

			host.Execute("select nodeGeneral_0_1");
			Assert.Equal(shownCount, host.Value("uccDetailInfo_EBCoinNum2"));
			host.Execute("click btnEdit");
			host.Execute("set uccDetailInfo_EBCoinNum2 " + newCount);
			Assert.Equal(newRoll, host.Value("uccDetailInfo_EBCoinRolls2"));
		}

		/// <summary>"In use" means stored in the setup: a formula only chosen (not updated) deletes, the stored one does not.</summary>
		[Fact]
		public void FormulaInUse_IsTheStoredOne()
		{
			AppHost host = OpenFormulaPopup(TestHost.Start(), "Old", "New");
			string oldKey = Key(host, "Old"), newKey = Key(host, "New");
			CashieringSetup setup = StoredSetup();
			setup.ReceiptFormulaKey.HandlerKey = int.Parse(oldKey);
			Assert.True(setup.Update().IsSuccess);

			host.Execute("grid CalcGrid select " + newKey);
			host.Execute("click button1");
			host.Execute("click uccDetailInfo_ebReceiptFormula");
			host.Execute("grid CalcGrid delete " + newKey);
			Assert.DoesNotContain(CANT_DELETE, host.Messages);
			host.Execute("grid CalcGrid delete " + oldKey);
			Assert.Equal(CANT_DELETE, host.Messages.Last());

			Welririx.Core.EventHandler stored = new Welririx.Core.EventHandler { HandlerKey = int.Parse(oldKey) };
			stored.LoadByKey();
			Assert.True(stored.IsLoaded);
			stored = new Welririx.Core.EventHandler { HandlerKey = int.Parse(newKey) };
			stored.LoadByKey();
			Assert.False(stored.IsLoaded);
		}
		#endregion
	}
}
