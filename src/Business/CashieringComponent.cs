using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.Cashiering
{
    /// <summary>
    /// Base of the cashiering business components: Add and Update check the component, store its parts and then its row,
    /// Delete removes its row and then its parts, each in one transaction.
    /// </summary>
    public abstract class CashieringComponent : Component
    {
        #region Add, Update, Delete
        public override Result Add()
        {
            return Save(base.Add);
        }

        public override Result Update()
        {
            return Save(base.Update);
        }

        public override Result Delete()
        {
            return InTransaction(delegate
            {
                Result res = base.Delete();
                if (res.IsSuccess)
                    res += DeleteParts();
                return res;
            });
        }

        /// <summary>
        /// Checks the component before it is stored.
        /// </summary>
        protected virtual Result Check()
        {
            return Result.Success;
        }

        /// <summary>
        /// Stores the parts the row refers to, before the row.
        /// </summary>
        protected virtual Result SaveParts()
        {
            return Result.Success;
        }

        /// <summary>
        /// Deletes the parts of the deleted row.
        /// </summary>
        protected virtual Result DeleteParts()
        {
            return Result.Success;
        }

        private Result Save(Func<Result> store)
        {
            return InTransaction(delegate
            {
                Result res = Check();
                if (res.IsSuccess)
                    res += SaveParts();
                if (res.IsSuccess)
                    res += store();
                return res;
            });
        }
        #endregion

        #region Helpers
        /// <summary>
        /// A failed result carrying the message shown to the user.
        /// </summary>
        protected static Result Fail(string message)
        {
            return new Result(-1, ResultSeverity.ERROR, message);
        }

        /// <summary>
        /// True when the count query gives more than zero.
        /// </summary>
        protected static bool Exists(string sql, params object[] args)
        {
            return Converter.CastToInt(Database.Scalar(sql, args)) > 0;
        }

        /// <summary>
        /// True when another row has the natural id (IDProperty) of this one.
        /// </summary>
        protected bool IDTaken()
        {
            return Exists("SELECT COUNT(*) FROM [" + TableName + "] WHERE [" + IDProperty + "] = @p0 AND [" + KeyProperty + "] <> @p1",
                GetDataValue(IDProperty), GetDataValue(KeyProperty));
        }

        /// <summary>
        /// Loads the row of the component's natural id, or adds it when there is none yet.
        /// </summary>
        protected static Result LoadOrAdd(IComponent comp)
        {
            Result res = comp.LoadByID();
            if (res.IsSuccess && !comp.IsLoaded)
                res = comp.Add();
            return res;
        }

        /// <summary>
        /// Updates the component's row, or adds it when it has none.
        /// </summary>
        protected static Result UpdateOrAdd(IComponent comp)
        {
            Result res = comp.Update();
            if (res.IsNoDataFound)
                res = comp.Add();
            return res;
        }

        /// <summary>
        /// The rows of T whose column holds the key, read anew each time.
        /// </summary>
        protected static C RowsOf<C, T>(string column, int key) where C : ComponentCollection<T>, new() where T : Component, new()
        {
            C oRows = new C();
            DBOperativeCollection ops = new DBOperativeCollection();
            ops.Add(new IDOperativeByCommonID("Cashiering", typeof(T).Name + "." + column, ComparisonOperator.EqualTo, key));
            oRows.Load(ops);
            return oRows;
        }

        /// <summary>
        /// Runs the work in one transaction: committed when it succeeds, rolled back otherwise.
        /// </summary>
        protected Result InTransaction(Func<Result> work)
        {
            Result res = BeginTransaction();
            try
            {
                res += work();
            }
            catch (Exception ex)
            {
                res += Fail(ex.Message);
            }
            if (res.IsSuccess)
                res += CommitTransaction();
            else
                RollBackTransaction();
            return res;
        }
        #endregion
    }
}
