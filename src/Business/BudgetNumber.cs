using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Cashiering
{
    /// <summary>
    /// A budget number, known by its code.
    /// </summary>
    public interface IBudgetNumber : IComponent
    {
        string Code { get; set; }
    }

    /// <summary>
    /// A budget number a charge is booked to.
    /// </summary>
    public class BudgetNumber : CashieringComponent, IBudgetNumber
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
