/*
 * Drives the payment server and merchant account screens through an AppHost using text commands
 * (menu, set, click, grid, select), then checks what the host shows and what is stored. Stored
 * records are read back through TestHost.Stored, using the key that TestHost.KeyOf takes from a
 * tree node id. Each test starts its own host and builds servers and accounts through the helpers,
 * which follow the same menu and save steps a user would. The Jobs region adds, edits and deletes.
 * The Rules region covers validation, formula box visibility, the credit/checking pairing,
 * password checks and refused deletes of items in use.
 */
using System.Linq;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.Cashiering.Tests
{
	/// <summary>
	/// Payment servers and merchant accounts, run through the host as a user would.
	/// </summary>
	public class PaymentTests
	{
		#region Helpers
		/// <summary>Adds a payment server from the Payment Processing node's menu; returns its node id.</summary>
		private static string AddServer(AppHost host, string name)
		{
			// Run returns no node id, so after the save the new node is looked up by the name just
			// typed into ebName.
			host.Run("menu nodePaymentProcessing_0_0 onAddPaymentProcessing", "set ebName " + name, "click btnSave");
			return host.NodeNamed(name).ID;
		}

		/// <summary>Adds a merchant account from the server's menu (fill does more before the save); returns its node id.</summary>
		private static string AddAccount(AppHost host, string serverNode, string name, System.Action fill = null)
		{
			// The add dialog stays open after the name is set, so fill can set the gateway or pick
			// formulas that the following btnSave stores with the account.
			host.Run("menu " + serverNode + " onAddMerchantAccount", "set ebAccountName " + name);
			if (fill != null)
				fill();
			host.Execute("click btnSave");
			return host.NodeNamed(name).ID;
		}

		/// <summary>Opens the formula popup of the box, names a new formula there and picks it; returns its key.</summary>
		private static int PickNewFormula(AppHost host, string box, string name)
		{
			// Clicking the box opens the formula popup. A row is added to grdFormulas and named
			// there, then found again by its display name so it can be selected, which puts it in
			// the box.
			host.Run("click " + box, "grid grdFormulas add", "set ebDisplayName " + name, "click btnOK");
			string key = host.RowKey("grdFormulas", name);
			host.Execute("grid grdFormulas select " + key);
			// The grid key is returned as an int so tests can compare it with HandlerKey on the
			// stored formula.
			return int.Parse(key);
		}

		/// <summary>
		/// Tests check IsLoaded on the result to see whether a delete removed the stored row.
		/// </summary>
		private static MerchantAccount StoredAccount(string nodeId)
		{
			return TestHost.Stored<MerchantAccount>(TestHost.KeyOf(nodeId));
		}

		private static PaymentProcessing StoredServer(string nodeId)
		{
			return TestHost.Stored<PaymentProcessing>(TestHost.KeyOf(nodeId));
		}
		#endregion

		#region Jobs
		[Fact]
		public void AddPaymentServerThenRenameIt()
		{
			AppHost host = TestHost.Start();
			string server = AddServer(host, "Main Server");
			// After the save the dialog has closed and the setup page is on top again, with the
			// new node under the Payment Processing root.
			Assert.Equal("Cashiering Setup", host.TopWindow.Title);
			Assert.Contains(host.Node(server), host.Node("nodePaymentProcessing_0_0").Children);

			host.Execute("select " + server);
			Assert.Equal("Main Server", host.Value("uccDetailInfo_ebName"));
			host.Run("click btnEdit", "set ebName Backup Server", "click btnUpdate");

			// After the update the detail name box is read-only again, and the rename has reached
			// storage.
			Assert.False(host.IsEnabled("uccDetailInfo_ebName"));
			Assert.Equal("Backup Server", StoredServer(server).Name);
		}

		[Fact]
		public void AddMerchantAccountWithFormulas()
		{
			AppHost host = TestHost.Start();
			string server = AddServer(host, "Server");
			// Saving with no account name keeps the add dialog open and shows a validation message
			// on the name box.
			host.Run("menu " + server + " onAddMerchantAccount", "click btnSave");
			Assert.Equal("Add Merchant Account", host.TopWindow.Title);
			Assert.Equal("Account Name is required.", host.ValidationMessage("ebAccountName"));
			// The page dump lists the two gateway providers the dropdown offers, and credit starts
			// ticked.
			Assert.Contains("{FormulaBased:FormulaBased, AuthorizeNet:AuthorizeNet}", host.Execute("show"));
			Assert.Equal("true", host.Value("uccPageSwap_cbCredit"));

			// The gateway is set first because the formula boxes are only visible for
			// FormulaBased.
			host.Run("set ebAccountName Visa", "set ddGateWay FormulaBased");
			int authorize = PickNewFormula(host, "ebPaymentFormula", "Authorize Visa");
			int reverse = PickNewFormula(host, "ebReverseFormula", "Reverse Visa");
			Assert.Equal("Authorize Visa", host.Value("uccPageSwap_ebPaymentFormula"));
			Assert.Equal("Reverse Visa", host.Value("uccPageSwap_ebReverseFormula"));
			host.Execute("click btnSave");

			// Single also asserts that the server has exactly one child account.
			TreeNodeWeb node = host.Node(server).Children.Single();
			Assert.Equal("Visa", node.Text);
			MerchantAccount ma = StoredAccount(node.ID);
			// The stored account links back to its server by the server's key.
			Assert.Equal(TestHost.KeyOf(server), ma.PaymentProcessing.PaymentProcessingKey);
			Assert.Equal("FormulaBased", ma.PaymentGatewayProvider);
			Assert.Equal(authorize, ma.AuthorizePaymentFormula.HandlerKey);
			Assert.Equal(reverse, ma.ReversePaymentFormula.HandlerKey);
			Assert.True(ma.IsCredit);
		}

		[Fact]
		public void UpdateMerchantAccount_StoresABlankFormulaAsNone()
		{
			AppHost host = TestHost.Start();
			string account = AddAccount(host, AddServer(host, "Server"), "Visa", delegate
			{
				host.Execute("set ddGateWay FormulaBased");
				PickNewFormula(host, "ebReverseFormula", "Reverse Visa");
			});
			host.Execute("select " + account);
			Assert.Equal("Reverse Visa", host.Value("uccDetailInfo_ebReverseFormula"));
			// Setting ebReverseFormula to an empty value clears the box before the update.
			host.Run("click btnEdit", "set ebReverseFormula ", "set ebAccountName Visa Gold", "click btnUpdate");

			MerchantAccount ma = StoredAccount(account);
			Assert.Equal("Visa Gold", ma.AccountName);
			// The cleared box is stored as handler key 1, not as a missing formula.
			Assert.Equal(1, ma.ReversePaymentFormula.HandlerKey);
		}

		[Fact]
		public void EditPassword_AFirstOneNeedsNoOriginalAndIsKeptOnUpdate()
		{
			AppHost host = TestHost.Start();
			string account = AddAccount(host, AddServer(host, "Server"), "Visa");
			host.Run("select " + account, "click btnEdit", "click ebEditPassword");
			// With no password set yet, the original-password box is disabled, so a first password
			// needs no original.
			Assert.False(host.IsEnabled("orgPass"));
			// Button1 confirms the password dialog, and btnUpdate then saves the account; the
			// stored password is checked after that update.
			host.Run("set newPass1 first", "set newPass2 first", "click Button1", "click btnUpdate");
			Assert.Equal("first", StoredAccount(account).AccountPasswordString);
		}

		[Fact]
		public void DeleteUnusedAccountAndEmptyServer()
		{
			AppHost host = TestHost.Start();
			string server = AddServer(host, "Server");
			string account = AddAccount(host, server, "Visa");

			// The account is deleted first, since a server that still has accounts is refused, as
			// ServerWithAccounts_IsNotDeleted shows.
			host.Execute("menu " + account + " onDeleteMerchantAccount");
			Assert.Null(host.Node(account));
			Assert.False(StoredAccount(account).IsLoaded);

			host.Execute("menu " + server + " onDeletePaymentServer");
			Assert.Null(host.Node(server));
			Assert.False(StoredServer(server).IsLoaded);
			// Neither delete produced a refusal message.
			Assert.DoesNotContain(host.Messages, m => m.Contains("cannot be deleted"));
		}
		#endregion

		#region Rules
		[Fact]
		public void FormulaBoxesShowOnlyForAFormulaBasedProvider()
		{
			AppHost host = TestHost.Start();
			host.Execute("menu " + AddServer(host, "Server") + " onAddMerchantAccount");
			// On a new account with the default provider, the formula boxes start hidden.
			Assert.False(host.IsVisible("uccPageSwap_ebPaymentFormula"));
			host.Execute("set ddGateWay FormulaBased");
			Assert.True(host.IsVisible("uccPageSwap_ebPaymentFormula"));
			Assert.True(host.IsVisible("uccPageSwap_ebReverseFormula"));
			host.Execute("set ddGateWay AuthorizeNet");
			Assert.False(host.IsVisible("uccPageSwap_ebPaymentFormula"));
			Assert.False(host.IsVisible("uccPageSwap_ebReverseFormula"));
			host.Run("set ebAccountName Net", "click btnSave");

			// After the save the details panel shows the chosen provider and still hides both
			// formula boxes.
			Assert.Equal("AuthorizeNet", host.Value("uccDetailInfo_ddGateWay"));
			Assert.False(host.IsVisible("uccDetailInfo_ebPaymentFormula"));
			Assert.False(host.IsVisible("uccDetailInfo_ebReverseFormula"));
		}

		[Fact]
		public void AccountType_UntickingOneTicksTheOther()
		{
			AppHost host = TestHost.Start();
			// Unticking credit ticks checking, and unticking checking ticks credit back, so one of
			// the two always stays ticked here.
			host.Run("menu " + AddServer(host, "Server") + " onAddMerchantAccount", "set cbCredit false");
			Assert.Equal("true", host.Value("uccPageSwap_cbChecking"));
			host.Execute("set cbChecking false");
			Assert.Equal("true", host.Value("uccPageSwap_cbCredit"));
			host.Run("set ebAccountName Cards", "click btnSave");

			MerchantAccount ma = StoredAccount(host.NodeNamed("Cards").ID);
			Assert.True(ma.IsCredit);
			Assert.False(ma.IsChecking);
		}

		/// <summary>The original must match a password already set; the new one must be typed the same twice.</summary>
		[Fact]
		public void PasswordChecks()
		{
			AppHost host = TestHost.Start();
			string account = AddAccount(host, AddServer(host, "Server"), "Visa");
			MerchantAccount stored = StoredAccount(account);
			// The password is set through the model and Update, not the screens, so the dialog
			// opens on an account that already has one.
			stored.AccountPasswordString = "one";
			Assert.True(stored.Update().IsSuccess);

			host.Run("select " + account, "click btnEdit", "click ebEditPassword");
			// Because a password exists, the original-password box is enabled this time.
			Assert.True(host.IsEnabled("orgPass"));
			host.Run("set orgPass wrong", "set newPass1 two", "set newPass2 two", "click Button1");
			Assert.Equal("Original password does not match. Try again.", host.ValidationMessage("orgPass"));
			// With the right original but a second entry that differs, the dialog reports the
			// mismatch on newPass2 and stays open.
			host.Run("set orgPass one", "set newPass2 three", "click Button1");
			Assert.Equal("New passwords do not match. Try again.", host.ValidationMessage("newPass2"));
			Assert.Equal("Edit Password", host.TopWindow.Title);
			host.Run("set newPass2 two", "click Button1", "click btnUpdate");
			Assert.Equal("two", StoredAccount(account).AccountPasswordString);
		}

		[Fact]
		public void AccountUsedByARegisterGroupOrARegister_IsNotDeleted()
		{
			AppHost host = TestHost.Start();
			string server = AddServer(host, "Server");
			string groupAccount = AddAccount(host, server, "Group Visa");
			string registerAccount = AddAccount(host, server, "Register Visa");
			// AddGroup takes control settings; the group's credit account is chosen by the
			// merchant account's key.
			string group = host.AddGroup("North", "cbIsCreditAllowed true", "ddbCreditMA " + TestHost.KeyOf(groupAccount));
			host.AddRegister(group, "R1", "cbIsCreditAllowed true", "ddbCreditMA " + TestHost.KeyOf(registerAccount));

			foreach (string account in new[] { groupAccount, registerAccount })
			{
				// Messages is cleared on each pass so Last shows this delete's message, not the
				// previous one.
				host.Messages.Clear();
				host.Execute("menu " + account + " onDeleteMerchantAccount");
				// Both a group's and a register's use of an account block its delete, and the node
				// and stored row remain.
				Assert.Equal("Merchant account cannot be deleted because it is in use.", host.Messages.Last());
				Assert.NotNull(host.Node(account));
				Assert.True(StoredAccount(account).IsLoaded);
			}
		}

		[Fact]
		public void ServerWithAccounts_IsNotDeleted()
		{
			AppHost host = TestHost.Start();
			string server = AddServer(host, "Server");
			AddAccount(host, server, "Visa");
			host.Execute("menu " + server + " onDeletePaymentServer");
			// One account under the server is enough to refuse the delete.
			Assert.Equal("Processing server cannot be deleted because it is in use.", host.Messages.Last());
			Assert.NotNull(host.Node(server));
			Assert.True(StoredServer(server).IsLoaded);
		}
		#endregion
	}
}
