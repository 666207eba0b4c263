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
        private const string ACCESS_PATH = "Cashiering/Register Groups";

        #region Properties
        public int RegisterGroupSetupKey { get; set; }
        public string RegisterGroup { get; set; } = "";
        public string Description { get; set; } = "";

        public override string IDProperty
        {
            get { return "RegisterGroup"; }
        }

        /// <summary>
        /// The access item of the group (its group and item follow the group's name).
        /// </summary>
        public IAccessItem AccessItem { get; set; } = new AccessItem();

        /// <summary>
        /// The registers of the group.
        /// </summary>
        public ICashRegisterCollection CashRegisters
        {
            get { return RowsOf<CashRegisterCollection, CashRegister>("RegisterGroupSetupKey", RegisterGroupSetupKey); }
        }
        #endregion

        #region Methods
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

        /// <summary>
        /// The name is required and must be new.
        /// </summary>
        protected override Result Check()
        {
            Result res = Result.Success;
            if (RegisterGroup.Trim().Length == 0)
                res += Fail("Register group name is required.");
            else if (IDTaken())
                res += Fail("Register group " + RegisterGroup + " already exists.");
            return res;
        }

        /// <summary>
        /// Stores the access group "Cashiering/Register Groups/&lt;name&gt;" and its item "&lt;name&gt;" (added with the group,
        /// renamed with it), then the tender setups.
        /// </summary>
        protected override Result SaveParts()
        {
            Result res = Result.Success;
            AccessItem.AccessGroup.AccessGroupName = ACCESS_PATH + "/" + RegisterGroup;
            AccessItem.AccessName = RegisterGroup;
            res += UpdateOrAdd(AccessItem.AccessGroup);
            res += UpdateOrAdd(AccessItem);
            res += base.SaveParts();
            return res;
        }

        /// <summary>
        /// Deletes the tender setups, the access group and the access item.
        /// </summary>
        protected override Result DeleteParts()
        {
            Result res = base.DeleteParts();
            res += AccessItem.AccessGroup.Delete();
            res += AccessItem.Delete();
            return res;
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
            Result res = Result.Success;
            RegisterGroupSetupCollection oGroups = new RegisterGroupSetupCollection();
            foreach (RegisterGroupSetup oGroup in this)
            {
                if (user.HasAccess(oGroup.AccessItem.AccessId))
                    oGroups.Add(oGroup);
            }
            groups = oGroups;
            return res;
        }
    }
}
