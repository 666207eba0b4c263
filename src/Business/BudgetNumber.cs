using Welririx.Core;

namespace Welririx.Cashiering
{
    /// <summary>
    /// A budget number a charge is booked to.
    /// </summary>
    public class BudgetNumber : CashieringComponent
    {
        #region Properties
        public int BudgetNumberKey { get; set; }
        public string Code { get; set; } = "";

        public override string IDProperty
        {
            get { return "Code"; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Loads the budget number of the code (NoDataFound when there is none yet).
        /// </summary>
        public override Result Load()
        {
            return LoadByID();
        }
        #endregion
    }
}
