using System.Text;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.Cashiering
{
    /// <summary>
    /// A merchant account of a payment processing server.
    /// </summary>
    public interface IMerchantAccount : IComponent
    {
        int MerchantAccountKey { get; set; }
        string AccountName { get; }
        IPaymentProcessing PaymentProcessing { get; set; }
        string PaymentGatewayProvider { get; }
        byte[] AccountPassword { get; }
        string AccountPasswordString { get; set; }
        bool IsChecking { get; set; }
        bool IsCredit { get; set; }
        bool IsDebit { set; }
        IEventHandler AuthorizePaymentFormula { get; }
        IEventHandler ReversePaymentFormula { get; }
        string MonikerName { get; }
        bool CanDeleteMerchantAccount();
    }

    /// <summary>
    /// Merchant accounts, e.g. those with IsChecking = 'Y'.
    /// </summary>
    public interface IMerchantAccountCollection : System.Collections.IEnumerable
    {
        Result Load(DBOperativeCollection where);
        Result Clear();
        Result FindByKey(int key, ref IComponent comp);
    }

    /// <summary>
    /// A merchant account: the gateway provider it goes through, its password, the tenders it takes and its formulas.
    /// </summary>
    public class MerchantAccount : CashieringComponent, IMerchantAccount
    {
        #region Properties
        public int MerchantAccountKey { get; set; }
        public string AccountName { get; set; } = "";
        public string PaymentGatewayProvider { get; set; } = "";
        public bool IsChecking { get; set; }
        public bool IsCredit { get; set; }
        public bool IsDebit { get; set; }

        /// <summary>
        /// The payment processing server the account belongs to.
        /// </summary>
        public IPaymentProcessing PaymentProcessing { get; set; } = new PaymentProcessing();

        /// <summary>
        /// The stored password (empty when none).
        /// </summary>
        public byte[] AccountPassword { get; set; } = new byte[0];

        /// <summary>
        /// The password as text.
        /// </summary>
        [NotPersisted]
        public string AccountPasswordString
        {
            get { return Encoding.UTF8.GetString(AccountPassword); }
            set { AccountPassword = Encoding.UTF8.GetBytes(value); }
        }

        public IEventHandler AuthorizePaymentFormula { get; set; } = new Welririx.Core.EventHandler();
        public IEventHandler ReversePaymentFormula { get; set; } = new Welririx.Core.EventHandler();

        /// <summary>
        /// The owner moniker of the account's formulas.
        /// </summary>
        public string MonikerName
        {
            get { return "Welririx.Cashiering.MerchantAccount"; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// False while a register group or a register takes a tender through the account.
        /// </summary>
        public bool CanDeleteMerchantAccount()
        {
            return !Exists("SELECT COUNT(*) FROM TenderTypeSetup WHERE MerchantAccountKey = @p0", MerchantAccountKey);
        }
        #endregion
    }

    /// <summary>
    /// A list of merchant accounts.
    /// </summary>
    public class MerchantAccountCollection : ComponentCollection<MerchantAccount>, IMerchantAccountCollection
    {
    }
}
