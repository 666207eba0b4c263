using System;
using Welririx.Core;
using Welririx.UI.Web;
using Xunit;
namespace Welririx.Cashiering.Tests
{
	public class Dbg8Tests
	{
		[Fact]
		public void Dbg()
		{
			TestHost.Start();
			ChargeSetup c = new ChargeSetup { ChargeType = "Permits.Fence" }; c.ChargeGroup.Code = "Permits"; c.Add();
			AppHost host = TestHost.Restart();
			string o = "";
			foreach (string l in new[] { "menu nodeChargeSetups_0_0 onAddNewChargeSetup", "set uccPageSwap_ebChgType Permits.Deck", "click btnSave", "select nodePermits_0_Permits.Fence", "click btnEdit", "set uccDetailInfo_ebChgDescription Fence" })
				o += host.Execute(l);
			ChargeSetup cs = (ChargeSetup)host.TopWindow.Applet.CompList.GetByID("ChargeSetup");
			var f = host.TopWindow.Applet.GetType().GetField("_chargeSetup", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			object fv = f.GetValue(host.TopWindow.Applet);
			o += "\nBEFORE " + cs.GetHashCode() + " " + cs.ChargeSetupKey + " [" + cs.ChargeType + "] field=" + (fv == null ? "null" : fv.GetHashCode() + " " + ((ChargeSetup)fv).ChargeType) + " mode=" + host.TopWindow.Applet.GetStateValue("SelectedMode") + "\n";
			o += host.Execute("click btnUpdate");
			ChargeSetup cs2 = (ChargeSetup)host.TopWindow.Applet.CompList.GetByID("ChargeSetup");
			o += "\nAFTER " + cs2.GetHashCode() + " " + cs2.ChargeSetupKey + " [" + cs2.Description + "]\n";
			o += "DB " + Welririx.Core.Data.Database.Scalar("select group_concat(ChargeSetupKey || ChargeType || ifnull(Description,'-')) from ChargeSetup");
			System.IO.File.AppendAllText("/tmp/dbg8.txt", o);
		}
	}
}
