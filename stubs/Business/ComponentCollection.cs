// Stands in for the maker's platform (Welririx): a list of business components loaded from their table.
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Welririx.Core.Data;
using Welririx.Core.Security;

namespace Welririx.Core.Business
{
	public abstract class ComponentCollection<T> : IEnumerable where T : Component, new()
	{
		private readonly List<T> m_lstItems = new List<T>();
		private AccessUser m_oUser;

		public AccessUser UserInfo
		{
			get { return m_oUser ?? ServerApplication.CurrentUser; }
			set { m_oUser = value; }
		}

		public int Count { get { return m_lstItems.Count; } }
		public T this[int index] { get { return m_lstItems[index]; } }

		#region Load
		/// <summary>Loads every row, by key; NoDataFound when there is none.</summary>
		public virtual Result Load() { return LoadWhere(null); }

		public Result Load(bool all) { return Load(); }

		public Result Load(DBOperativeCollection where) { return Load(null, where); }

		/// <summary>Loads the rows matching where (AND-ed), ordered by sort, then by key.</summary>
		public Result Load(DBOperativeCollection sort, DBOperativeCollection where)
		{
			List<object> args = new List<object>();
			string sqlWhere = where.ToWhere(args);
			return Select(sqlWhere, sort == null ? null : sort.ToOrderBy(), args.ToArray());
		}

		/// <summary>Loads the rows matching a SQL condition (args bound as @p0, @p1 ...).</summary>
		protected Result LoadWhere(string sqlWhere, params object[] args)
		{
			return Select(sqlWhere, null, args);
		}

		private Result Select(string sqlWhere, string orderBy, object[] args)
		{
			m_lstItems.Clear();
			T proto = new T();
			string sql = "SELECT * FROM [" + proto.TableName + "]";
			if (!string.IsNullOrEmpty(sqlWhere)) sql += " WHERE " + sqlWhere;
			sql += " ORDER BY " + (string.IsNullOrEmpty(orderBy) ? "" : orderBy + ", ") + "[" + proto.KeyProperty + "]";
			DataTable dt = Database.Query(sql, args);
			Result res = Result.Success;
			foreach (DataRow row in dt.Rows)
			{
				T item = new T();
				item.UserInfo = UserInfo;
				res += item.LoadRow(row);
				m_lstItems.Add(item);
			}
			return dt.Rows.Count == 0 ? res + Result.NoDataFound : res;
		}
		#endregion

		#region In memory
		public Result Add(T item)
		{
			m_lstItems.Add(item);
			return Result.Success;
		}

		public Result Clear()
		{
			m_lstItems.Clear();
			return Result.Success;
		}

		/// <summary>The item of that key; NoDataFound when absent.</summary>
		public Result FindByKey(int key, ref IComponent comp)
		{
			foreach (T item in m_lstItems)
			{
				if (item.Key == key)
				{
					comp = item;
					return Result.Success;
				}
			}
			return Result.NoDataFound;
		}

		public IEnumerator GetEnumerator() { return m_lstItems.GetEnumerator(); }
		#endregion
	}
}
