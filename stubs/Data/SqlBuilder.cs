// Stands in for the maker's platform (Welririx): a one-table query built from common ids, and its paged result.
using System;
using System.Collections.Generic;
using System.Data;
using Welririx.Core.Data.Paging;

namespace Welririx.Core.Data
{
	public class SqlBuilder
	{
		private readonly DataProvider m_oProvider;
		private string m_sTable;
		private DBOperativeCollection m_oWhere;
		private readonly List<string> m_lstSelect = new List<string>();
		private readonly List<string> m_lstOrder = new List<string>();

		public SqlBuilder(DataProvider provider)
		{
			m_oProvider = provider ?? new DataProvider();
		}

		public Result InitializeQuery()
		{
			m_sTable = null;
			m_oWhere = null;
			m_lstSelect.Clear();
			m_lstOrder.Clear();
			return Result.Success;
		}

		public Result SetAllWhereOperatives(DBOperativeCollection ops)
		{
			m_oWhere = ops;
			return Result.Success;
		}

		public Result AddTableToQuery(string productFamily, string table)
		{
			m_sTable = table;
			return Result.Success;
		}

		/// <summary>Selects the column of a common id; the result column is named by the common id.</summary>
		public Result AddSelectColumn(string productFamily, string commonId)
		{
			m_lstSelect.Add(DBOperative.Column(commonId) + " AS [" + commonId + "]");
			return Result.Success;
		}

		public Result AddOrderBy(string productFamily, string commonId)
		{
			m_lstOrder.Add(DBOperative.Column(commonId));
			return Result.Success;
		}

		/// <summary>Runs the query; dsp gets one table (NoDataFound when it has no rows).</summary>
		public Result ExecuteSql(ref DataSetPager dsp)
		{
			List<object> args = new List<object>();
			string sql = "SELECT " + (m_lstSelect.Count == 0 ? "*" : string.Join(", ", m_lstSelect)) + " FROM [" + m_sTable + "]";
			string where = m_oWhere == null ? null : m_oWhere.ToWhere(args);
			if (where != null) sql += " WHERE " + where;
			if (m_lstOrder.Count > 0) sql += " ORDER BY " + string.Join(", ", m_lstOrder);
			try
			{
				DataTable dt = m_oProvider.Query(sql, args.ToArray());
				dsp = new DataSetPager();
				dsp.Tables.Add(new DataTablePager(dt));
				return dt.Rows.Count == 0 ? Result.NoDataFound : Result.Success;
			}
			catch (Exception ex) { return Database.Fail(ex); }
		}
	}
}

namespace Welririx.Core.Data.Paging
{
	/// <summary>The tables of a query result.</summary>
	public class DataSetPager
	{
		private readonly List<DataTablePager> m_lstTables = new List<DataTablePager>();

		public List<DataTablePager> Tables { get { return m_lstTables; } }
	}

	/// <summary>One table of a query result.</summary>
	public class DataTablePager
	{
		public DataTablePager(DataTable table) { Table = table; }

		public DataTable Table { get; private set; }
	}
}
