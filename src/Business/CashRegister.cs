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
        private RegisterGroupSetup m_oRegisterGroup = new RegisterGroupSetup();
        private IEventHandler m_oScannerFormula = new Welririx.Core.EventHandler();
        private RegisterHardwareSetupCollection m_oHardwareSetups;

        #region Properties
        public int CashRegisterKey { get; set; }
        public string RegisterID { get; set; } = "";
        public string Description { get; set; } = "";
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
        public IRegisterGroupSetup RegisterGroupSetupKey
        {
            get { return m_oRegisterGroup; }
            set { m_oRegisterGroup = value as RegisterGroupSetup ?? new RegisterGroupSetup(); }
        }

        /// <summary>
        /// The formula reading scanned input.
        /// </summary>
        public IEventHandler ScannerFormulaKey
        {
            get { return m_oScannerFormula; }
            set { m_oScannerFormula = value ?? new Welririx.Core.EventHandler(); }
        }

        /// <summary>
        /// The hardware of the register, read when first asked after a load; Update saves them.
        /// </summary>
        public IRegisterHardwareSetupCollection RegisterHardwareSetups
        {
            get
            {
                if (m_oHardwareSetups == null)
                {
                    m_oHardwareSetups = new RegisterHardwareSetupCollection { UserInfo = UserInfo };
                    m_oHardwareSetups.LoadByRegister(CashRegisterKey);
                }
                return m_oHardwareSetups;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Adds the register with its own tender setups; fails with REGISTER_ID_EXISTED when the ID is taken.
        /// </summary>
        public override Result Add()
        {
            return InTransaction(delegate
            {
                Result res = Check();
                if (res.IsSuccess)
                {
                    IsUsingRegisterGroup = m_oRegisterGroup.RegisterGroupSetupKey > 1 && SameTenders(m_oRegisterGroup);
                    res += SaveTenders(true);
                }
                if (res.IsSuccess)
                    res += base.Add();
                return res;
            });
        }

        /// <summary>
        /// Stores the register, its tender setups and its hardware (when read).
        /// </summary>
        public override Result Update()
        {
            return InTransaction(delegate
            {
                Result res = Check();
                if (res.IsSuccess)
                    res += SaveTenders(false);
                if (res.IsSuccess)
                    res += base.Update();
                if (res.IsSuccess && m_oHardwareSetups != null)
                    res += m_oHardwareSetups.Update();
                return res;
            });
        }

        /// <summary>
        /// Deletes the register with its tender setups and its hardware.
        /// </summary>
        public override Result Delete()
        {
            return InTransaction(delegate
            {
                Result res = base.Delete();
                if (res.IsSuccess && !res.IsNoDataFound)
                {
                    res += DeleteTenders();
                    Execute("DELETE FROM RegisterHardwareSetup WHERE CashRegisterKey = @p0", CashRegisterKey);
                }
                return res;
            });
        }

        private Result Check()
        {
            Result res = Result.Success;
            if (RegisterID.Trim().Length == 0)
                res += Fail("Register ID is required.");
            else if (Exists("SELECT COUNT(*) FROM CashRegister WHERE RegisterID = @p0 AND CashRegisterKey <> @p1", RegisterID, CashRegisterKey))
                res += new Result(RegisterManager.ResultCodes.REGISTER_ID_EXISTED, ResultSeverity.ERROR, "Register ID " + RegisterID + " already exists.");
            return res;
        }

        protected override void ForgetLists()
        {
            m_oHardwareSetups = null;
        }
        #endregion
    }

    /// <summary>
    /// Cash registers, by key.
    /// </summary>
    public class CashRegisterCollection : ComponentCollection<CashRegister>, ICashRegisterCollection
    {
        /// <summary>
        /// Loads the registers of a register group.
        /// </summary>
        internal Result LoadByGroup(int registerGroupSetupKey)
        {
            return LoadWhere("RegisterGroupSetupKey = @p0", registerGroupSetupKey);
        }
    }
}
