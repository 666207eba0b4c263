// Stands in for the maker's platform (Welririx): query conditions and sorts by common id ("Table.Column").
using System.Collections.Generic;
using System.Linq;

namespace Welririx.Core.Data
{
	public enum ComparisonOperator
	{
		EqualTo, NotEqualTo, CaseInsensitiveEqualTo, CaseInsensitiveNotEqualTo, IsLessThanOrEqualTo, IsGreaterThanOrEqualTo, LIKE
	}

	public enum Concatinator { And, Unused }

	/// <summary>A condition or sort of a query.</summary>
	public abstract class DBOperative
	{
		/// <summary>The SQL condition, its values appended to args.</summary>
		internal abstract string ToWhere(List<object> args);

		/// <summary>The column of a common id: "Table.Column", "Table.Fk.Key" (the Fk column), "Table" (its key).</summary>
		internal static string Column(string commonId)
		{
			string[] parts = commonId.Split('.');
			if (parts.Length == 1) return "[" + parts[0] + "].[" + parts[0] + "Key]";
			return "[" + parts[0] + "].[" + parts[1] + "]";
		}
	}

	/// <summary>A condition on (or, without operator, a sort by) the column of a common id.</summary>
	public class IDOperativeByCommonID : DBOperative
	{
		private readonly string m_sCommonId;
		private readonly ComparisonOperator m_eOp;
		private readonly object m_oValue;

		public IDOperativeByCommonID(string productFamily, string commonId)
		{
			m_sCommonId = commonId;
		}

		public IDOperativeByCommonID(string productFamily, string commonId, ComparisonOperator op, object value)
		{
			m_sCommonId = commonId;
			m_eOp = op;
			m_oValue = value;
		}

		internal string Column() { return Column(m_sCommonId); }

		internal override string ToWhere(List<object> args)
		{
			string col = Column();
			bool isNull = m_oValue == null || (m_oValue is string && ((string)m_oValue).ToLowerInvariant() == "null");
			if (isNull)
			{
				bool not = m_eOp == ComparisonOperator.NotEqualTo || m_eOp == ComparisonOperator.CaseInsensitiveNotEqualTo;
				return col + (not ? " IS NOT NULL" : " IS NULL");
			}
			string p = "@p" + args.Count;
			args.Add(Database.ToDb(m_oValue));
			switch (m_eOp)
			{
				case ComparisonOperator.NotEqualTo: return col + " <> " + p;
				case ComparisonOperator.CaseInsensitiveEqualTo: return "lower(" + col + ") = lower(" + p + ")";
				case ComparisonOperator.CaseInsensitiveNotEqualTo: return "lower(" + col + ") <> lower(" + p + ")";
				case ComparisonOperator.IsLessThanOrEqualTo: return col + " <= " + p;
				case ComparisonOperator.IsGreaterThanOrEqualTo: return col + " >= " + p;
				case ComparisonOperator.LIKE: return col + " LIKE " + p;
				default: return col + " = " + p;
			}
		}
	}

	/// <summary>A group of conditions OR-ed together.</summary>
	public class IDOpNestCollection : DBOperative
	{
		private readonly DBOperativeCollection m_oInner;

		public IDOpNestCollection(DBOperativeCollection inner, Concatinator before, Concatinator after)
		{
			m_oInner = inner;
		}

		internal override string ToWhere(List<object> args)
		{
			return m_oInner.Join(args, " OR ");
		}
	}

	/// <summary>Conditions (AND-ed) or sorts of a query.</summary>
	public class DBOperativeCollection
	{
		private readonly List<DBOperative> m_lstOps = new List<DBOperative>();

		public Result Add(DBOperative op)
		{
			m_lstOps.Add(op);
			return Result.Success;
		}

		public int Count { get { return m_lstOps.Count; } }

		internal string ToWhere(List<object> args) { return Join(args, " AND "); }

		internal string Join(List<object> args, string op)
		{
			return "(" + string.Join(op, m_lstOps.Select(o => o.ToWhere(args))) + ")";
		}

		/// <summary>The ORDER BY list of the sort operatives.</summary>
		internal string ToOrderBy()
		{
			return string.Join(", ", m_lstOps.OfType<IDOperativeByCommonID>().Select(o => o.Column()));
		}
	}
}
