using System;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.Cashiering.Tests
{
	/// <summary>
	/// Register groups, cash registers, the register group search and the register hardware, run through the host (issue 6).
	/// </summary>
	public class RegisterTests
	{
		#region Helpers
		/// <summary>Stores a merchant account (checking or credit); returns its key.</summary>
		private static int Account(string name, bool checking)
		{
			MerchantAccount ma = new MerchantAccount { AccountName = name, IsChecking = checking, IsCredit = !checking };
			Assert.True(ma.Add().IsSuccess);
			return ma.MerchantAccountKey;
		}

		/// <summary>Adds a group from the Register Groups node's menu (sets: "control value" lines); returns its node id.</summary>
		private static string AddGroup(AppHost host, string name, params string[] sets)
		{
			host.Execute("menu nodeRegisterGroups_0_0 onRegisterGroupsAdd");
			host.Execute("set ebGroupName " + name);
			foreach (string s in sets)
				host.Execute("set " + s);
			host.Execute("click btnSave");
			return Node(host, n => n.ID.StartsWith("nodeRegisterGroups_0_") && n.Text == name).ID;
		}

		/// <summary>Adds a register from the group's menu; returns its node id (null when not added).</summary>
		private static string AddRegister(AppHost host, string groupNode, string id, params string[] sets)
		{
			host.Execute("menu " + groupNode + " onAddCashRegister");
			host.Execute("set ebRegisterID " + id);
			foreach (string s in sets)
				host.Execute("set " + s);
			host.Execute("click btnSave");
			TreeNodeWeb node = Node(host, n => n.ID.StartsWith("nodeRegister_") && n.Text == id);
			return node != null ? node.ID : null;
		}

		private static TreeNodeWeb Node(TreeNodeWeb node, Func<TreeNodeWeb, bool> match)
		{
			if (node == null || match(node))
				return node;
			return node.Children.Select(c => Node(c, match)).FirstOrDefault(n => n != null);
		}

		private static TreeNodeWeb Node(AppHost host, Func<TreeNodeWeb, bool> match) { return Node(host.ClientTree, match); }

		private static int Key(string nodeId) { return int.Parse(nodeId.Split('_')[2]); }

		private static RegisterGroupSetup StoredGroup(string nodeId)
		{
			RegisterGroupSetup g = new RegisterGroupSetup { RegisterGroupSetupKey = Key(nodeId) };
			g.LoadByKey();
			return g;
		}

		private static CashRegister StoredRegister(string nodeId)
		{
			CashRegister r = new CashRegister { CashRegisterKey = Key(nodeId) };
			r.LoadByKey();
			return r;
		}

		private static long Count(string sql, params object[] args) { return Convert.ToInt64(Database.Scalar(sql, args)); }
		#endregion

		#region Jobs
		[Fact]
		public void AddRegisterGroupStoresTendersAndAccounts()
		{
			AppHost host = TestHost.Start();
			int check = Account("Chk", true), credit = Account("Crd", false);
			host.Execute("menu nodeRegisterGroups_0_0 onRegisterGroupsAdd");
			host.Execute("click btnSave");
			Assert.Equal("Group Name is required.", host.ValidationMessage("ebGroupName"));
			Assert.Equal("Add Register Group", host.TopWindow.Title);

			string node = AddGroup(host, "North", "ebDescription Front", "cbIsCashAllowed true", "cbIsCheckAllowed true",
				"cbIsCheckOpenCashDrawer true", "ddbCheckMA Chk", "ddbCreditMA Crd");

			Assert.Contains("Register Group \"North\" is added. Setup your Role rights accordingly.", host.Messages);
			Assert.Equal("Cashiering Setup", host.TopWindow.Title);
			RegisterGroupSetup g = StoredGroup(node);
			Assert.Equal("Front", g.Description);
			Assert.True(g.CashSetup.IsTenderAllowed && g.CheckSetup.IsTenderAllowed && g.CheckSetup.IsOpendrawerOnTransaction);
			Assert.False(g.CreditSetup.IsTenderAllowed);
			Assert.Equal(check, g.CheckSetup.MerchantAccountKey.MerchantAccountKey);
			Assert.Equal(credit, g.CreditSetup.MerchantAccountKey.MerchantAccountKey);
			Assert.Equal("North", host.Value("ebGroupName"));
		}

		[Fact]
		public void EditRegisterGroupUpdatesTendersAndAccounts()
		{
			AppHost host = TestHost.Start();
			Account("Chk", true);
			string node = AddGroup(host, "North", "ddbCheckMA Chk");
			host.Execute("select " + node);
			host.Execute("click btnEdit");
			host.Execute("set cbIsDebitAllowed true");
			host.Execute("set ddbCheckMA none");
			host.Execute("click btnUpdate");

			RegisterGroupSetup g = StoredGroup(node);
			Assert.True(g.DebitSetup.IsTenderAllowed);
			Assert.Equal(1, g.CheckSetup.MerchantAccountKey.MerchantAccountKey);
			Assert.False(host.IsEnabled("ebGroupName"));
		}

		[Fact]
		public void RenameRegisterGroupAsksBeforeOverwritingRegistersSetApart()
		{
			AppHost host = TestHost.Start();
			AddGroup(host, "South");
			string node = AddGroup(host, "North", "cbIsCashAllowed true");
			string apart = StoredRegisterNode(host, node, "R1", "cbIsMiscAllowed true");
			Assert.False(StoredRegister(apart).IsUsingRegisterGroup);

			host.Execute("select " + node);
			host.Execute("click btnEdit");
			host.Execute("set ebGroupName South");
			host.Execute("click btnUpdateGroup");
			Assert.Equal("A register group with this name already exists.", host.ValidationMessage("ebGroupName"));
			Assert.Equal("North", StoredGroup(node).RegisterGroup);

			host.Execute("set ebGroupName East");
			host.Execute("set cbIsCashOpenCashDrawer true");
			host.Execute("click btnUpdateGroup");
			Assert.StartsWith("The tender type setting for one or more registers were modified", host.PendingMessage);
			host.Execute("answer No");
			Assert.Equal("East", StoredGroup(node).RegisterGroup);
			Assert.True(StoredGroup(node).CashSetup.IsOpendrawerOnTransaction);
			Assert.True(StoredRegister(apart).MiscSetup.IsTenderAllowed);
			Assert.True(Count("SELECT COUNT(*) FROM AccessGroup WHERE AccessGroupName = 'Cashiering/Register Groups/East'") == 1);

			host.Execute("click btnEdit");
			host.Execute("set ebGroupName West");
			host.Execute("click btnUpdateGroup");
			host.Execute("answer Yes");
			CashRegister r = StoredRegister(apart);
			Assert.False(r.MiscSetup.IsTenderAllowed);
			Assert.True(r.CashSetup.IsOpendrawerOnTransaction && r.IsUsingRegisterGroup);
		}

		private static string StoredRegisterNode(AppHost host, string group, string id, params string[] sets)
		{
			string node = AddRegister(host, group, id, sets);
			Assert.NotNull(node);
			return node;
		}

		[Fact]
		public void DeleteRegisterGroupOnlyWhenEmpty()
		{
			AppHost host = TestHost.Start();
			string group = AddGroup(host, "North");
			string reg = StoredRegisterNode(host, group, "R1");
			host.Execute("menu " + group + " onDeleteRegisterGroupSetup");
			Assert.Equal("Register group cannot be deleted because it is has child registers.", host.Messages.Last());
			Assert.NotNull(Node(host, n => n.ID == group));

			host.Execute("menu " + reg + " onDeleteCashRegister");
			host.Execute("menu " + group + " onDeleteRegisterGroupSetup");
			Assert.Null(Node(host, n => n.ID == group));
			Assert.Equal(0, Count("SELECT COUNT(*) FROM RegisterGroupSetup"));
			Assert.Equal(0, Count("SELECT COUNT(*) FROM CashRegister"));
		}

		[Fact]
		public void AddCashRegisterStartsFromItsGroup()
		{
			AppHost host = TestHost.Start();
			int credit = Account("Crd", false);
			string group = AddGroup(host, "North", "cbIsCreditAllowed true", "ddbCreditMA Crd");
			StoredRegisterNode(host, group, "R1");

			host.Execute("menu " + group + " onAddCashRegister");
			Assert.Equal("North", host.Value("ebRegisterGroup"));
			Assert.Equal("true", host.Value("cbIsCreditAllowed"));
			Assert.Equal(credit.ToString(), host.Value("ddbCreditMA"));
			host.Execute("set ebRegisterID R1");
			host.Execute("click btnSave");
			Assert.Equal("Register ID R1 already exists.", host.Messages.Last());
			host.Execute("set ebRegisterID R2");
			host.Execute("set ebEffectiveDate 2030-01-01");
			host.Execute("set ebExpireDate 2029-01-01");
			host.Execute("click btnSave");
			Assert.Equal("error: Effective date is greater than expire date.", host.Messages.Last());
			host.Execute("set ebExpireDate 2031-01-01");
			host.Execute("click btnSave");

			TreeNodeWeb node = Node(host, n => n.Text == "R2");
			Assert.Contains(node, Node(host, n => n.ID == group).Children);
			CashRegister r = StoredRegister(node.ID);
			Assert.Equal(new DateTime(2031, 1, 1), r.ExpireDate);
			Assert.True(r.CreditSetup.IsTenderAllowed && r.IsUsingRegisterGroup);
			Assert.Equal(credit, r.CreditSetup.MerchantAccountKey.MerchantAccountKey);
		}

		[Fact]
		public void EditCashRegisterUsesGroupOnlyWhileTendersEqual()
		{
			AppHost host = TestHost.Start();
			string reg = StoredRegisterNode(host, AddGroup(host, "North"), "R1");
			host.Execute("select " + reg);
			host.Execute("click btnEdit");
			host.Execute("set cbIsEscrowAllowed true");
			host.Execute("click btnUpdate");
			Assert.False(StoredRegister(reg).IsUsingRegisterGroup);
			Assert.True(StoredRegister(reg).EscrowSetup.IsTenderAllowed);

			host.Execute("click btnEdit");
			host.Execute("set cbIsEscrowAllowed false");
			host.Execute("click btnUpdate");
			Assert.True(StoredRegister(reg).IsUsingRegisterGroup);
		}

		[Fact]
		public void ChangeRegisterGroupThroughTheSearch()
		{
			AppHost host = TestHost.Start();
			string south = AddGroup(host, "South", "cbIsMiscAllowed true");
			string reg = StoredRegisterNode(host, AddGroup(host, "North"), "R1", "cbIsCashAllowed true");
			host.Execute("select " + reg);
			host.Execute("click btnEdit");
			host.Execute("click ebRegisterGroup");
			Assert.Equal("Register Group Search", host.TopWindow.Title);
			Assert.Equal("[2] 2 | South | ; [3] 3 | North | ", host.Value("grdRegisterGroups"));
			host.Execute("set ebRegisterGroup So%");
			host.Execute("click button1");
			Assert.Equal("[2] 2 | South | ", host.Value("grdRegisterGroups"));
			host.Execute("click button2");
			Assert.Equal("", host.Value("ebRegisterGroup"));
			host.Execute("grid grdRegisterGroups select " + Key(south));
			host.Execute("click button3");

			Assert.Equal("Cashiering Setup", host.TopWindow.Title);
			Assert.StartsWith("The tender type setting for this register are different", host.PendingMessage);
			host.Execute("answer Yes");
			Assert.Equal("South", host.Value("ebRegisterGroup"));
			Assert.Equal("true", host.Value("cbIsMiscAllowed"));
			Assert.Equal("false", host.Value("cbIsCashAllowed"));
			host.Execute("click btnUpdate");
			CashRegister r = StoredRegister(reg);
			Assert.Equal(Key(south), r.RegisterGroupSetupKey.RegisterGroupSetupKey);
			Assert.True(r.MiscSetup.IsTenderAllowed && r.IsUsingRegisterGroup);
		}

		[Fact]
		public void DeleteCashRegister()
		{
			AppHost host = TestHost.Start();
			string reg = StoredRegisterNode(host, AddGroup(host, "North"), "R1");
			host.Execute("select " + reg);
			host.Execute("menu " + reg + " onDeleteCashRegister");
			Assert.Null(Node(host, n => n.ID == reg));
			Assert.Equal("/Cashiering/BlankControl.ascx", host.Value("uccDetailInfo"));
			Assert.Equal(0, Count("SELECT COUNT(*) FROM CashRegister"));
		}

		[Fact]
		public void RegisterHardwareOfARegister()
		{
			AppHost host = TestHost.Start();
			string reg = StoredRegisterNode(host, AddGroup(host, "North"), "R1");
			host.Execute("select " + reg);
			host.Execute("click btnRegisterHardware");
			Assert.Equal("Register Hardware Configuration", host.TopWindow.Title);
			Assert.True(host.IsEnabled("btnTestDevice") && host.IsEnabled("btnSyncDevice"));
			host.Execute("click btnTestDevice");
			Assert.Equal("Select a device setup to test.", host.Messages.Last());

			host.Execute("click lblUpdateRegInfo");
			Assert.Equal(Environment.MachineName, host.Value("ebMachineName"));
			Assert.NotEqual("", host.Value("ebMacID"));
			Assert.Equal(Environment.MachineName, StoredRegister(reg).MachineName);
			host.Execute("click lblClearRegInfo");
			Assert.Equal("", host.Value("ebCPUSeial"));
			Assert.Equal("", StoredRegister(reg).MacID);
			host.Execute("click btnEdit");
			host.Execute("set ebMachineName TILL-9");
			Assert.Equal("TILL-9", StoredRegister(reg).MachineName);

			host.Execute("click btnSyncDevice");
			host.Execute("answer Yes");
			Assert.Equal(3, Count("SELECT COUNT(*) FROM RegisterHardwareSetup WHERE CashRegisterKey = @p0", Key(reg)));
			string printer = Convert.ToString(Database.Scalar("SELECT RegisterHardwareSetupKey FROM RegisterHardwareSetup WHERE DeviceName = 'PRINTER'"));
			Assert.Contains("PRINTER | PRINTER | Receipt printer", host.Value("gdPOSHardware"));
			host.Execute("grid gdPOSHardware select " + printer);
			host.Execute("click btnTestDevice");
			Assert.Equal("Device Test Results: PRINTER (Receipt printer): printed a test page.", host.Messages.Last());

			host.Execute("click ebScannerFormula");
			host.Execute("click button2");
			host.Execute("set ebDisplayName Scan");
			host.Execute("click btnOK");
			host.Execute("grid CalcGrid select 2");
			host.Execute("click button1");
			Assert.Equal("Scan", host.Value("ebScannerFormula"));
			host.Execute("click btnUpdate");
			Assert.Equal(2L, Count("SELECT ScannerFormulaKey FROM CashRegister WHERE CashRegisterKey = @p0", Key(reg)));
			Assert.False(host.IsEnabled("ebMachineName"));
		}
		#endregion

		#region Rules
		[Fact]
		public void TemplateCheckComparesTendersAndTheCheckCreditDebitAccounts()
		{
			TestHost.Start();
			int credit = Account("Crd", false);
			RegisterGroupSetup g = new RegisterGroupSetup { RegisterGroup = "North" };
			g.CreditSetup = new TenderTypeSetup { IsTenderAllowed = true };
			CashRegister r = new CashRegister { RegisterGroupSetupKey = g };
			r.CreditSetup = g.CreditSetup;
			CashieringSetupApplet applet = new CashieringSetupApplet();
			Assert.True(applet.CheckIfUsingTemplate(r));

			r.CreditSetup.MerchantAccountKey.MerchantAccountKey = credit;
			Assert.False(applet.CheckIfUsingTemplate(r));
			r.CreditSetup = g.CreditSetup;
			r.MiscSetup = new TenderTypeSetup { IsOpendrawerOnTransaction = true };
			Assert.False(applet.CheckIfUsingTemplate(r));
		}

		[Fact]
		public void DateCheckRefusesAnUpdateWithEffectiveAfterExpire()
		{
			AppHost host = TestHost.Start();
			string reg = StoredRegisterNode(host, AddGroup(host, "North"), "R1", "ebEffectiveDate 2030-01-01");
			host.Execute("select " + reg);
			host.Execute("click btnEdit");
			host.Execute("set ebExpireDate 2029-12-31");
			host.Execute("click btnUpdate");
			Assert.Equal("error: Effective date is greater than expire date.", host.Messages.Last());
			Assert.Equal(DateTime.MinValue, StoredRegister(reg).ExpireDate);
			host.Execute("set ebExpireDate 2030-01-01");
			host.Execute("click btnUpdate");
			Assert.Equal(new DateTime(2030, 1, 1), StoredRegister(reg).ExpireDate);
		}

		[Fact]
		public void DuplicateRegisterIdIsRefusedOnAddAndUpdate()
		{
			TestHost.Start();
			CashRegister a = new CashRegister { RegisterID = "R1" }, b = new CashRegister { RegisterID = "R1" };
			Assert.True(a.Add().IsSuccess);
			Result res = b.Add();
			Assert.Equal(RegisterManager.ResultCodes.REGISTER_ID_EXISTED, res.Code);
			b.RegisterID = "R2";
			Assert.True(b.Add().IsSuccess);
			b.RegisterID = "R1";
			Assert.False(b.Update().IsSuccess);
			Assert.Equal(1, Count("SELECT COUNT(*) FROM CashRegister WHERE RegisterID = 'R1'"));
		}

		[Fact]
		public void RefusedGroupDeleteKeepsItsRightsAndDoneDeleteRemovesThem()
		{
			AppHost host = TestHost.Start();
			string group = AddGroup(host, "North");
			string reg = StoredRegisterNode(host, group, "R1");
			host.Execute("menu " + group + " onDeleteRegisterGroupSetup");
			Assert.Equal(1, Count("SELECT COUNT(*) FROM AccessItem WHERE AccessName = 'North'"));
			host.Execute("menu " + reg + " onDeleteCashRegister");
			host.Execute("menu " + group + " onDeleteRegisterGroupSetup");
			Assert.Equal(0, Count("SELECT COUNT(*) FROM AccessItem WHERE AccessName = 'North'"));
			Assert.Equal(0, Count("SELECT COUNT(*) FROM AccessGroup"));
		}

		[Fact]
		public void SearchFilterTakesPatternsAndPercentForAll()
		{
			AppHost host = TestHost.Start();
			AddGroup(host, "North");
			AddGroup(host, "Northeast");
			string reg = StoredRegisterNode(host, AddGroup(host, "South"), "R1");
			host.Execute("select " + reg);
			host.Execute("click btnEdit");
			host.Execute("click ebRegisterGroup");
			foreach (var c in new[] { Tuple.Create("North", "North"), Tuple.Create("North%", "North,Northeast"),
				Tuple.Create("%th", "North,South"), Tuple.Create("%", "North,Northeast,South"), Tuple.Create("x%", "") })
			{
				host.Execute("set ebRegisterGroup " + c.Item1);
				host.Execute("click button1");
				string names = string.Join(",", host.Value("grdRegisterGroups").Split(';').Where(x => x.Trim() != "")
					.Select(x => x.Split('|')[1].Trim()));
				Assert.Equal(c.Item2, names);
			}
			host.Execute("click button4");
			Assert.Equal("Cashiering Setup", host.TopWindow.Title);
			Assert.Null(host.PendingMessage);
		}

		[Fact]
		public void DeviceSyncKeepsKnownAddsNewAndRemovesGoneDevices()
		{
			AppHost host = TestHost.Start();
			string reg = StoredRegisterNode(host, AddGroup(host, "North"), "R1");
			int r = Key(reg);
			Database.Execute("INSERT INTO RegisterHardwareSetup VALUES (7, @p0, 'MSR', 'Y', 1, 'Old reader')", r);
			Database.Execute("INSERT INTO RegisterHardwareSetup VALUES (8, @p0, 'MICR', 'Y', 2, 'Check reader')", r);
			host.Execute("select " + reg);
			host.Execute("click btnRegisterHardware");
			host.Execute("click btnSyncDevice");
			host.Execute("answer No");
			Assert.Equal(2, Count("SELECT COUNT(*) FROM RegisterHardwareSetup"));
			host.Execute("click btnSyncDevice");
			host.Execute("answer Yes");

			Assert.Equal("MSR", Database.Scalar("SELECT DeviceName FROM RegisterHardwareSetup WHERE RegisterHardwareSetupKey = 7"));
			Assert.Equal(0, Count("SELECT COUNT(*) FROM RegisterHardwareSetup WHERE DeviceName = 'MICR'"));
			Assert.Equal(3L, Count("SELECT POSHardwareType FROM RegisterHardwareSetup WHERE DeviceName = 'DRAWER' AND IsEnabled = 'N'"));
			Assert.DoesNotContain("MICR", host.Value("gdPOSHardware"));
		}
		#endregion
	}
}
