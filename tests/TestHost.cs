using System;
using System.IO;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Welririx.Cashiering.Tests
{
	/// <summary>
	/// Starts the application as host/ does, on a fresh database, and opens the Cashiering Setup window;
	/// the steps and look-ups the tests share.
	/// </summary>
	public static class TestHost
	{
		/// <summary>The database of the last Start.</summary>
		public static string DbPath { get; private set; }

		/// <summary>Fresh temp database, the user signed in, the setup window open.</summary>
		public static AppHost Start(string user = "admin")
		{
			// Each Start gets a new, uniquely named file, so no test sees another test's records.
			DbPath = Path.Combine(Path.GetTempPath(), "cashiering-" + Guid.NewGuid().ToString("N") + ".db");
			return Restart(user);
		}

		/// <summary>Starts again on the same database (what a restart of the host does).</summary>
		public static AppHost Restart(string user = "admin")
		{
			// ServerApplication is started statically on DbPath. This process-wide state is why
			// test parallelization is disabled for the assembly.
			ServerApplication.Start(DbPath, user);
			// Host output is discarded.
			AppHost host = new AppHost(TextWriter.Null);
			Result res = host.Open("Welririx.Cashiering.CashieringSetupApplet");
			Assert.True(res.IsSuccess, res.Message);
			return host;
		}

		/// <summary>Runs the commands one after another, as a user types them at the host.</summary>
		public static void Run(this AppHost host, params string[] commands)
		{
			foreach (string command in commands)
				host.Execute(command);
		}

		/// <summary>The tree node of that id, null when the tree has none.</summary>
		public static TreeNodeWeb Node(this AppHost host, string id)
		{
			return Find(host.ClientTree, n => n.ID == id);
		}

		/// <summary>The first tree node showing that text, null when none.</summary>
		public static TreeNodeWeb NodeNamed(this AppHost host, string text)
		{
			return Find(host.ClientTree, n => n.Text == text);
		}

		private static TreeNodeWeb Find(TreeNodeWeb node, Func<TreeNodeWeb, bool> match)
		{
			if (node == null || match(node))
				return node;
			// Depth-first and parent before children, so the first match in tree order wins.
			return node.Children.Select(c => Find(c, match)).FirstOrDefault(n => n != null);
		}

		/// <summary>The record key a node id ends with (nodeRegister_3_7 gives 7).</summary>
		public static int KeyOf(string nodeId)
		{
			// The third part must be numeric. "nodePermit_0_Permit.Building" makes int.Parse
			// throw.
			return int.Parse(nodeId.Split('_')[2]);
		}

		/// <summary>The key of the grid's first row with a cell of that text, null when none.</summary>
		public static string RowKey(this AppHost host, string grid, string cell)
		{
			// Grid rows look like "[7] Receipt A | 7" and are separated by "; ". That row gives
			// "7" for the cell "Receipt A".
			foreach (string row in host.Value(grid).Split(new[] { "; " }, StringSplitOptions.RemoveEmptyEntries))
			{
				int end = row.IndexOf(']');
				if (row.Substring(end + 1).Split('|').Any(c => c.Trim() == cell))
					return row.Substring(1, end - 1);
			}
			return null;
		}

		/// <summary>The stored record of that key (int) or natural id (string); IsLoaded is false when there is none.</summary>
		public static T Stored<T>(object keyOrId) where T : Component, new()
		{
			T comp = new T();
			// An int selects the key property and anything else the natural-id property. The
			// value's type must match that property's type.
			typeof(T).GetProperty(keyOrId is int ? comp.KeyProperty : comp.IDProperty).SetValue(comp, keyOrId, null);
			comp.Load();
			return comp;
		}

		/// <summary>Adds a register group from the Register Groups node's menu (sets: "control value"); returns its node id.</summary>
		public static string AddGroup(this AppHost host, string name, params string[] sets)
		{
			host.Run("menu nodeRegisterGroups_0_0 onRegisterGroupsAdd", "set ebGroupName " + name);
			host.Run(sets.Select(s => "set " + s).ToArray());
			host.Execute("click btnSave");
			// The first node with that text is returned. If two nodes share the name, the wrong id
			// can come back. If the save failed there is no node, and reading ID throws.
			return host.NodeNamed(name).ID;
		}

		/// <summary>Adds a cash register from the group's menu (sets: "control value"); returns its node id.</summary>
		public static string AddRegister(this AppHost host, string groupNode, string registerId, params string[] sets)
		{
			host.Run("menu " + groupNode + " onAddCashRegister", "set ebRegisterID " + registerId);
			host.Run(sets.Select(s => "set " + s).ToArray());
			host.Execute("click btnSave");
			return host.NodeNamed(registerId).ID;
		}
	}
}
