// Stands in for the maker's platform (Welririx): the application server (components, clock, settings, signed-in user).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Welririx.Core.Configuration;
using Welririx.Core.Data;
using Welririx.Core.Security;

namespace Welririx.Core
{
	public static class ServerApplication
	{
		private static readonly Dictionary<string, Type> s_oTypes = new Dictionary<string, Type>();
		private static readonly ConfigContext s_oConfig = new ConfigContext();

		public static ConfigContext ConfigContext { get { return s_oConfig; } }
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
			if (t == null || t.IsAbstract) return null;
			object o = Activator.CreateInstance(t, true);
			PropertyInfo p = t.GetProperty("UserInfo");
			if (p != null && p.CanWrite && p.PropertyType == typeof(AccessUser)) p.SetValue(o, user, null);
			return o;
		}

		public static DateTime GetDateNow() { return DateTime.Now; }
		public static DateTime GetDateToday() { return DateTime.Today; }

		/// <summary>The type of that full name in the loaded assemblies or the *.dll files of the app base dir.</summary>
		public static Type FindType(string fullName)
		{
			if (string.IsNullOrEmpty(fullName)) return null;
			lock (s_oTypes)
			{
				Type t;
				if (s_oTypes.TryGetValue(fullName, out t)) return t;
				t = Search(fullName);
				if (t == null)
				{
					foreach (string dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
					{
						try { Assembly.Load(AssemblyName.GetAssemblyName(dll)); } catch (Exception) { }
					}
					t = Search(fullName);
				}
				s_oTypes[fullName] = t;
				return t;
			}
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
