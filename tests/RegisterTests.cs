/*
 * Drives register groups, cash registers, the Register Group Search popup and the register
 * hardware screen through the AppHost. Results are checked against the host's values and messages,
 * against stored records, and against direct SQL counts through Database. Merchant accounts are
 * stored straight through the model by Account, while groups and registers come from host.AddGroup
 * and host.AddRegister, which take "control value" setting strings. A recurring rule is the
 * template check: a register is marked as using its group while its tender settings equal the
 * group's. Renaming a group or moving a register to another group asks whether registers whose
 * settings differ should be overwritten.
 */
using System;
using System.Linq;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.Cashiering.Tests
{
	/// <summary>
	/// Register groups, cash registers, the register group search and the register hardware, run through the host.
	/// </summary>
	public class RegisterTests
	{
		#region Helpers
		/// <summary>Stores a merchant account (checking or credit); returns its key.</summary>
		private static int Account(string name, bool checking)
		{
			// The two flags are set opposite, so each account made here is either checking or
			// credit.
			MerchantAccount ma = new MerchantAccount { AccountName = name, IsChecking = checking, IsCredit = !checking };
			Assert.True(ma.Add().IsSuccess);
			// The key is assigned by Add and read after it succeeds.
			return ma.MerchantAccountKey;
		}

		private static RegisterGroupSetup StoredGroup(string nodeId)
		{
			return TestHost.Stored<RegisterGroupSetup>(TestHost.KeyOf(nodeId));
		}

		private static CashRegister StoredRegister(string nodeId)
		{
			return TestHost.Stored<CashRegister>(TestHost.KeyOf(nodeId));
		}

		/// <summary>
		/// Convert.ToInt64 turns whatever numeric type Scalar returns into a long. This lets
		/// assertions compare plain numbers, including the non-count query in DeviceSync.
		/// </summary>
		private static long Count(string sql, params object[] args) { return Convert.ToInt64(Database.Scalar(sql, args)); }

		/// <summary>The group names the Register Group Search grid lists.</summary>
		private static string ListedGroups(AppHost host)
		{
			// The grid value holds rows split by ';' and cells split by '|', with the group name
			// in the second cell. For example, "x|North;y|Northeast;" gives "North,Northeast", and
			// the empty piece after the last ';' is dropped.
			return string.Join(",", host.Value("grdRegisterGroups").Split(';').Where(r => r.Trim() != "").Select(r => r.Split('|')[1].Trim()));
		}

		/// <summary>
		/// Both the add and the update of a register report a bad date range with this
		/// "error:"-prefixed text.
		/// </summary>
		private const string DATE_ERROR = "error: Effective date is greater than expire date.";
		#endregion

		#region Jobs
		[Fact]
		public void AddRegisterGroup_StoresTendersAndAccounts()
		{
			AppHost host = TestHost.Start();
			int check = Account("Chk", true), credit = Account("Crd", false);
			// Saving with no group name keeps the add dialog open.
			host.Run("menu nodeRegisterGroups_0_0 onRegisterGroupsAdd", "click btnSave");
			Assert.Equal("Group Name is required.", host.ValidationMessage("ebGroupName"));
			Assert.Equal("Add Register Group", host.TopWindow.Title);

			// Here merchant accounts are picked by name, while other tests pass the account key.
			string node = host.AddGroup("North", "ebDescription Front", "cbIsCashAllowed true", "cbIsCheckAllowed true",
				"cbIsCheckOpenCashDrawer true", "ddbCheckMA Chk", "ddbCreditMA Crd");

			Assert.Contains("Register Group \"North\" is added. Setup your Role rights accordingly.", host.Messages);
			Assert.Equal("Cashiering Setup", host.TopWindow.Title);
			RegisterGroupSetup g = StoredGroup(node);
			Assert.Equal("Front", g.Description);
			Assert.True(g.CashSetup.IsTenderAllowed && g.CheckSetup.IsTenderAllowed && g.CheckSetup.IsOpendrawerOnTransaction);
			// Credit tender stays off even though a credit account was chosen; the account is
			// stored regardless of the tender flag.
			Assert.False(g.CreditSetup.IsTenderAllowed);
			Assert.Equal(check, g.CheckSetup.MerchantAccountKey.MerchantAccountKey);
			Assert.Equal(credit, g.CreditSetup.MerchantAccountKey.MerchantAccountKey);
		}

		[Fact]
		public void EditRegisterGroup_UpdatesTendersAndAccounts_RenameRenamesItsRights()
		{
			AppHost host = TestHost.Start();
			Account("Chk", true);
			string node = host.AddGroup("North", "ddbCheckMA Chk");
			// Choosing none for the check account is stored as key 1, as the next assertions
			// expect.
			host.Run("select " + node, "click btnEdit", "set cbIsDebitAllowed true", "set ddbCheckMA none", "click btnUpdate");
			RegisterGroupSetup g = StoredGroup(node);
			Assert.True(g.DebitSetup.IsTenderAllowed);
			Assert.Equal(1, g.CheckSetup.MerchantAccountKey.MerchantAccountKey);
			// After the update the group name box is read-only again.
			Assert.False(host.IsEnabled("ebGroupName"));

			// A rename goes through btnUpdateGroup, and exactly one access group then carries the
			// new path.
			host.Run("click btnEdit", "set ebGroupName East", "click btnUpdateGroup");
			Assert.Equal("East", StoredGroup(node).RegisterGroup);
			Assert.Equal(1, Count("SELECT COUNT(*) FROM AccessGroup WHERE AccessGroupName = 'Cashiering/Register Groups/East'"));
		}

		[Fact]
		public void DeleteEmptyRegisterGroup_RemovesItAndItsRights()
		{
			AppHost host = TestHost.Start();
			string group = host.AddGroup("North");
			host.Execute("menu " + group + " onDeleteRegisterGroupSetup");
			Assert.Null(host.Node(group));
			Assert.False(StoredGroup(group).IsLoaded);
			// Deleting the group also leaves no access item for its name and no access groups at
			// all.
			Assert.Equal(0, Count("SELECT COUNT(*) FROM AccessItem WHERE AccessName = 'North'"));
			Assert.Equal(0, Count("SELECT COUNT(*) FROM AccessGroup"));
		}

		[Fact]
		public void AddCashRegister_StartsFromItsGroup()
		{
			AppHost host = TestHost.Start();
			int credit = Account("Crd", false);
			string group = host.AddGroup("North", "cbIsCreditAllowed true", "ddbCreditMA Crd");
			host.Execute("menu " + group + " onAddCashRegister");
			// The add form starts from the group: its name, its credit tender and its credit
			// account key are prefilled.
			Assert.Equal("North", host.Value("ebRegisterGroup"));
			Assert.Equal("true", host.Value("cbIsCreditAllowed"));
			Assert.Equal(credit.ToString(), host.Value("ddbCreditMA"));
			host.Run("set ebRegisterID R1", "set ebExpireDate 2031-01-01", "click btnSave");

			TreeNodeWeb node = host.NodeNamed("R1");
			Assert.Contains(node, host.Node(group).Children);
			CashRegister r = StoredRegister(node.ID);
			Assert.Equal(new DateTime(2031, 1, 1), r.ExpireDate);
			// The register keeps the group's tenders, so it is marked as using the group.
			Assert.True(r.CreditSetup.IsTenderAllowed && r.IsUsingRegisterGroup);
			Assert.Equal(credit, r.CreditSetup.MerchantAccountKey.MerchantAccountKey);
		}

		[Fact]
		public void EditCashRegister_ChangeItsGroupThroughTheSearch_ThenDeleteIt()
		{
			AppHost host = TestHost.Start();
			string south = host.AddGroup("South", "cbIsMiscAllowed true", "cbIsCashAllowed true");
			// The register allows cash and misc while North allows neither, so it differs from its
			// current group; South allows both.
			string reg = host.AddRegister(host.AddGroup("North"), "R1", "cbIsCashAllowed true", "cbIsMiscAllowed true");
			host.Run("select " + reg, "click btnEdit", "click ebRegisterGroup");
			Assert.Equal("Register Group Search", host.TopWindow.Title);
			// button3 takes the selected group from the search grid and closes the popup.
			host.Run("grid grdRegisterGroups select " + TestHost.KeyOf(south), "click button3");

			Assert.Equal("Cashiering Setup", host.TopWindow.Title);
			Assert.StartsWith("The tender type setting for this register are different", host.PendingMessage);
			// Answering Yes copies South's tenders onto the register before the update saves it.
			host.Execute("answer Yes");
			Assert.Equal("South", host.Value("ebRegisterGroup"));
			Assert.Equal("true", host.Value("cbIsMiscAllowed"));
			Assert.Equal("true", host.Value("cbIsCashAllowed"));
			host.Execute("click btnUpdate");
			CashRegister r = StoredRegister(reg);
			Assert.Equal(TestHost.KeyOf(south), r.RegisterGroupSetupKey.RegisterGroupSetupKey);
			Assert.True(r.CashSetup.IsTenderAllowed && r.MiscSetup.IsTenderAllowed && r.IsUsingRegisterGroup);

			host.Execute("menu " + reg + " onDeleteCashRegister");
			Assert.Null(host.Node(reg));
			// After the delete the detail area falls back to the blank control.
			Assert.Equal("/Cashiering/BlankControl.ascx", host.Value("uccDetailInfo"));
			Assert.False(StoredRegister(reg).IsLoaded);
		}

		[Fact]
		public void RegisterHardwareOfARegister()
		{
			AppHost host = TestHost.Start();
			string reg = host.AddRegister(host.AddGroup("North"), "R1");
			host.Run("select " + reg, "click btnRegisterHardware");
			Assert.Equal("Register Hardware Configuration", host.TopWindow.Title);
			Assert.True(host.IsEnabled("btnTestDevice") && host.IsEnabled("btnSyncDevice"));
			host.Execute("click btnTestDevice");
			// Testing with no device row selected only shows a prompt.
			Assert.Equal("Select a device setup to test.", host.Messages.Last());

			// lblUpdateRegInfo fills the machine fields from the running machine and stores them
			// without a btnUpdate.
			host.Execute("click lblUpdateRegInfo");
			Assert.Equal(Environment.MachineName, host.Value("ebMachineName"));
			Assert.NotEqual("", host.Value("ebMacID"));
			Assert.Equal(Environment.MachineName, StoredRegister(reg).MachineName);
			host.Execute("click lblClearRegInfo");
			Assert.Equal("", host.Value("ebCPUSeial"));
			Assert.Equal("", StoredRegister(reg).MacID);
			// The machine name is checked in storage right after the set, without btnUpdate.
			host.Run("click btnEdit", "set ebMachineName TILL-9");
			Assert.Equal("TILL-9", StoredRegister(reg).MachineName);

			host.Run("click btnSyncDevice", "answer Yes");
			// The device row is found by its name and selected before the test is run on it.
			host.Run("grid gdPOSHardware select " + host.RowKey("gdPOSHardware", "PRINTER"), "click btnTestDevice");
			Assert.Equal("Device Test Results: PRINTER (Receipt printer): printed a test page.", host.Messages.Last());

			// In the formula popup, button2 adds a formula, then button1 picks the selected
			// CalcGrid row into the box.
			host.Run("click ebScannerFormula", "click button2", "set ebDisplayName Scan", "click btnOK");
			host.Run("grid CalcGrid select " + host.RowKey("CalcGrid", "Scan"), "click button1");
			Assert.Equal("Scan", host.Value("ebScannerFormula"));
			host.Execute("click btnUpdate");
			Assert.Equal("Scan", StoredRegister(reg).ScannerFormulaKey.HandlerDisplayName);
			Assert.False(host.IsEnabled("ebMachineName"));
		}
		#endregion

		#region Rules
		[Fact]
		public void RenameRegisterGroup_RefusedWhenTheNameExists_AsksBeforeOverwritingRegistersSetApart()
		{
			AppHost host = TestHost.Start();
			host.AddGroup("South");
			string node = host.AddGroup("North", "cbIsCashAllowed true");
			// The register allows misc, which North does not, so it is set apart from its group.
			string apart = host.AddRegister(node, "R1", "cbIsMiscAllowed true");
			Assert.False(StoredRegister(apart).IsUsingRegisterGroup);

			// The duplicate name is refused on the name box and the stored name stays North.
			host.Run("select " + node, "click btnEdit", "set ebGroupName South", "click btnUpdateGroup");
			Assert.Equal("A register group with this name already exists.", host.ValidationMessage("ebGroupName"));
			Assert.Equal("North", StoredGroup(node).RegisterGroup);

			// Changing the group's cash drawer setting prompts about registers that differ.
			// Answering No saves the group but leaves the set-apart register's own settings alone.
			host.Run("set ebGroupName East", "set cbIsCashOpenCashDrawer true", "click btnUpdateGroup");
			Assert.StartsWith("The tender type setting for one or more registers were modified", host.PendingMessage);
			host.Execute("answer No");
			Assert.Equal("East", StoredGroup(node).RegisterGroup);
			Assert.True(StoredGroup(node).CashSetup.IsOpendrawerOnTransaction);
			Assert.True(StoredRegister(apart).MiscSetup.IsTenderAllowed);

			// keeping its own name is no duplicate
			host.Run("click btnEdit", "set cbIsCheckAllowed true", "click btnUpdateGroup", "answer No");
			Assert.Null(host.ValidationMessage("ebGroupName"));
			Assert.True(StoredGroup(node).CheckSetup.IsTenderAllowed);

			// Answering Yes overwrites the register with the group's tenders: misc is cleared, the
			// drawer setting is copied, and it uses the group again.
			host.Run("click btnEdit", "set ebGroupName West", "click btnUpdateGroup", "answer Yes");
			CashRegister r = StoredRegister(apart);
			Assert.False(r.MiscSetup.IsTenderAllowed);
			Assert.True(r.CashSetup.IsOpendrawerOnTransaction && r.IsUsingRegisterGroup);
		}

		[Fact]
		public void RegisterGroupWithRegisters_IsNotDeleted()
		{
			AppHost host = TestHost.Start();
			string group = host.AddGroup("North");
			host.AddRegister(group, "R1");
			host.Execute("menu " + group + " onDeleteRegisterGroupSetup");
			Assert.Equal("Register group cannot be deleted because it is has child registers.", host.Messages.Last());
			Assert.NotNull(host.Node(group));
			Assert.True(StoredGroup(group).IsLoaded);
			// The refused delete also keeps the group's access item.
			Assert.Equal(1, Count("SELECT COUNT(*) FROM AccessItem WHERE AccessName = 'North'"));
		}

		/// <summary>Effective after expire is refused on add and on update; a blank date or equal dates pass.</summary>
		[Fact]
		public void DateCheck_RefusesEffectiveAfterExpireOnAddAndUpdate()
		{
			AppHost host = TestHost.Start();
			host.Run("menu " + host.AddGroup("North") + " onAddCashRegister", "set ebRegisterID R1",
				"set ebEffectiveDate 2030-01-01", "set ebExpireDate 2029-12-31", "click btnSave");
			Assert.Equal(DATE_ERROR, host.Messages.Last());
			// Blanking the expire date lets the same form save.
			host.Run("set ebExpireDate ", "click btnSave");
			string reg = host.NodeNamed("R1").ID;

			host.Run("select " + reg, "click btnEdit", "set ebExpireDate 2029-12-31", "click btnUpdate");
			Assert.Equal(DATE_ERROR, host.Messages.Last());
			// The refused update leaves the blank expire date stored as DateTime.MinValue.
			Assert.Equal(DateTime.MinValue, StoredRegister(reg).ExpireDate);
			// Equal effective and expire dates pass.
			host.Run("set ebExpireDate 2030-01-01", "click btnUpdate");
			Assert.Equal(new DateTime(2030, 1, 1), StoredRegister(reg).ExpireDate);
		}

		[Fact]
		public void DuplicateRegisterId_IsRefusedOnAddAndUpdate()
		{
			AppHost host = TestHost.Start();
			string group = host.AddGroup("North");
			host.AddRegister(group, "R1");
			string r2 = host.AddRegister(group, "R2");
			host.Run("menu " + group + " onAddCashRegister", "set ebRegisterID R1", "click btnSave");
			// On add the duplicate message has no "error:" prefix, while on update it does.
			Assert.Equal("Register ID R1 already exists.", host.Messages.Last());
			host.Execute("click btnCancel");

			host.Run("select " + r2, "click btnEdit", "set ebRegisterID R1", "click btnUpdate");
			Assert.Equal("error: Register ID R1 already exists.", host.Messages.Last());
			Assert.Equal("R2", StoredRegister(r2).RegisterID);
			// Neither attempt stored a second R1.
			Assert.Equal(1, Count("SELECT COUNT(*) FROM CashRegister WHERE RegisterID = 'R1'"));
		}

		/// <summary>The register is marked as using its group only while its tenders equal the group's.</summary>
		[Theory]
		[InlineData("cbIsEscrowAllowed true", "cbIsEscrowAllowed false")]
		[InlineData("cbIsMiscOpenCashDrawer true", "cbIsMiscOpenCashDrawer false")]
		public void TemplateCheck_UsesTheGroupOnlyWhileTheTendersEqualItsOwn(string change, string undo)
		{
			AppHost host = TestHost.Start();
			string reg = host.AddRegister(host.AddGroup("North"), "R1");
			host.Run("select " + reg, "click btnEdit", "set " + change, "click btnUpdate");
			Assert.False(StoredRegister(reg).IsUsingRegisterGroup);
			host.Run("click btnEdit", "set " + undo, "click btnUpdate");
			Assert.True(StoredRegister(reg).IsUsingRegisterGroup);
		}

		[Fact]
		public void TemplateCheck_SeesTheMerchantAccountChosenOnTheSameUpdate()
		{
			AppHost host = TestHost.Start();
			host.Run("menu nodePaymentProcessing_0_0 onAddPaymentProcessing", "set ebName Server", "click btnSave");
			host.Run("menu " + host.NodeNamed("Server").ID + " onAddMerchantAccount", "set ebAccountName Visa", "click btnSave");
			string reg = host.AddRegister(host.AddGroup("North"), "R1");
			// The group has no credit account, so choosing one on the register makes it differ on
			// that same update.
			host.Run("select " + reg, "click btnEdit", "set ddbCreditMA " + TestHost.KeyOf(host.NodeNamed("Visa").ID), "click btnUpdate");
			Assert.False(StoredRegister(reg).IsUsingRegisterGroup);
		}

		[Fact]
		public void SearchFilter_TakesAPatternOrPercentForAll()
		{
			AppHost host = TestHost.Start();
			host.AddGroup("North");
			host.AddGroup("Northeast");
			string reg = host.AddRegister(host.AddGroup("South"), "R1");
			// The filter is a pattern with % as a wildcard, so North% matches North and Northeast
			// but not South.
			host.Run("select " + reg, "click btnEdit", "click ebRegisterGroup", "set ebRegisterGroup North%", "click button1");
			Assert.Equal("North,Northeast", ListedGroups(host));
			host.Run("set ebRegisterGroup %", "click button1");
			Assert.Equal("North,Northeast,South", ListedGroups(host));
			// button2 clears the filter box.
			host.Execute("click button2");
			Assert.Equal("", host.Value("ebRegisterGroup"));

			// button4 closes the search without choosing, so there is no prompt and the group is
			// unchanged.
			host.Execute("click button4");
			Assert.Equal("Cashiering Setup", host.TopWindow.Title);
			Assert.Null(host.PendingMessage);
			Assert.Equal("South", host.Value("ebRegisterGroup"));
		}

		[Fact]
		public void DeviceSync_KeepsKnownAddsNewAndRemovesGoneDevices()
		{
			AppHost host = TestHost.Start();
			string reg = host.AddRegister(host.AddGroup("North"), "R1");
			int r = TestHost.KeyOf(reg);
			// Two device rows are inserted directly with keys 7 and 8 so the sync's effect on
			// known rows can be checked.
			Database.Execute("INSERT INTO RegisterHardwareSetup VALUES (7, @p0, 'MSR', 'Y', 1, 'Old reader')", r);
			Database.Execute("INSERT INTO RegisterHardwareSetup VALUES (8, @p0, 'MICR', 'Y', 2, 'Check reader')", r);
			// Answering No leaves the rows as they were.
			host.Run("select " + reg, "click btnRegisterHardware", "click btnSyncDevice", "answer No");
			Assert.Equal(2, Count("SELECT COUNT(*) FROM RegisterHardwareSetup"));
			host.Run("click btnSyncDevice", "answer Yes");

			// After Yes, MSR keeps its key 7, MICR is removed, and a DRAWER row is added disabled
			// with hardware type 3.
			Assert.Equal("MSR", Database.Scalar("SELECT DeviceName FROM RegisterHardwareSetup WHERE RegisterHardwareSetupKey = 7"));
			Assert.Equal(0, Count("SELECT COUNT(*) FROM RegisterHardwareSetup WHERE DeviceName = 'MICR'"));
			Assert.Equal(3L, Count("SELECT POSHardwareType FROM RegisterHardwareSetup WHERE DeviceName = 'DRAWER' AND IsEnabled = 'N'"));
			// The hardware grid no longer lists MICR either.
			Assert.DoesNotContain("MICR", host.Value("gdPOSHardware"));
		}
		#endregion
	}
}
