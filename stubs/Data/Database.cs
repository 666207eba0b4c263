// Stands in for the maker's platform (Welririx): the one SQLite database behind all components.
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;

namespace Welririx.Core.Data
{
	public static class Database
	{
		private static SqliteConnection s_oConn;
		private static SqliteTransaction s_oTran;
		private static int s_nTranLevel;
		private static bool s_bRollBackOnly;

		#region Open
		/// <summary>Opens (or creates) the database file and runs every *.sql under AppBase/Schema.</summary>
		public static void Open(string path)
		{
			if (s_oConn != null) s_oConn.Dispose();
			s_oTran = null;
			s_nTranLevel = 0;
			s_oConn = new SqliteConnection("Data Source=" + path + ";Version=3;");
			s_oConn.Open();
			string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema");
			foreach (string file in Directory.GetFiles(dir, "*.sql", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
				Execute(File.ReadAllText(file));
		}
		#endregion

		#region Statements
		/// <summary>Runs a query; args are bound as @p0, @p1 ...</summary>
		public static DataTable Query(string sql, params object[] args)
		{
			using (SqliteCommand cmd = Command(sql, args))
			using (SqliteDataAdapter da = new SqliteDataAdapter(cmd))
			{
				DataTable dt = new DataTable();
				da.Fill(dt);
				return dt;
			}
		}

		/// <summary>Runs a statement; gives the rows changed.</summary>
		public static int Execute(string sql, params object[] args)
		{
			using (SqliteCommand cmd = Command(sql, args)) return cmd.ExecuteNonQuery();
		}

		/// <summary>The first column of the first row, null when none.</summary>
		public static object Scalar(string sql, params object[] args)
		{
			using (SqliteCommand cmd = Command(sql, args))
			{
				object o = cmd.ExecuteScalar();
				return o is DBNull ? null : o;
			}
		}

		private static SqliteCommand Command(string sql, object[] args)
		{
			SqliteCommand cmd = new SqliteCommand(sql, s_oConn, s_oTran);
			for (int i = 0; i < args.Length; i++)
				cmd.Parameters.AddWithValue("@p" + i, ToDb(args[i]));
			return cmd;
		}
		#endregion

		#region Transactions
		/// <summary>Starts a transaction, or nests one more level into the open one.</summary>
		public static Result BeginTransaction()
		{
			if (s_nTranLevel++ == 0)
			{
				s_oTran = s_oConn.BeginTransaction();
				s_bRollBackOnly = false;
			}
			return Result.Success;
		}

		/// <summary>Ends a level; the outermost commits, unless an inner level rolled back.</summary>
		public static Result CommitTransaction()
		{
			if (--s_nTranLevel > 0) return Result.Success;
			bool rollBack = s_bRollBackOnly;
			if (rollBack) s_oTran.Rollback(); else s_oTran.Commit();
			s_oTran.Dispose();
			s_oTran = null;
			return rollBack ? new Result(-1, ResultSeverity.ERROR, "The transaction was rolled back.") : Result.Success;
		}

		/// <summary>Ends a level; the whole transaction is rolled back when the outermost ends.</summary>
		public static Result RollBackTransaction()
		{
			s_bRollBackOnly = true;
			if (--s_nTranLevel > 0) return Result.Success;
			s_oTran.Rollback();
			s_oTran.Dispose();
			s_oTran = null;
			return Result.Success;
		}
		#endregion

		#region Values
		internal static bool IsScalar(Type t)
		{
			return t == typeof(string) || t == typeof(int) || t == typeof(bool) || t == typeof(decimal) || t == typeof(DateTime) || t.IsEnum
				|| t == typeof(byte[]);
		}

		/// <summary>The stored form: bool 'Y'/'N', DateTime text (MinValue NULL), enum int, decimal real.</summary>
		internal static object ToDb(object v)
		{
			if (v == null) return DBNull.Value;
			if (v is bool) return (bool)v ? "Y" : "N";
			if (v is DateTime) return (DateTime)v == DateTime.MinValue ? (object)DBNull.Value : ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
			if (v is Enum) return Convert.ToInt32(v);
			if (v is decimal) return (double)(decimal)v;
			return v;
		}

		/// <summary>The property value of a stored one.</summary>
		internal static object FromDb(object v, Type t)
		{
			if (v == null || v is DBNull)
				return t == typeof(DateTime) ? DateTime.MinValue : t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t == typeof(bool)) return "Y".Equals(v);
			if (t == typeof(DateTime)) return Convert.ToDateTime(v, CultureInfo.InvariantCulture);
			if (t.IsEnum) return Enum.ToObject(t, Converter.CastToInt(v));
			return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
		}
		#endregion
	}

	/// <summary>The connection a user's queries go through (the stand-in has the one database).</summary>
	public class DataProvider
	{
	}
}
