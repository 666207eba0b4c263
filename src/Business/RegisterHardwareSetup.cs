using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Cashiering
{
    /// <summary>
    /// The kind of a point-of-sale device.
    /// </summary>
    public enum POSHardwaretype
    {
        Other = 0,
        MSR = 1,
        MICR = 2,
        DRAWER = 3,
        DISPLAY = 4,
        PRINTER = 5
    }

    /// <summary>
    /// A device of a register.
    /// </summary>
    public interface IRegisterHardwareSetup : IComponent
    {
        int RegisterHardwareSetupKey { get; set; }
        string DeviceName { get; set; }
        ICashRegister CashRegister { set; }
        bool IsEnabled { set; }
        POSHardwaretype POSHardwareType { set; }
        string ServiceObjectDescription { set; }
    }

    /// <summary>
    /// The devices of a register.
    /// </summary>
    public interface IRegisterHardwareSetupCollection : System.Collections.IEnumerable
    {
        Result Update();
    }

    /// <summary>
    /// A point-of-sale device (as the device client names it) set up on a register.
    /// </summary>
    public class RegisterHardwareSetup : CashieringComponent, IRegisterHardwareSetup
    {
        #region Properties
        public int RegisterHardwareSetupKey { get; set; }
        public int CashRegisterKey { get; set; }
        public string DeviceName { get; set; } = "";
        public bool IsEnabled { get; set; }
        public POSHardwaretype POSHardwareType { get; set; }
        public string ServiceObjectDescription { get; set; } = "";

        /// <summary>
        /// The register the device belongs to (kept as its key).
        /// </summary>
        public ICashRegister CashRegister
        {
            set { CashRegisterKey = value.CashRegisterKey; }
        }
        #endregion
    }

    /// <summary>
    /// The devices of a register, by key.
    /// </summary>
    public class RegisterHardwareSetupCollection : ComponentCollection<RegisterHardwareSetup>, IRegisterHardwareSetupCollection
    {
        /// <summary>
        /// Stores every device of the list.
        /// </summary>
        public Result Update()
        {
            Result res = Result.Success;
            foreach (RegisterHardwareSetup oSetup in this)
                res += oSetup.Update();
            return res;
        }
    }
}
