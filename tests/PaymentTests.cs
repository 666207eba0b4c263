using System.Linq;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.Cashiering.Tests
{
	/// <summary>
	/// Payment servers and merchant accounts, run through the host as a user would (issue 7).
	/// </summary>
	public class PaymentTests
	{
		#region Helpers
		/// <summary>Adds a payment server from the Payment Processing node's menu; returns its node id.</summary>
		private static string AddServer(AppHost host, string name)
		{
			host.Execute("menu nodePaymentProcessing_0_0 onAddPaymentProcessing");
			host.Execute("set ebName " + name);
			host.Execute("click btnSave");
			return Node(host.ClientTree, n => n.ID.StartsWith("nodePaymentProcessing_0_") && n.Text == name).ID;
		}

		/// <summary>Adds a merchant account from the server's menu (fill does more before the save); returns its node id.</summary>
		private static string AddAccount(AppHost host, string serverNode, string name, System.Action fill = null)
		{
			host.Execute("menu " + serverNode + " onAddMerchantAccount");
			host.Execute("set ebAccountName " + name);
			if (fill != null)
				fill();
			host.Execute("click btnSave");
			return Node(host.ClientTree, n => n.ID.StartsWith("nodeMerchantAccount_") && n.Text == name).ID;
		}

		/// <summary>Opens the formula popup of the box, names a new formula there and picks it.</summary>
		private static void PickNewFormula(AppHost host, string box, string name)
		{
			host.Execute("click " + box);
			host.Execute("grid grdFormulas add");
			host.Execute("set ebDisplayName " + name);
			host.Execute("click btnOK");
			host.Execute("grid grdFormulas select " + FormulaKey(name));
		}

		private static int FormulaKey(string name)
		{
			return Converter.CastToInt(Database.Scalar("SELECT HandlerKey FROM EventHandler WHERE HandlerDisplayName = @p0", name));
		}

		/// <summary>Sets a password through the Edit Password popup of the selected account (in edit mode).</summary>
		private static void EditPassword(AppHost host, string original, string new1, string new2)
		{
			host.Execute("click ebEditPassword");
			if (original != null)
				host.Execute("set orgPass " + original);
			host.Execute("set newPass1 " + new1);
			host.Execute("set newPass2 " + new2);
			host.Execute("click Button1");
		}

		private static TreeNodeWeb Node(TreeNodeWeb node, System.Func<TreeNodeWeb, bool> match)
		{
			if (node == null || match(node))
				return node;
			return node.Children.Select(c => Node(c, match)).FirstOrDefault(n => n != null);
		}

		private static TreeNodeWeb Node(AppHost host, string id)
		{
			return Node(host.ClientTree, n => n.ID == id);
		}

		private static int Key(string nodeId)
		{
			return int.Parse(nodeId.Split('_')[2]);
		}

		private static IMerchantAccount StoredAccount(string nodeId)
		{
			IMerchantAccount ma = (IMerchantAccount)ServerApplication.NewComponent("Welririx.Cashiering.MerchantAccount", ServerApplication.CurrentUser);
			ma.MerchantAccountKey = Key(nodeId);
			ma.LoadByKey();
			return ma;
		}

		private static IPaymentProcessing StoredServer(string nodeId)
		{
			IPaymentProcessing pp = (IPaymentProcessing)ServerApplication.NewComponent("Welririx.Cashiering.PaymentProcessing", ServerApplication.CurrentUser);
			pp.PaymentProcessingKey = Key(nodeId);
			pp.LoadByKey();
			return pp;
		}
		#endregion

		#region Jobs
		[Fact]
		public void AddPaymentServerThenRenameIt()
		{
			AppHost host = TestHost.Start();
			string server = AddServer(host, "Main Server");
			Assert.Equal("Cashiering Setup", host.TopWindow.Title);
			Assert.NotNull(Node(host.ClientTree, n => n.ID == "nodePaymentProcessing_0_0").Children.FirstOrDefault(n => n.ID == server));

			host.Execute("select " + server);
			Assert.Equal("Main Server", host.Value("uccDetailInfo_ebName"));
			host.Execute("click btnEdit");
			host.Execute("set ebName Backup Server");
			host.Execute("click btnUpdate");

			Assert.False(host.IsEnabled("uccDetailInfo_ebName"));
			Assert.Equal("Backup Server", StoredServer(server).Name);
		}

		[Fact]
		public void AddMerchantAccountWithFormulas()
		{
			AppHost host = TestHost.Start();
			string server = AddServer(host, "Server");
			host.Execute("menu " + server + " onAddMerchantAccount");
			Assert.Equal("Add Merchant Account", host.TopWindow.Title);
			Assert.Contains("{FormulaBased:FormulaBased, AuthorizeNet:AuthorizeNet}", host.Execute("show"));
			Assert.Equal("true", host.Value("uccPageSwap_cbCredit"));

			host.Execute("set ebAccountName Visa");
			host.Execute("set ddGateWay FormulaBased");
			PickNewFormula(host, "ebPaymentFormula", "Authorize Visa");
			PickNewFormula(host, "ebReverseFormula", "Reverse Visa");
			Assert.Equal("Authorize Visa", host.Value("uccPageSwap_ebPaymentFormula"));
			Assert.Equal("Reverse Visa", host.Value("uccPageSwap_ebReverseFormula"));
			host.Execute("click btnSave");

			TreeNodeWeb node = Node(host, server).Children.Single();
			Assert.Equal("Visa", node.Text);
			IMerchantAccount ma = StoredAccount(node.ID);
			Assert.Equal(Key(server), ma.PaymentProcessing.PaymentProcessingKey);
			Assert.Equal("FormulaBased", ma.PaymentGatewayProvider);
			Assert.Equal(FormulaKey("Authorize Visa"), ma.AuthorizePaymentFormula.HandlerKey);
			Assert.Equal(FormulaKey("Reverse Visa"), ma.ReversePaymentFormula.HandlerKey);
			Assert.True(ma.IsCredit);
		}

		[Fact]
		public void UpdateMerchantAccountStoresBlankFormulaAsNone()
		{
			AppHost host = TestHost.Start();
			string account = AddAccount(host, AddServer(host, "Server"), "Visa", delegate
			{
				host.Execute("set ddGateWay FormulaBased");
				PickNewFormula(host, "ebReverseFormula", "Reverse Visa");
			});
			host.Execute("select " + account);
			Assert.Equal("Reverse Visa", host.Value("uccDetailInfo_ebReverseFormula"));
			host.Execute("click btnEdit");
			host.Execute("set ebReverseFormula ");
			host.Execute("set ebAccountName Visa Gold");
			host.Execute("click btnUpdate");

			IMerchantAccount ma = StoredAccount(account);
			Assert.Equal("Visa Gold", ma.AccountName);
			Assert.Equal(1, ma.ReversePaymentFormula.HandlerKey);
			Assert.Equal(1, ma.AuthorizePaymentFormula.HandlerKey);
		}

		[Fact]
		public void EditPasswordIsKeptOnUpdate()
		{
			AppHost host = TestHost.Start();
			string account = AddAccount(host, AddServer(host, "Server"), "Visa");
			host.Execute("select " + account);
			host.Execute("click btnEdit");
			EditPassword(host, null, "first", "first");
			host.Execute("click btnUpdate");
			Assert.Equal("first", StoredAccount(account).AccountPasswordString);

			host.Execute("click btnEdit");
			EditPassword(host, "first", "second", "second");
			host.Execute("click btnUpdate");
			Assert.Equal("second", StoredAccount(account).AccountPasswordString);
		}

		[Fact]
		public void DeleteUnusedAccountAndEmptyServer()
		{
			AppHost host = TestHost.Start();
			string server = AddServer(host, "Server");
			string account = AddAccount(host, server, "Visa");

			host.Execute("menu " + account + " onDeleteMerchantAccount");
			Assert.Null(Node(host, account));
			Assert.False(StoredAccount(account).IsLoaded);

			host.Execute("menu " + server + " onDeletePaymentServer");
			Assert.Null(Node(host, server));
			Assert.False(StoredServer(server).IsLoaded);
			Assert.DoesNotContain(host.Messages, m => m.Contains("cannot be deleted"));
		}
		#endregion

		#region Rules
		[Fact]
		public void FormulaBoxesShowOnlyForAFormulaBasedProvider()
		{
			AppHost host = TestHost.Start();
			host.Execute("menu " + AddServer(host, "Server") + " onAddMerchantAccount");
			Assert.False(host.IsVisible("uccPageSwap_ebPaymentFormula"));
			host.Execute("set ddGateWay FormulaBased");
			Assert.True(host.IsVisible("uccPageSwap_ebPaymentFormula"));
			Assert.True(host.IsVisible("uccPageSwap_ebReverseFormula"));
			host.Execute("set ddGateWay AuthorizeNet");
			Assert.False(host.IsVisible("uccPageSwap_ebPaymentFormula"));
			Assert.False(host.IsVisible("uccPageSwap_ebReverseFormula"));
			host.Execute("set ebAccountName Net");
			host.Execute("click btnSave");

			Assert.Equal("AuthorizeNet", host.Value("uccDetailInfo_ddGateWay"));
			Assert.False(host.IsVisible("uccDetailInfo_ebPaymentFormula"));
			host.Execute("click btnEdit");
			host.Execute("set ddGateWay FormulaBased");
			Assert.True(host.IsVisible("uccDetailInfo_ebReverseFormula"));
		}

		[Fact]
		public void AccountTypeKeepsCheckingOrCredit()
		{
			AppHost host = TestHost.Start();
			host.Execute("menu " + AddServer(host, "Server") + " onAddMerchantAccount");
			host.Execute("set cbCredit false");
			Assert.Equal("true", host.Value("uccPageSwap_cbChecking"));
			host.Execute("set cbCredit true");
			Assert.Equal("true", host.Value("uccPageSwap_cbChecking"));
			host.Execute("set cbChecking false");
			Assert.Equal("true", host.Value("uccPageSwap_cbCredit"));
			host.Execute("set cbCredit false");
			Assert.Equal("true", host.Value("uccPageSwap_cbChecking"));
			host.Execute("set ebAccountName Checks");
			host.Execute("click btnSave");

			IMerchantAccount ma = StoredAccount(Node(host.ClientTree, n => n.Text == "Checks").ID);
			Assert.True(ma.IsChecking);
			Assert.False(ma.IsCredit);
			Assert.Equal("N", Database.Scalar("SELECT IsDebit FROM MerchantAccount WHERE MerchantAccountKey = @p0", ma.MerchantAccountKey));
		}

		[Fact]
		public void AccountNameIsRequired()
		{
			AppHost host = TestHost.Start();
			host.Execute("menu " + AddServer(host, "Server") + " onAddMerchantAccount");
			host.Execute("click btnSave");
			Assert.Equal("Add Merchant Account", host.TopWindow.Title);
			Assert.Equal("Account Name is required.", host.ValidationMessage("ebAccountName"));
		}

		[Fact]
		public void PasswordChecks()
		{
			AppHost host = TestHost.Start();
			string account = AddAccount(host, AddServer(host, "Server"), "Visa");
			host.Execute("select " + account);
			host.Execute("click btnEdit");
			host.Execute("click ebEditPassword");
			Assert.False(host.IsEnabled("orgPass"));
			host.Execute("set newPass1 one");
			host.Execute("set newPass2 two");
			host.Execute("click Button1");
			Assert.Equal("New passwords do not match. Try again.", host.ValidationMessage("newPass2"));
			Assert.Equal("Edit Password", host.TopWindow.Title);
			host.Execute("set newPass2 one");
			host.Execute("click Button1");
			host.Execute("click btnUpdate");

			host.Execute("click btnEdit");
			host.Execute("click ebEditPassword");
			Assert.True(host.IsEnabled("orgPass"));
			host.Execute("set orgPass wrong");
			host.Execute("set newPass1 three");
			host.Execute("set newPass2 three");
			host.Execute("click Button1");
			Assert.Equal("Original password does not match. Try again.", host.ValidationMessage("orgPass"));
			host.Execute("click Button2");
			host.Execute("click btnUpdate");
			Assert.Equal("one", StoredAccount(account).AccountPasswordString);
		}

		[Fact]
		public void AccountUsedByARegisterGroupOrARegisterIsNotDeleted()
		{
			AppHost host = TestHost.Start();
			string server = AddServer(host, "Server");
			string groupAccount = AddAccount(host, server, "Group Visa");
			string registerAccount = AddAccount(host, server, "Register Visa");
			host.Execute("menu nodeRegisterGroups_0_0 onRegisterGroupsAdd");
			host.Execute("set ebGroupName North");
			host.Execute("set cbIsCreditAllowed true");
			host.Execute("set ddbCreditMA " + Key(groupAccount));
			host.Execute("click btnSave");
			host.Execute("menu " + Node(host.ClientTree, n => n.Text == "North").ID + " onAddCashRegister");
			host.Execute("set ebRegisterID R1");
			host.Execute("set cbIsCreditAllowed true");
			host.Execute("set ddbCreditMA " + Key(registerAccount));
			host.Execute("click btnSave");

			foreach (string account in new[] { groupAccount, registerAccount })
			{
				host.Messages.Clear();
				host.Execute("menu " + account + " onDeleteMerchantAccount");
				Assert.Equal("Merchant account cannot be deleted because it is in use.", host.Messages.Last());
				Assert.NotNull(Node(host, account));
				Assert.True(StoredAccount(account).IsLoaded);
			}
		}

		[Fact]
		public void ServerWithAccountsIsNotDeleted()
		{
			AppHost host = TestHost.Start();
			string server = AddServer(host, "Server");
			AddAccount(host, server, "Visa");
			host.Execute("menu " + server + " onDeletePaymentServer");
			Assert.Equal("Processing server cannot be deleted because it is in use.", host.Messages.Last());
			Assert.NotNull(Node(host, server));
			Assert.True(StoredServer(server).IsLoaded);
		}
		#endregion
	}
}
