// Stands in for the maker's platform (Welririx): business components persisted by reflection on SQLite.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Welririx.Core.Data;
using Welririx.Core.Security;

namespace Welririx.Core.Business
{
	public interface IComponent
	{
		Result Load();
		Result LoadByKey();
		Result LoadByID();
		Result Add();
		Result Update();
		Result Delete();
		Result Clear();
		Result CopyFrom(object source);
		bool IsLoaded { get; }
		object GetDataValue(string name);
		Result BeginTransaction();
		Result BeginTransaction(string name);
		Result CommitTransaction();
		Result CommitTransaction(string name);
		Result RollBackTransaction();
		Result RollBackTransaction(string name);
		AccessUser UserInfo { get; }
	}

	/// <summary>Keeps a public property out of the component's table.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class NotPersistedAttribute : Attribute { }

	/// <summary>
	/// A business object kept in the table TableName: each public get/set scalar property is a column of its name,
	/// a property holding another component is a column with that component's key. Key 1 means none.
	/// </summary>
	public abstract class Component : IComponent
	{
		private AccessUser m_oUser;

		protected Component()
		{
			if (Key <= 0) Key = 1;
		}

		#region Mapping
		public virtual string TableName { get { return GetType().Name; } }
		public virtual string KeyProperty { get { return TableName + "Key"; } }
		public virtual string IDProperty { get { return null; } }

		public AccessUser UserInfo
		{
			get { return m_oUser ?? ServerApplication.CurrentUser; }
			set { m_oUser = value; }
		}

		public bool IsLoaded { get; private set; }

		/// <summary>The key (KeyProperty), 1 when none.</summary>
		internal int Key
		{
			get { PropertyInfo p = GetType().GetProperty(KeyProperty); return p == null ? 1 : Converter.CastToInt(p.GetValue(this, null)); }
			set { PropertyInfo p = GetType().GetProperty(KeyProperty); if (p != null) p.SetValue(this, value, null); }
		}

		/// <summary>The persisted properties of a component type.</summary>
		internal static PropertyInfo[] Columns(Type t)
		{
			return t.GetProperties(BindingFlags.Public | BindingFlags.Instance)
				.Where(p => p.GetGetMethod() != null && p.GetSetMethod() != null
					&& !p.IsDefined(typeof(NotPersistedAttribute), true)
					&& (Database.IsScalar(p.PropertyType) || typeof(IComponent).IsAssignableFrom(p.PropertyType)))
				.ToArray();
		}

		private object ColumnValue(PropertyInfo p)
		{
			object v = p.GetValue(this, null);
			if (typeof(IComponent).IsAssignableFrom(p.PropertyType))
				return ((Component)v).Key;
			return Database.ToDb(v);
		}
		#endregion

		#region Load
		public virtual Result Load()
		{
			return Key > 1 ? LoadByKey() : LoadByID();
		}

		public virtual Result LoadByKey()
		{
			return LoadWhere(KeyProperty, Key);
		}

		public virtual Result LoadByID()
		{
			if (IDProperty == null) return LoadWhere(KeyProperty, Key);
			return LoadWhere(IDProperty, Database.ToDb(GetType().GetProperty(IDProperty).GetValue(this, null)));
		}

		private Result LoadWhere(string column, object value)
		{
			DataTable dt = Query("SELECT * FROM [" + TableName + "] WHERE [" + column + "] = @p0", value);
			if (dt.Rows.Count == 0)
			{
				IsLoaded = false;
				return Result.NoDataFound;
			}
			return LoadFromRow(dt.Rows[0]);
		}

		/// <summary>Sets the persisted properties from a row of the table.</summary>
		protected virtual Result LoadFromRow(DataRow row)
		{
			Result res = Result.Success;
			foreach (PropertyInfo p in Columns(GetType()))
			{
				object v = row[p.Name];
				if (typeof(IComponent).IsAssignableFrom(p.PropertyType))
				{
					Component sub = (Component)p.GetValue(this, null);
					int key = Converter.CastToInt(v);
					if (key > 1)
					{
						sub.Key = key;
						Result subRes = sub.LoadByKey();
						if (!subRes.IsSuccess) res += subRes;
					}
					else res += sub.Clear();
				}
				else p.SetValue(this, Database.FromDb(v, p.PropertyType), null);
			}
			IsLoaded = res.IsSuccess;
			return res;
		}
		#endregion

