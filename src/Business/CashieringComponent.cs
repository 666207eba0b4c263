using System;
using System.Data;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.Cashiering
{
    /// <summary>
    /// Base of the cashiering business components: the checks and the transaction the module's rules share.
    /// </summary>
    public abstract class CashieringComponent : Component
    {
        #region Lists read on demand
        /// <summary>
        /// Forgets the lists read on demand; called after a load and by Clear.
        /// </summary>
        protected virtual void ForgetLists()
        {
        }

        protected override Result LoadFromRow(DataRow row)
        {
            ForgetLists();
            return base.LoadFromRow(row);
        }

        public override Result Clear()
        {
            ForgetLists();
            return base.Clear();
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
        /// Loads the row of the natural id, or adds it when there is none yet.
        /// </summary>
        internal Result LoadOrAdd()
        {
            Result res = LoadByID();
            if (res.IsSuccess && !IsLoaded)
                res = Add();
            return res;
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
