using System;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Cashiering
{
    /// <summary>
    /// A cash register.
    /// </summary>
    public interface ICashRegister : IComponent
    {
        int CashRegisterKey { get; set; }
        string RegisterID { get; }
        IRegisterGroupSetup RegisterGroupSetupKey { get; set; }
        DateTime EffectiveDate { get; }
        DateTime ExpireDate { get; }
        bool IsUsingRegisterGroup { get; set; }
        string MachineName { set; }
        string MacID { set; }
        string CPUSerial { set; }
        IEventHandler ScannerFormulaKey { set; }
        IRegisterHardwareSetupCollection RegisterHardwareSetups { get; }
        ITenderTypeSetup CheckSetup { get; set; }
        ITenderTypeSetup DebitSetup { get; set; }
        ITenderTypeSetup CreditSetup { get; set; }
        ITenderTypeSetup CashSetup { get; set; }
        ITenderTypeSetup EscrowSetup { get; set; }
        ITenderTypeSetup MiscSetup { get; set; }
    }

    /// <summary>
    /// Cash registers.
    /// </summary>
    public interface ICashRegisterCollection : System.Collections.IEnumerable
    {
        Result Load(Welririx.Core.Data.DBOperativeCollection where);
        int Count { get; }
    }

    /// <summary>
    /// What the register rules answer.
    /// </summary>
    public static class RegisterManager
    {
        public struct ResultCodes
        {
            public const long REGISTER_ID_EXISTED = 0x0000000000000101;
        }
    }

    /// <summary>
    /// A cash register: its ID (unique), its group, its own six tender setups, the machine it runs on and its hardware.
    /// </summary>
    public class CashRegister : TenderSetupOwner, ICashRegister
    {
        #region Properties
        public int CashRegisterKey { get; set; }
        public string RegisterID { get; set; } = "";
        public DateTime EffectiveDate { get; set; }
        public DateTime ExpireDate { get; set; }
        public bool IsUsingRegisterGroup { get; set; }
        public string MachineName { get; set; } = "";
        public string MacID { get; set; } = "";
        public string CPUSerial { get; set; } = "";

        public override string IDProperty
        {
            get { return "RegisterID"; }
        }

        /// <summary>
        /// The register group of the register (the group itself).
        /// </summary>
        public IRegisterGroupSetup RegisterGroupSetupKey { get; set; } = new RegisterGroupSetup();

        /// <summary>
        /// The formula reading scanned input.
        /// </summary>
        public IEventHandler ScannerFormulaKey { get; set; } = new Welririx.Core.EventHandler();

        /// <summary>
        /// The hardware of the register.
        /// </summary>
        public IRegisterHardwareSetupCollection RegisterHardwareSetups
        {
            get { return RowsOf<RegisterHardwareSetupCollection, RegisterHardwareSetup>("CashRegisterKey", CashRegisterKey); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Adds the register with its own tender setups; it uses its group while its tenders equal the group's.
        /// </summary>
        public override Result Add()
        {
            IsUsingRegisterGroup = SameTenders((TenderSetupOwner)RegisterGroupSetupKey);
            return base.Add();
        }

        /// <summary>
        /// The register ID must be new (REGISTER_ID_EXISTED).
        /// </summary>
        protected override Result Check()
        {
            Result res = Result.Success;
            if (IDTaken())
                res += new Result(RegisterManager.ResultCodes.REGISTER_ID_EXISTED, ResultSeverity.ERROR, "Register ID " + RegisterID + " already exists.");
            return res;
        }

        /// <summary>
        /// Deletes the tender setups and the hardware of the register.
        /// </summary>
        protected override Result DeleteParts()
        {
            Result res = base.DeleteParts();
            Execute("DELETE FROM RegisterHardwareSetup WHERE CashRegisterKey = @p0", CashRegisterKey);
            return res;
        }
        #endregion
    }

    /// <summary>
    /// Cash registers, by key.
    /// </summary>
    public class CashRegisterCollection : ComponentCollection<CashRegister>, ICashRegisterCollection
    {
    }
}
