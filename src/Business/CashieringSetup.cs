using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Cashiering
{
    /// <summary>
    /// How cash drawers are used.
    /// </summary>
    public enum CashDrawerStyle
    {
        Locked = 0
    }

    /// <summary>
    /// The general cashiering settings.
    /// </summary>
    public interface ICashieringSetup : IComponent
    {
        int CashieringSetupKey { set; }
        CashDrawerStyle CashDrawerStyle { set; }
        IEventHandler ReceiptFormulaKey { get; }
    }

    /// <summary>
    /// The general cashiering settings: one record, key 1000. Coin1..Coin6 are the coin values,
    /// CoinRoll1..CoinRoll6 the values of a roll of each coin.
    /// </summary>
    public class CashieringSetup : CashieringComponent, ICashieringSetup
    {
        /// <summary>
        /// The key of the one record.
        /// </summary>
        public const int SETUP_KEY = 1000;

        public CashieringSetup()
        {
            CashieringSetupKey = SETUP_KEY;
        }

        #region Properties
        public int CashieringSetupKey { get; set; }
        public CashDrawerStyle CashDrawerStyle { get; set; }
        public decimal Coin1 { get; set; }
        public decimal Coin2 { get; set; }
        public decimal Coin3 { get; set; }
        public decimal Coin4 { get; set; }
        public decimal Coin5 { get; set; }
        public decimal Coin6 { get; set; }
        public decimal CoinRoll1 { get; set; }
        public decimal CoinRoll2 { get; set; }
        public decimal CoinRoll3 { get; set; }
        public decimal CoinRoll4 { get; set; }
        public decimal CoinRoll5 { get; set; }
        public decimal CoinRoll6 { get; set; }

        /// <summary>
        /// The formula giving receipt numbers.
        /// </summary>
        public IEventHandler ReceiptFormulaKey { get; set; } = new Welririx.Core.EventHandler();
        #endregion
    }
}
