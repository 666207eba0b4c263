// Stands in for the maker's platform (Welririx): the signed-in user and their rights (Settings/Users.xml).
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Security.AccessControl.ObjectAccess;

namespace Welririx.Security.AccessControl.ObjectAccess
{
	public interface IAccessUser
	{
		bool HasAccess(int accessId);
	}
}

namespace Welririx.Core.Security
{
	public class AccessUser : IAccessUser
	{
		private readonly HashSet<int> m_oRights = new HashSet<int>();
		private readonly bool m_bAll;

		/// <summary>A user with the access ids listed (space separated), or every right for "*".</summary>
		public AccessUser(string name, string access)
		{
			foreach (string id in access.Split(' '))
			{
				if (id == "*") m_bAll = true;
				else m_oRights.Add(Converter.CastToInt(id));
			}
		}

		/// <summary>The user of that name in AppBase/Settings/Users.xml (&lt;user name=".." access=".."/&gt;).</summary>
		public static AccessUser SignIn(string name)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings"), "Users.xml"));
			foreach (XmlElement user in doc.DocumentElement.SelectNodes("user"))
			{
				if (user.GetAttribute("name") == name) return new AccessUser(name, user.GetAttribute("access"));
			}
			throw new ApplicationException("Unknown user \"" + name + "\".");
		}

		public DataProvider UsersDefaultProvider { get; } = new DataProvider();

		public bool HasAccess(int accessId)
		{
			return m_bAll || m_oRights.Contains(accessId);
		}

		/// <summary>The key of the access group named by the path; 0 and NoDataFound when none.</summary>
		public int GetGroupId(string path, out Result res)
		{
			object key = Database.Scalar("SELECT AccessGroupKey FROM AccessGroup WHERE AccessGroupName = @p0 COLLATE NOCASE", path);
			res = key == null ? Result.NoDataFound : Result.Success;
			return Converter.CastToInt(key);
		}

		/// <summary>The AccessId of the item whose group path + "/" + AccessName is the path; 0 and NoDataFound when none.</summary>
		public object GetAccessId(string path, out Result res)
		{
			int cut = path.LastIndexOf('/');
			object id = Database.Scalar("SELECT i.AccessId FROM AccessItem i JOIN AccessGroup g ON g.AccessGroupKey = i.GroupKey"
				+ " WHERE g.AccessGroupName = @p0 COLLATE NOCASE AND i.AccessName = @p1 COLLATE NOCASE", path.Substring(0, cut), path.Substring(cut + 1));
			res = id == null ? Result.NoDataFound : Result.Success;
			return Converter.CastToInt(id);
		}
	}
}
