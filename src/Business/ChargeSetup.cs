using System;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Cashiering
{
    /// <summary>
    /// The setup of a charge, known by its charge type.
    /// </summary>
    public interface IChargeSetup : IComponent
    {
        string ChargeType { get; set; }
        IChargeGroup ChargeGroup { get; }
        BudgetNumber BudgetNumber { get; }
        ICashieringDetailType SearchDetail { get; set; }
        ICashieringDetailType DisplayDetail { get; set; }
        IEventHandler ConversionFormula { set; }
        IEventHandler PaymentFormula { set; }
        IEventHandler ReversalFormula { set; }
        bool IsTaxable { get; set; }
        bool IsEscrowDeposit { get; }
        bool IsSoldByQuantity { set; }
        int TenderAllowed { get; }
        Result AddChargeSetup();
    }

    /// <summary>
    /// The charge setups.
    /// </summary>
    public interface IChargeSetupCollection : System.Collections.IEnumerable
    {
        Result Load();
    }

    /// <summary>
    /// A charge setup: its group, budget number, detail pages, formulas, tax and the tenders it can be paid with.
    /// </summary>
    public class ChargeSetup : CashieringComponent, IChargeSetup
    {
        #region Tender flags
        /// <summary>
        /// Bits of TenderAllowed. Each is a distinct power of two so they combine with OR. Changing
        /// a value changes the meaning of TenderAllowed numbers already stored.
        /// </summary>
        private const int TENDER_CASH = 1;
        private const int TENDER_CHECK = 2;
        private const int TENDER_CREDIT = 4;
        private const int TENDER_DEBIT = 8;
        private const int TENDER_ESCROW = 16;
        private const int TENDER_MISC = 32;
        #endregion

        #region Properties
        public int ChargeSetupKey { get; set; }
        public string ChargeType { get; set; } = "";
        public string Description { get; set; } = "";
        public string TitleText { get; set; } = "";
        public string Comments { get; set; } = "";
        public DateTime EffectiveDate { get; set; }
        public DateTime ExpireDate { get; set; }
        public decimal ChargeAmount { get; set; }
        public bool IsTaxable { get; set; }
        public decimal NonStandardTaxRate { get; set; }
        public bool IsEscrowDeposit { get; set; }
        public bool IsSoldByQuantity { get; set; }
        public bool IsContactRequired { get; set; }
        public bool IsMenuDisplay { get; set; }
        public bool IsOverpaymentAllowed { get; set; }
        public bool IsPartialPayAllowed { get; set; }

        /// <summary>
        /// The allowed tenders combined (cash 1, check 2, credit 4, debit 8, escrow 16, misc 32; 0 = none).
        /// </summary>
        public int TenderAllowed { get; set; }

        /// <summary>
        /// Not persisted: these properties only read and write bits of TenderAllowed, which is the
        /// stored value. Example: allowing check and debit gives 2 | 8 = 10.
        /// </summary>
        [NotPersisted]
        public bool IsCashAllowed { get { return Allows(TENDER_CASH); } set { Allow(TENDER_CASH, value); } }
        [NotPersisted]
        public bool IsCheckAllowed { get { return Allows(TENDER_CHECK); } set { Allow(TENDER_CHECK, value); } }
        [NotPersisted]
        public bool IsCreditAllowed { get { return Allows(TENDER_CREDIT); } set { Allow(TENDER_CREDIT, value); } }
        [NotPersisted]
        public bool IsDebitAllowed { get { return Allows(TENDER_DEBIT); } set { Allow(TENDER_DEBIT, value); } }
        [NotPersisted]
        public bool IsEscrowAllowed { get { return Allows(TENDER_ESCROW); } set { Allow(TENDER_ESCROW, value); } }
        [NotPersisted]
        public bool IsMiscAllowed { get { return Allows(TENDER_MISC); } set { Allow(TENDER_MISC, value); } }

        /// <summary>
        /// The group, by code; a group that does not exist yet is added with the charge.
        /// </summary>
        public IChargeGroup ChargeGroup { get; set; } = new ChargeGroup();

        /// <summary>
        /// The budget number, by code.
        /// </summary>
        public BudgetNumber BudgetNumber { get; set; } = new BudgetNumber();

        public ICashieringDetailType SearchDetail { get; set; } = new CashieringDetailType();
        public ICashieringDetailType DisplayDetail { get; set; } = new CashieringDetailType();
        public IEventHandler ConversionFormula { get; set; } = new Welririx.Core.EventHandler();
        public IEventHandler PaymentFormula { get; set; } = new Welririx.Core.EventHandler();
        public IEventHandler ReversalFormula { get; set; } = new Welririx.Core.EventHandler();
        #endregion

        #region Methods
        /// <summary>
        /// Loads by the charge type when one is set, else by key.
        /// </summary>
        public override Result LoadByKey()
        {
            // A non-empty ChargeType wins over the key. The applet sets only ChargeType before
            // calling LoadByKey.
            return ChargeType.Length > 0 ? LoadByID() : base.LoadByKey();
        }

        /// <summary>
        /// ChargeType is the identifying value, so two setups may not share one; Check rejects a
        /// type that is already taken.
        /// </summary>
        public override string IDProperty
        {
            get { return "ChargeType"; }
        }

        /// <summary>
        /// Adds a charge chosen from the available charges.
        /// </summary>
        public Result AddChargeSetup()
        {
            return Add();
        }

        /// <summary>
        /// The charge type must be new.
        /// </summary>
        protected override Result Check()
        {
            Result res = Result.Success;
            // A duplicate fails here before anything is saved. Failures are added into res rather
            // than thrown.
            if (IDTaken())
                res += Fail("Charge type " + ChargeType + " already exists.");
            return res;
        }

        /// <summary>
        /// Adds the group (by default the part of the charge type before its first '.') and the budget number
        /// when they do not exist yet; an empty budget number is none.
        /// </summary>
        protected override Result SaveParts()
        {
            Result res = Result.Success;
            // The group code defaults to the charge type's prefix: "Billing.Donation" gives
            // "Billing". With no '.', or a leading '.', IndexOf is not above 0, so the code stays
            // empty and the next step fails.
            if (ChargeGroup.Code.Length == 0 && ChargeType.IndexOf('.') > 0)
                ChargeGroup.Code = ChargeType.Substring(0, ChargeType.IndexOf('.'));
            if (ChargeGroup.Code.Length == 0)
                res += Fail("Charge group is required.");
            else
                res += LoadOrAdd(ChargeGroup);
            // The budget number is looked up or added only after the group step succeeded. An
            // empty code means no budget number and is not an error.
            if (res.IsSuccess && BudgetNumber.Code.Length > 0)
                res += LoadOrAdd(BudgetNumber);
            return res;
        }

        private bool Allows(int tender)
        {
            // True when the tender's bit is set in TenderAllowed.
            return (TenderAllowed & tender) != 0;
        }

        private void Allow(int tender, bool allowed)
        {
            // Sets or clears only that bit. Example: TenderAllowed 5 (cash, credit) with
            // Allow(TENDER_CREDIT, false) gives 5 & ~4 = 1.
            TenderAllowed = allowed ? TenderAllowed | tender : TenderAllowed & ~tender;
        }
        #endregion
    }

    /// <summary>
    /// The charge setups, by key.
    /// </summary>
    public class ChargeSetupCollection : ComponentCollection<ChargeSetup>, IChargeSetupCollection
    {
    }
}
