using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Cashiering
{
    /// <summary>
    /// A payment processing server.
    /// </summary>
    public interface IPaymentProcessing : IComponent
    {
        int PaymentProcessingKey { get; set; }
        string Name { get; }
        IMerchantAccountCollection MerchantAccountToPayProc { get; }
        bool CanDeletePaymentServer();
    }

    /// <summary>
    /// The payment processing servers.
    /// </summary>
    public interface IPaymentProcessingCollection : System.Collections.IEnumerable
    {
        Result Load();
        Result FindByKey(int key, ref IComponent comp);
    }

    /// <summary>
    /// A payment processing server and its merchant accounts.
    /// </summary>
    public class PaymentProcessing : CashieringComponent, IPaymentProcessing
    {
        #region Properties
        public int PaymentProcessingKey { get; set; }
        public string Name { get; set; } = "";

        /// <summary>
        /// The merchant accounts of the server.
        /// </summary>
        public IMerchantAccountCollection MerchantAccountToPayProc
        {
            get { return RowsOf<MerchantAccountCollection, MerchantAccount>("PaymentProcessing", PaymentProcessingKey); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// False while merchant accounts belong to the server.
        /// </summary>
        public bool CanDeletePaymentServer()
        {
            return !Exists("SELECT COUNT(*) FROM MerchantAccount WHERE PaymentProcessing = @p0", PaymentProcessingKey);
        }
        #endregion
    }

    /// <summary>
    /// The payment processing servers, by key.
    /// </summary>
    public class PaymentProcessingCollection : ComponentCollection<PaymentProcessing>, IPaymentProcessingCollection
    {
    }
}
