using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Cashiering
{
    /// <summary>
    /// How a register group or a register takes one kind of tender.
    /// </summary>
    public interface ITenderTypeSetup : IComponent
    {
        bool IsTenderAllowed { get; }
        bool IsOpendrawerOnTransaction { get; }
        IMerchantAccount MerchantAccountKey { get; }
    }

    /// <summary>
    /// One tender setup, a row owned by a single register group or register.
    /// </summary>
    public class TenderTypeSetup : CashieringComponent, ITenderTypeSetup
    {
        #region Properties
        public int TenderTypeSetupKey { get; set; }
        public bool IsTenderAllowed { get; set; }
        public bool IsOpendrawerOnTransaction { get; set; }

        /// <summary>
        /// The merchant account the tender is processed by (key 1 = none).
        /// </summary>
        public IMerchantAccount MerchantAccountKey { get; set; } = new MerchantAccount();
        #endregion

        #region Methods
        /// <summary>
        /// Takes the values of another tender setup, keeping its own row.
        /// </summary>
        internal Result SetFrom(ITenderTypeSetup source)
        {
            Result res = Result.Success;
            IsTenderAllowed = source.IsTenderAllowed;
            IsOpendrawerOnTransaction = source.IsOpendrawerOnTransaction;
            res += MerchantAccountKey.CopyFrom(source.MerchantAccountKey);
            return res;
        }
        #endregion
    }

    /// <summary>
    /// A component owning the six tender setups (check, debit, credit, cash, escrow, misc).
    /// Assigning a tender setup copies its values: each owner keeps its own rows.
    /// </summary>
    public abstract class TenderSetupOwner : CashieringComponent
    {
        private readonly TenderTypeSetup[] m_aTenders = { new TenderTypeSetup(), new TenderTypeSetup(), new TenderTypeSetup(),
                                                          new TenderTypeSetup(), new TenderTypeSetup(), new TenderTypeSetup() };

        #region Properties
        public ITenderTypeSetup CheckSetup { get { return m_aTenders[0]; } set { m_aTenders[0].SetFrom(value); } }
        public ITenderTypeSetup DebitSetup { get { return m_aTenders[1]; } set { m_aTenders[1].SetFrom(value); } }
        public ITenderTypeSetup CreditSetup { get { return m_aTenders[2]; } set { m_aTenders[2].SetFrom(value); } }
        public ITenderTypeSetup CashSetup { get { return m_aTenders[3]; } set { m_aTenders[3].SetFrom(value); } }
        public ITenderTypeSetup EscrowSetup { get { return m_aTenders[4]; } set { m_aTenders[4].SetFrom(value); } }
        public ITenderTypeSetup MiscSetup { get { return m_aTenders[5]; } set { m_aTenders[5].SetFrom(value); } }
        #endregion

        #region Methods
        /// <summary>
        /// Copies the six tender setups of another owner.
        /// </summary>
        internal Result CopyTenders(TenderSetupOwner source)
        {
            Result res = Result.Success;
            for (int i = 0; i < m_aTenders.Length; i++)
                res += m_aTenders[i].SetFrom(source.m_aTenders[i]);
            return res;
        }

        /// <summary>
        /// True when the six tender setups equal those of another owner.
        /// </summary>
        internal bool SameTenders(TenderSetupOwner other)
        {
            for (int i = 0; i < m_aTenders.Length; i++)
            {
                TenderTypeSetup a = m_aTenders[i], b = other.m_aTenders[i];
                if (a.IsTenderAllowed != b.IsTenderAllowed || a.IsOpendrawerOnTransaction != b.IsOpendrawerOnTransaction
                    || a.MerchantAccountKey.MerchantAccountKey != b.MerchantAccountKey.MerchantAccountKey)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Stores the six tender setups (a new one gets its row).
        /// </summary>
        protected override Result SaveParts()
        {
            Result res = Result.Success;
            foreach (TenderTypeSetup oTender in m_aTenders)
                res += UpdateOrAdd(oTender);
            return res;
        }

        /// <summary>
        /// Deletes the six tender setup rows.
        /// </summary>
        protected override Result DeleteParts()
        {
            Result res = Result.Success;
            foreach (TenderTypeSetup oTender in m_aTenders)
                res += oTender.Delete();
            return res;
        }
        #endregion
    }
}
