using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Security.AccessControl.ObjectAccess;

namespace Welririx.Cashiering
{
    /// <summary>
    /// A register group: the template of its registers' tender setups.
    /// </summary>
    public interface IRegisterGroupSetup : IComponent
    {
        int RegisterGroupSetupKey { get; set; }
        string RegisterGroup { get; set; }
        IAccessItem AccessItem { get; }
        ICashRegisterCollection CashRegisters { get; }
        ITenderTypeSetup CheckSetup { get; }
        ITenderTypeSetup DebitSetup { get; }
        ITenderTypeSetup CreditSetup { get; }
        ITenderTypeSetup CashSetup { get; }
        ITenderTypeSetup EscrowSetup { get; }
        ITenderTypeSetup MiscSetup { get; }
        Result UpdateRegisterGroupSetup();
        Result UpdateRegisterGroupSetup(bool bAllRegisters);
    }

    /// <summary>
    /// The register groups.
    /// </summary>
    public interface IRegisterGroupSetupCollection : System.Collections.IEnumerable
    {
        Result Load();
        Result Load(bool bAll);
        Result Load(Welririx.Core.Data.DBOperativeCollection sort, Welririx.Core.Data.DBOperativeCollection where);
        Result Add(IRegisterGroupSetup item);
        Result Clear();
        Result FindByKey(int key, ref IComponent comp);
        Result GetViewableGroupsForUser(IAccessUser user, out IRegisterGroupSetupCollection groups);
    }

    /// <summary>
    /// A register group: its name (unique), its access item "Cashiering/Register Groups/&lt;name&gt;/&lt;name&gt;"
    /// giving who sees it, and the six tender setups its registers start from.
    /// </summary>
    public class RegisterGroupSetup : TenderSetupOwner, IRegisterGroupSetup
    {
        /// <summary>
        /// The access path of the register groups.
        /// </summary>
        public const string ACCESS_PATH = "Cashiering/Register Groups";

        private AccessItem m_oAccessItem = new AccessItem();
        private CashRegisterCollection m_oCashRegisters;

        #region Properties
        public int RegisterGroupSetupKey { get; set; }
        public string RegisterGroup { get; set; } = "";
        public string Description { get; set; } = "";

        public override string IDProperty
        {
            get { return "RegisterGroup"; }
        }

        /// <summary>
        /// The access item of the group, made by Add.
        /// </summary>
        public IAccessItem AccessItem
        {
            get { return m_oAccessItem; }
            set { if (value != null) m_oAccessItem.CopyFrom(value); }
        }

        /// <summary>
        /// The registers of the group, read when first asked after a load.
        /// </summary>
        public ICashRegisterCollection CashRegisters
        {
            get
            {
                if (m_oCashRegisters == null)
                {
                    m_oCashRegisters = new CashRegisterCollection { UserInfo = UserInfo };
                    m_oCashRegisters.LoadByGroup(RegisterGroupSetupKey);
                }
                return m_oCashRegisters;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Adds the group (its name must be new) with its tender setups and its access group and item.
        /// </summary>
        public override Result Add()
        {
            return InTransaction(delegate
            {
                Result res = Check();
                if (res.IsSuccess)
                {
                    m_oAccessItem = new AccessItem();
                    m_oAccessItem.AccessGroup.AccessGroupName = ACCESS_PATH + "/" + RegisterGroup;
                    res += m_oAccessItem.AccessGroup.Add();
                    m_oAccessItem.AccessName = RegisterGroup;
                    res += m_oAccessItem.Add();
                }
                if (res.IsSuccess)
                    res += SaveTenders(true);
                if (res.IsSuccess)
                    res += base.Add();
                return res;
            });
        }

        /// <summary>
        /// Stores the group and its tender setups; the access group and item follow its name.
        /// </summary>
        public override Result Update()
        {
            return InTransaction(delegate
            {
                Result res = Check();
                if (res.IsSuccess && m_oAccessItem.AccessItemKey > 1)
                {
                    m_oAccessItem.AccessName = RegisterGroup;
                    res += m_oAccessItem.Update();
                    res += m_oAccessItem.AccessGroup.LoadByKey();
                    m_oAccessItem.AccessGroup.AccessGroupName = ACCESS_PATH + "/" + RegisterGroup;
                    res += m_oAccessItem.AccessGroup.Update();
                }
                if (res.IsSuccess)
                    res += SaveTenders(false);
                if (res.IsSuccess)
                    res += base.Update();
                return res;
            });
        }

        /// <summary>
        /// Deletes the group with its tender setups and its access group and item.
        /// </summary>
        public override Result Delete()
        {
            return InTransaction(delegate
            {
                Result res = base.Delete();
                if (res.IsSuccess && !res.IsNoDataFound)
                {
                    res += DeleteTenders();
                    if (m_oAccessItem.AccessItemKey > 1)
                    {
                        res += m_oAccessItem.AccessGroup.Delete();
                        res += m_oAccessItem.Delete();
                    }
                }
                return res;
            });
        }

        /// <summary>
        /// Saves the group and copies its tender setups to its registers that use the group's setups.
        /// </summary>
        public Result UpdateRegisterGroupSetup()
        {
            return UpdateRegisterGroupSetup(false);
        }

        /// <summary>
        /// Saves the group and copies its tender setups to its registers: all of them when bAllRegisters,
        /// else those that use the group's setups.
        /// </summary>
        public Result UpdateRegisterGroupSetup(bool bAllRegisters)
        {
            return InTransaction(delegate
            {
                Result res = Update();
                m_oCashRegisters = null;
                foreach (CashRegister oRegister in CashRegisters)
                {
                    if (res.IsSuccess && (bAllRegisters || oRegister.IsUsingRegisterGroup))
                    {
                        res += oRegister.CopyTenders(this);
                        oRegister.IsUsingRegisterGroup = true;
                        res += oRegister.Update();
                    }
                }
                return res;
            });
        }

        private Result Check()
        {
            Result res = Result.Success;
            if (RegisterGroup.Trim().Length == 0)
                res += Fail("Register group name is required.");
            else if (Exists("SELECT COUNT(*) FROM RegisterGroupSetup WHERE RegisterGroup = @p0 AND RegisterGroupSetupKey <> @p1", RegisterGroup, RegisterGroupSetupKey))
                res += Fail("Register group " + RegisterGroup + " already exists.");
            return res;
        }

        protected override void ForgetLists()
        {
            m_oCashRegisters = null;
        }
        #endregion
    }

    /// <summary>
    /// The register groups, by key.
    /// </summary>
    public class RegisterGroupSetupCollection : ComponentCollection<RegisterGroupSetup>, IRegisterGroupSetupCollection
    {
        public Result Add(IRegisterGroupSetup item)
        {
            return base.Add((RegisterGroupSetup)item);
        }

        /// <summary>
        /// The groups of this list whose access item the user has.
        /// </summary>
        public Result GetViewableGroupsForUser(IAccessUser user, out IRegisterGroupSetupCollection groups)
        {
            RegisterGroupSetupCollection oGroups = new RegisterGroupSetupCollection { UserInfo = UserInfo };
            foreach (RegisterGroupSetup oGroup in this)
            {
                if (user.HasAccess(oGroup.AccessItem.AccessId))
                    oGroups.Add(oGroup);
            }
            groups = oGroups;
            return Result.Success;
        }
    }
}