		internal Result LoadRow(DataRow row) { return LoadFromRow(row); }

		#region Add, Update, Delete
		/// <summary>Inserts the row; keeps a preset free key > 1, else takes max(key) + 1.</summary>
		public virtual Result Add()
		{
			int key = Key;
			if (key <= 1 || Converter.CastToInt(Database.Scalar("SELECT COUNT(*) FROM [" + TableName + "] WHERE [" + KeyProperty + "] = @p0", key)) > 0)
				key = Math.Max(2, Converter.CastToInt(Database.Scalar("SELECT MAX([" + KeyProperty + "]) FROM [" + TableName + "]")) + 1);
			Key = key;
			PropertyInfo[] cols = Columns(GetType());
			string sql = "INSERT INTO [" + TableName + "] (" + string.Join(", ", cols.Select(c => "[" + c.Name + "]"))
				+ ") VALUES (" + string.Join(", ", cols.Select((c, i) => "@p" + i)) + ")";
			Execute(sql, cols.Select(c => ColumnValue(c)).ToArray());
			IsLoaded = true;
			return Result.Success;
		}

		public virtual Result Update()
		{
			PropertyInfo[] cols = Columns(GetType());
			List<object> args = cols.Select(c => ColumnValue(c)).ToList();
			args.Add(Key);
			string sql = "UPDATE [" + TableName + "] SET " + string.Join(", ", cols.Select((c, i) => "[" + c.Name + "] = @p" + i))
				+ " WHERE [" + KeyProperty + "] = @p" + cols.Length;
			return Execute(sql, args.ToArray()) > 0 ? Result.Success : Result.NoDataFound;
		}

		public virtual Result Delete()
		{
			Execute("DELETE FROM [" + TableName + "] WHERE [" + KeyProperty + "] = @p0", Key);
			IsLoaded = false;
			return Result.Success;
		}
		#endregion

		#region Clear, CopyFrom, GetDataValue
		/// <summary>Back to the values of a new instance (key 1); sub-components are cleared.</summary>
		public virtual Result Clear()
		{
			Result res = Result.Success;
			object fresh = Activator.CreateInstance(GetType(), true);
			foreach (PropertyInfo p in Columns(GetType()))
			{
				if (typeof(IComponent).IsAssignableFrom(p.PropertyType)) res += ((IComponent)p.GetValue(this, null)).Clear();
				else p.SetValue(this, p.GetValue(fresh, null), null);
			}
			Key = 1;
			IsLoaded = false;
			return res;
		}

		/// <summary>Copies the persisted properties of the same name from the source (a component of the same kind).</summary>
		public virtual Result CopyFrom(object source)
		{
			Result res = Result.Success;
			foreach (PropertyInfo p in Columns(GetType()))
			{
				object v = source.GetType().GetProperty(p.Name).GetValue(source, null);
				if (typeof(IComponent).IsAssignableFrom(p.PropertyType)) res += ((IComponent)p.GetValue(this, null)).CopyFrom(v);
				else p.SetValue(this, v, null);
			}
			IsLoaded = ((Component)source).IsLoaded;
			return res;
		}

		/// <summary>The value of the public property of that name (case-insensitive).</summary>
		public object GetDataValue(string name)
		{
			return GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase).GetValue(this, null);
		}
		#endregion

		#region Transactions
		public Result BeginTransaction() { return Database.BeginTransaction(); }
		public Result BeginTransaction(string name) { return Database.BeginTransaction(); }
		public Result CommitTransaction() { return Database.CommitTransaction(); }
		public Result CommitTransaction(string name) { return Database.CommitTransaction(); }
		public Result RollBackTransaction() { return Database.RollBackTransaction(); }
		public Result RollBackTransaction(string name) { return Database.RollBackTransaction(); }
		#endregion

		#region Helpers for subclasses
		/// <summary>Runs a query; args are bound as @p0, @p1 ...</summary>
		protected static DataTable Query(string sql, params object[] args) { return Database.Query(sql, args); }

		/// <summary>Runs a statement; args are bound as @p0, @p1 ...; gives the rows changed.</summary>
		protected static int Execute(string sql, params object[] args) { return Database.Execute(sql, args); }
		#endregion
	}
}
