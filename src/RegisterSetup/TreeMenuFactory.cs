/*
 * Builds the context menu for a node of the cashiering setup tree from the node's type string and
 * the user's rights. createMenu picks one MenuCommandCollection subclass per node type after
 * checking the user's access to the matching cashiering action type, always passing true for all
 * three flags. Each subclass constructor fills itself with MenuCommand entries that pair a label
 * with a handler name, in the order of its Add calls. An unknown node type or a failed access
 * check yields an empty collection.
 */
using Welririx.UI.Web.Controls;
using Welririx.Security.AccessControl.ObjectAccess;
using Welririx.Core.AccessControl;
using Welririx.Core;

namespace Welririx.Cashiering
{
    public class TreeMenuFactory
    {
        #region Declarations

        /// <summary>
        /// Values are grouped per entity with gaps between groups: payment server 1 to 3, merchant
        /// account 5 to 7, external charge 10 to 12, register group 20 to 22 and register 25 to 27,
        /// with 0 meaning no action.
        /// </summary>
        protected enum treeActions
        {
            ___None___ = 0,
            Add_Payment_Server = 1,
            Edit_Payment_Server = 2,
            Expire_Payment_Server = 3,
            Add_Merchant_Account = 5,
            Edit_Merchant_Account = 6,
            Expire_Merchant_Account = 7,
            Add_External_Charge = 10,
            Edit_External_Charge = 11,
            Expire_External_Charge = 12,
            Add_Register_Group = 20,
            Edit_Register_Group = 21,
            Expire_RegisterGroup = 22,
            Add_Register = 25,
            Edit_Register = 26,
            Expire_Register = 27
        }

        #endregion

        #region Methods

        /*
         * 
         * This function creates a menu associated with a given node
         * 
         */
        public MenuCommandCollection createMenu(string nodeType, IAccessUser currentUser)
        {
            // Starts empty, so an unmatched node type or a user without access gets a menu with no
            // items.
            MenuCommandCollection menu = new MenuCommandCollection();

            // Node types match by exact, case-sensitive string.
            switch (nodeType)
            {
                case "nodeBillCharges":
                    // The four charge nodes (bill, CDR, external charges and a single external
                    // charge) all require ChargeSetup access.
                    if (currentUser.HasAccess((int)CashieringActionType.ChargeSetup))
                        menu = new BillMenu(true,
                                            true,
                                            true);
                    break;
                case "nodeCDRCharges":
                    if (currentUser.HasAccess((int)CashieringActionType.ChargeSetup))
                        menu = new CDRMenu(true,
                                            true,
                                            true);
                    break;

                case "nodeExternalCharges":
                    if (currentUser.HasAccess((int)CashieringActionType.ChargeSetup))
                        menu = new ExtChMenu(true,
                                            true,
                                            true);
                    break;
                case "nodeExternalCharge":
                    if (currentUser.HasAccess((int)CashieringActionType.ChargeSetup))
                        menu = new ExtCh(true,
                                            true,
                                            true);
                    break;
                   
                case "nodeRegisterGroups":
                    // Register group and single register nodes need RegisterSetup access, while
                    // the register group setups node needs RegisterGroupSetup.
                    if (currentUser.HasAccess((int)CashieringActionType.RegisterSetup))
                        menu = new RGMenu(true,
                                            true,
                                            true);
                    break;
                case "nodeRegisterGroupSetups":
                    if (currentUser.HasAccess((int)CashieringActionType.RegisterGroupSetup))
                        menu = new RGSMenu(true,
                                            true,
                                            true);
                    break;
                case "nodeRegister":
                    if (currentUser.HasAccess((int)CashieringActionType.RegisterSetup))
                        menu = new CRMenu(true,
                                            true,
                                            true);
                    break;
                case "nodePaymentProcessing":
                    // Payment processing and merchant account nodes share PaymentProcessingSetup
                    // access.
                    if (currentUser.HasAccess((int)CashieringActionType.PaymentProcessingSetup))
                        menu = new PSMenu(true,
                                            true,
                                            true);
                    break;
                case "nodeMerchantAccount":
                    if (currentUser.HasAccess((int)CashieringActionType.PaymentProcessingSetup))
                        menu = new MAMenu(true,
                                            true,
                                            true);
                    break;
                case "nodeChargeSetups":
                    // The charge setups node is gated by RegisterSetup access.
                    if (currentUser.HasAccess((int)CashieringActionType.RegisterSetup))
                        menu = new ChgSetMenu(true,
                                        true,
                                        true);
                    break;
            }

            return menu;
        }
        #endregion
    }

