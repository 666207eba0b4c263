using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Cashiering
{
    /// <summary>
    /// A group of charge setups, known by its code.
    /// </summary>
    public interface IChargeGroup : IComponent
    {
        string Code { get; set; }
        IChargeSetupCollection ChargeSetups { get; }
        bool CanDeleteChargeGroup();
    }

    /// <summary>
    /// The charge groups.
    /// </summary>
    public interface IChargeGroupCollection : System.Collections.IEnumerable
    {
        Result Load();
    }

    /// <summary>
    /// A charge group (e.g. "Billing", "CDR"): a node of the charge setups tree.
    /// </summary>
    public class ChargeGroup : CashieringComponent, IChargeGroup
    {
        #region Properties
        public int ChargeGroupKey { get; set; }
        public string Code { get; set; } = "";

        public override string IDProperty
        {
            get { return "Code"; }
        }

        /// <summary>
        /// The charge setups of the group.
        /// </summary>
        public IChargeSetupCollection ChargeSetups
        {
            get { return RowsOf<ChargeSetupCollection, ChargeSetup>("ChargeGroup", ChargeGroupKey); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// A group can be deleted once it is loaded (its charge setups go with it).
        /// </summary>
        public bool CanDeleteChargeGroup()
        {
            return IsLoaded;
        }
        #endregion
    }

    /// <summary>
    /// The charge groups, by key.
    /// </summary>
    public class ChargeGroupCollection : ComponentCollection<ChargeGroup>, IChargeGroupCollection
    {
    }
}
