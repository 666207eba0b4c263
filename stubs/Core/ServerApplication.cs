// Stands in for the maker's platform (Welririx): the application server (components, clock, settings, signed-in user).
using System;
using System.IO;
using System.Reflection;
using Welririx.Core.Configuration;
using Welririx.Core.Data;
using Welririx.Core.Security;

namespace Welririx.Core
{
	public static class ServerApplication
	{
		public static ConfigContext ConfigContext { get; } = new ConfigContext();
		public static AccessUser CurrentUser { get; private set; }

		/// <summary>Opens the database (creating missing tables) and signs the user in.</summary>
		public static void Start(string databasePath, string userName)
		{
			Database.Open(databasePath);
			CurrentUser = AccessUser.SignIn(userName);
		}

		public static object NewComponent(string moniker, AccessUser user)
		{
			return NewComponent(moniker, null, user);
		}

		/// <summary>Creates the class whose full name is the moniker.</summary>
		public static object NewComponent(string moniker, object context, AccessUser user)
		{
			Type t = FindType(moniker);
			if (t == null) return null;
			object o = Activator.CreateInstance(t, true);
			t.GetProperty("UserInfo").SetValue(o, user, null);
			return o;
		}

		public static DateTime GetDateNow() { return DateTime.Now; }
		public static DateTime GetDateToday() { return DateTime.Today; }

		/// <summary>The type of that full name in the loaded assemblies or the *.dll files of the app base dir.</summary>
		public static Type FindType(string fullName)
		{
			Type t = Search(fullName);
			if (t != null) return t;
			foreach (string dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
			{
				try { Assembly.Load(AssemblyName.GetAssemblyName(dll)); } catch (Exception) { }
			}
			return Search(fullName);
		}

		private static Type Search(string fullName)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = null;
				try { t = a.GetType(fullName, false); } catch (Exception) { }
				if (t != null) return t;
			}
			return null;
		}
	}
}