    /// <summary>
    /// With all flags true, the menu holds Add Merchant Account then Delete Payment Server; the
    /// update flag adds no item because editPaymentServer adds nothing.
    /// </summary>
    public class PSMenu : MenuCommandCollection
    {
        public PSMenu(bool bCanCreate, bool bCanUpdate, bool bCanDelete)
        {
            if (bCanUpdate)
            {
                //Right now, you cannot update a payment server
                this.editPaymentServer();
            }

            if (bCanCreate)
            {
                this.addMerchantAccount();
            }

            if (bCanDelete)
            {
                this.deletePaymentServer();
            }
        }

        private void addMerchantAccount()
        {
            this.Add(new MenuCommand("Add Merchant Account", "onAddMerchantAccount"));
        }

        private void editPaymentServer()
        {
            //This page is read only, according to SRS
        }

        private void deletePaymentServer()
        {
            this.Add(new MenuCommand("Delete Payment Server",
                                        "onDeletePaymentServer"));
        }
        
    }

    /// <summary>
    /// Only bCanDelete affects the contents; with it set, the menu holds a single Delete Merchant
    /// Account item.
    /// </summary>
    public class MAMenu : MenuCommandCollection
    {
        public MAMenu(bool bCanCreate, bool bCanUpdate, bool bCanDelete)
        {
            if (bCanDelete)
            {
                this.deleteMerchantAccount();
            }
        }

        private void editMerchantAccount()
        {
        }

        private void addMerchantAccount()
        {
            this.Add(new MenuCommand("Add Merchant Account",
                                        "onAddMerchantAccount"));
                                        
        }

        private void deleteMerchantAccount()
        {
            this.Add(new MenuCommand("Delete Merchant Account",
                                        "onDeleteMerchantAccount"));
        }
    }

    /// <summary>
    /// Adds no items for any flags, so createMenu returns an empty menu for the bill charges node.
    /// </summary>
    public class BillMenu : MenuCommandCollection
    {
        public BillMenu(bool bCanCreate, bool bCanUpdate, bool bCanExpire)
        {
        }
    }

    /// <summary>
    /// Adds no items for any flags, so the CDR charges node also gets an empty menu.
    /// </summary>
    public class CDRMenu : MenuCommandCollection
    {
        public CDRMenu(bool bCanCreate, bool bCanUpdate, bool bCanExpire)
        {
        }
    }

    /// <summary>
    /// Only bCanCreate matters here: it adds Add New Charge, wired to onAddNewChargeSetup.
    /// </summary>
    public class ExtChMenu : MenuCommandCollection
    {
        public ExtChMenu(bool bCanCreate, bool bCanUpdate, bool bCanDelete)
        {
            if (bCanCreate)
                base.Add(new MenuCommand("Add New Charge",
                                           "onAddNewChargeSetup"));
        }
    }

    /// <summary>
    /// Only bCanDelete matters here: it adds Delete Charge, wired to onDeleteChargeSetup.
    /// </summary>
    public class ExtCh : MenuCommandCollection
    {
        public ExtCh(bool bCanCreate, bool bCanUpdate, bool bCanDelete)
        {

            if (bCanDelete)
                base.Add(new MenuCommand("Delete Charge",
                                           "onDeleteChargeSetup"));
        }
    }

    /// <summary>
    /// Adds both items whatever the flags: Add Cash Register, then Delete Register Group Setup.
    /// </summary>
    public class RGMenu : MenuCommandCollection
    {
        public RGMenu(bool bCanCreate, bool bCanUpdate, bool bCanExpire)
        {
            base.Add(new MenuCommand("Add Cash Register",
                            "onAddCashRegister"));

            base.Add(new MenuCommand("Delete Register Group Setup",
                            "onDeleteRegisterGroupSetup"));
        }
    }

    /// <summary>
    /// Adds Add Register Group regardless of the flags.
    /// </summary>
    public class RGSMenu : MenuCommandCollection
    {
        public RGSMenu(bool bCanCreate, bool bCanUpdate, bool bCanExpire)
        {
            base.Add(new MenuCommand("Add Register Group",
                            "onRegisterGroupsAdd"));
        }
    }

    /// <summary>
    /// Adds Delete Cash Register regardless of the flags.
    /// </summary>
    public class CRMenu : MenuCommandCollection
    {
        public CRMenu(bool bCanAdd, bool bCanUpdate, bool bCanExpire)
        {
            base.Add(new MenuCommand("Delete Cash Register",
                "onDeleteCashRegister"));
        }
    }

    /// <summary>
    /// Shares the Add New Charge label and onAddNewChargeSetup handler with ExtChMenu, added only
    /// when bCanAdd is set.
    /// </summary>
    public class ChgSetMenu : MenuCommandCollection
    {
        public ChgSetMenu(bool bCanAdd, bool bCanUpdate, bool bCanDelete)
        {
            if (bCanAdd)
                base.Add(new MenuCommand("Add New Charge",
                                           "onAddNewChargeSetup"));
        }
    }
}
