// Stands in for the maker's platform (Welririx): a one-table query built from common ids, and its paged result.
using System.Collections.Generic;
using System.Data;
using Welririx.Core.Data.Paging;

namespace Welririx.Core.Data
{
	public class SqlBuilder
	{
		private string m_sTable;
		private DBOperativeCollection m_oWhere;
		private readonly List<string> m_lstSelect = new List<string>();
		private readonly List<string> m_lstOrder = new List<string>();

		public SqlBuilder(DataProvider provider)
		{
		}

		/// <summary>A new builder starts empty.</summary>
		public Result InitializeQuery()
		{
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

		/// <summary>Runs the query; dsp gets one table.</summary>
		public Result ExecuteSql(ref DataSetPager dsp)
		{
			List<object> args = new List<object>();
			string sql = "SELECT " + string.Join(", ", m_lstSelect) + " FROM [" + m_sTable + "] WHERE " + m_oWhere.ToWhere(args)
				+ " ORDER BY " + string.Join(", ", m_lstOrder);
			dsp = new DataSetPager();
			dsp.Tables.Add(new DataTablePager(Database.Query(sql, args.ToArray())));
			return Result.Success;
		}
	}
}

namespace Welririx.Core.Data.Paging
{
	/// <summary>The tables of a query result.</summary>
	public class DataSetPager
	{
		public List<DataTablePager> Tables { get; } = new List<DataTablePager>();
	}

	/// <summary>One table of a query result.</summary>
	public class DataTablePager
	{
		public DataTablePager(DataTable table) { Table = table; }

		public DataTable Table { get; }
	}
}
