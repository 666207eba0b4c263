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
        private ChargeSetupCollection m_oChargeSetups;

        #region Properties
        public int ChargeGroupKey { get; set; }
        public string Code { get; set; } = "";

        public override string IDProperty
        {
            get { return "Code"; }
        }

        /// <summary>
        /// The charge setups of the group, read when first asked after a load.
        /// </summary>
        public IChargeSetupCollection ChargeSetups
        {
            get
            {
                if (m_oChargeSetups == null)
                {
                    m_oChargeSetups = new ChargeSetupCollection { UserInfo = UserInfo };
                    m_oChargeSetups.LoadByGroup(ChargeGroupKey);
                }
                return m_oChargeSetups;
            }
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

        protected override void ForgetLists()
        {
            m_oChargeSetups = null;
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
