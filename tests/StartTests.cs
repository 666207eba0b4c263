/*
 * Tests for the Cashiering Setup window, driven through TestHost by typed commands such as select,
 * click, set and grid. Each test starts on a fresh database and changes data either through the
 * window or by storing records directly. It then calls Restart on the same database and checks
 * what the reopened window shows and what was stored. Seed returns the keys of its records in a
 * fixed order, and the tests build tree node ids from those keys. Menu reduces a node's context
 * menu to a comma-joined list of its event names.
 */
using System.Linq;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.Cashiering.Tests
{
	/// <summary>
	/// The start, the setup center's tree, general settings and the receipt number formula.
	/// </summary>
	public class StartTests
	{
		#region Helpers
		/// <summary>
		/// Loads the single setup record by its natural id, so the tests can check what was
		/// actually saved rather than what the screen shows.
		/// </summary>
		private static CashieringSetup StoredSetup()
		{
			return TestHost.Stored<CashieringSetup>(CashieringSetup.SETUP_KEY);
		}

		/// <summary>A register group with a register, a charge, a payment server with a merchant account, as stored earlier.</summary>
		private static int[] Seed()
		{
			RegisterGroupSetup group = new RegisterGroupSetup { RegisterGroup = "North" };
			CashRegister register = new CashRegister { RegisterID = "R1", RegisterGroupSetupKey = group };
			PaymentProcessing server = new PaymentProcessing { Name = "Server A" };
			MerchantAccount account = new MerchantAccount { AccountName = "Acct 1", PaymentProcessing = server };
			ChargeSetup charge = new ChargeSetup { ChargeType = "Permit.Building" };
			// The five add results are combined with + and checked once, so one assert reports any
			// failure together with its message.
			Result res = group.Add() + register.Add() + server.Add() + account.Add() + charge.Add();
			group.AccessItem.AccessId = 36151;	// a right the clerk has: the clerk may view the group
			res += group.AccessItem.Update();
			Assert.True(res.IsSuccess, res.Message);
			// Keys come back as group, register, server, account, and callers index them as k[0]
			// to k[3]. The charge is left out because its node id is built from its ChargeType,
			// not from a key.
			return new[] { group.RegisterGroupSetupKey, register.CashRegisterKey, server.PaymentProcessingKey, account.MerchantAccountKey };
		}

		private static string Menu(AppHost host, string id)
		{
			TreeNodeWeb n = host.Node(id);
			Assert.True(n != null, "no tree node " + id);
			// A node with no commands gives an empty string, which is what the clerk rows of
			// TreeMenus_FollowTheUsersRights expect.
			return string.Join(",", n.ContextMenu.Cast<MenuCommand>().Select(m => m.Event));
		}

		/// <summary>Stores the second coin's value and roll value, starts again and selects General Settings.</summary>
		private static AppHost StartWithCoin(decimal coin, decimal roll)
		{
			TestHost.Start();
			CashieringSetup setup = StoredSetup();
			setup.Coin2 = coin;
			setup.CoinRoll2 = roll;
			Assert.True(setup.Update().IsSuccess);
			// The values are stored before Restart, so the reopened window has to read them from
			// the database.
			AppHost host = TestHost.Restart();
			host.Execute("select nodeGeneral_0_1");
			return host;
		}

		/// <summary>General settings in edit mode with the receipt formula popup open and formulas added by name.</summary>
		private static AppHost OpenFormulaPopup(params string[] newFormulas)
		{
			AppHost host = TestHost.Start();
			host.Run("select nodeGeneral_0_1", "click btnEdit", "click uccDetailInfo_ebReceiptFormula");
			Assert.Equal("Formula Popup", host.TopWindow.Title);
			foreach (string name in newFormulas)
				host.Run("grid CalcGrid add", "set ebDisplayName " + name, "click btnOK");
			// The popup stays open so callers can select, pick or delete rows in CalcGrid.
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
			// Before anything is selected, the detail area holds the blank control.
			Assert.Equal("/Cashiering/BlankControl.ascx", host.Value("uccDetailInfo"));

			int[] k = Seed();
			// The seeded records were stored outside the window, so their tree nodes are only
			// checked after reopening.
			host = TestHost.Restart();
			Assert.Equal("North", host.Node("nodeRegisterGroups_0_" + k[0]).Text);
			Assert.Equal("R1", host.Node("nodeRegister_" + k[0] + "_" + k[1]).Text);
			Assert.Equal("Server A", host.Node("nodePaymentProcessing_0_" + k[2]).Text);
			Assert.Equal("Acct 1", host.Node("nodeMerchantAccount_" + k[2] + "_" + k[3]).Text);
			Assert.Equal("Permit.Building", host.Node("nodePermit_0_Permit.Building").Text);
			Assert.Equal("onRegisterGroupsAdd", Menu(host, "nodeRegisterGroups_0_0"));
			Assert.Equal("onAddPaymentProcessing", Menu(host, "nodePaymentProcessing_0_0"));
		}

		[Fact]
		public void GeneralSettings_ComputesCountsAndRollsAndStoresThemOnUpdate()
		{
			AppHost host = StartWithCoin(0.05m, 2m);
			Assert.Equal("0.05", host.Value("uccDetailInfo_EBCoins2"));
			// The count is the roll value divided by the coin value: 2 / 0.05 = 40.
			Assert.Equal("40", host.Value("uccDetailInfo_EBCoinNum2"));
			// Fields stay disabled until btnEdit is clicked.
			Assert.False(host.IsEnabled("uccDetailInfo_EBCoins2"));

			host.Run("click btnEdit", "set uccDetailInfo_EBCoins3 0.25", "set uccDetailInfo_EBCoinNum3 40");
			// While editing, the roll value is worked out from the other two fields: 0.25 × 40 =
			// 10.00.
			Assert.Equal("10.00", host.Value("uccDetailInfo_EBCoinRolls3"));
			host.Execute("click btnUpdate");

			host = TestHost.Restart();
			host.Execute("select nodeGeneral_0_1");
			Assert.Equal("0.25", host.Value("uccDetailInfo_EBCoins3"));
			Assert.Equal("40", host.Value("uccDetailInfo_EBCoinNum3"));
			// The computed roll value is stored, not only shown on screen.
			Assert.Equal(10m, StoredSetup().CoinRoll3);
		}

		[Fact]
		public void ReceiptFormula_AddSelectStoreAndRefuseToDeleteItWhileUsed()
		{
			AppHost host = OpenFormulaPopup("Receipt A", "Receipt B");
			string a = host.RowKey("CalcGrid", "Receipt A"), b = host.RowKey("CalcGrid", "Receipt B");
			host.Run("grid CalcGrid select " + a, "click button1");
			Assert.Equal("Cashiering Setup", host.TopWindow.Title);
			Assert.Equal("Receipt A", host.Value("uccDetailInfo_ebReceiptFormula"));
			// Picking a formula in the popup only changes the screen; the stored key keeps its
			// earlier value of 1 until btnUpdate is clicked.
			Assert.Equal(1, StoredSetup().ReceiptFormulaKey.HandlerKey);
			host.Execute("click btnUpdate");
			Assert.Equal(int.Parse(a), StoredSetup().ReceiptFormulaKey.HandlerKey);

			host.Run("click btnEdit", "click uccDetailInfo_ebReceiptFormula", "grid CalcGrid delete " + a);
			// Deleting is refused because the formula's key is now stored in the setup.
			Assert.Equal("Can't Delete Record: Formula is currently being used in the Cashiering Setup.", host.Messages.Last());
			host.Execute("grid CalcGrid delete " + b);
			// The grid value lists one row as "[key] cells", with cells separated by " | ". After
			// B is deleted, only A remains, showing its display name and its key.
			Assert.Equal("[" + a + "] Receipt A | " + a, host.Value("CalcGrid"));

			host = TestHost.Restart();
			host.Execute("select nodeGeneral_0_1");
			Assert.Equal("Receipt A", host.Value("uccDetailInfo_ebReceiptFormula"));

			// opened by owner and event alone (no access ids given), it lists the same formulas
			Assert.True(host.Open("Welririx.Cashiering.ReceiptNumberFormulaApplet", "Welririx.Cashiering.RegisterTransaction", "ReceiptFormula").IsSuccess);
			Assert.Equal("[" + a + "] Receipt A | " + a, host.Value("CalcGrid"));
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
			// The payment server and merchant account menus are the same for both users.
			Assert.Equal("onAddMerchantAccount,onDeletePaymentServer", Menu(host, "nodePaymentProcessing_0_" + k[2]));
			Assert.Equal("onDeleteMerchantAccount", Menu(host, "nodeMerchantAccount_" + k[2] + "_" + k[3]));
			Assert.Equal("onAddNewChargeSetup", Menu(host, "nodePermit_0_0"));
			Assert.Equal("onDeleteChargeSetup", Menu(host, "nodePermit_0_Permit.Building"));
		}

		/// <summary>Coins per roll shown = roll value / coin value, rounded; 0 without a coin value.</summary>
		[Theory]
		[InlineData(0.25, 10.10, "40")]
		[InlineData(0, 5, "0")]
		public void CoinCount_IsTheRollValueOverTheCoinValueRounded(double coin, double roll, string count)
		{
			// Attribute arguments can't be decimal, so the data is written as double and cast
			// here.
			AppHost host = StartWithCoin((decimal)coin, (decimal)roll);
			// For example, 10.10 / 0.25 = 40.4, which is shown rounded as "40". A coin value of 0
			// shows "0" instead of dividing by zero.
			Assert.Equal(count, host.Value("uccDetailInfo_EBCoinNum2"));
		}

		/// <summary>"In use" means stored in the setup: a formula only chosen on screen (not updated) deletes.</summary>
		[Fact]
		public void FormulaChosenButNotStored_Deletes()
		{
			AppHost host = OpenFormulaPopup("New");
			string key = host.RowKey("CalcGrid", "New");
			// The formula is picked but btnUpdate is never clicked, then the popup is reopened and
			// the formula deleted.
			host.Run("grid CalcGrid select " + key, "click button1", "click uccDetailInfo_ebReceiptFormula", "grid CalcGrid delete " + key);
			Assert.Equal("", host.Value("CalcGrid"));
			// The record is gone from storage as well as from the grid; an int key loads it by its
			// key property.
			Assert.False(TestHost.Stored<Welririx.Core.EventHandler>(int.Parse(key)).IsLoaded);
		}
		#endregion
	}
}
