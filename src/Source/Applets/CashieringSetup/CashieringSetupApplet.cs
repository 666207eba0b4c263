/*
 * Runs the cashiering setup screen: a tree of register groups and their registers, payment
 * processing records and their merchant accounts, and charge groups and their charge setups, plus
 * a general settings page. Selecting a node sets SelectedMode, loads that record into a cached
 * component and swaps its detail control into the page; DefaultUpdateRule later saves it by the
 * same mode. An add opens this applet again as a modal window: InitView(object) receives the mode
 * in a Hashtable, DefaultSaveRule adds the record and closes with it, and the parent's
 * onAfterAdd... handler inserts the new tree node. Mode, node id and key live in applet state;
 * business objects are CompList components under fixed ids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.ConfigurationNew.Derived.PaymentGatewayProvider;
using Welririx.Core.Data;
using Welririx.Core.AccessControl;
using Welririx.Core.Permissions;
using Welririx.ExtensionModel;
using Welririx.Resources;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using System.Web.UI.WebControls;

namespace Welririx.Cashiering
{
    /// ***********************************************************
    /// <summary>
    /// Applet to setup cashiering related stuff.
    /// </summary>
    /// ***********************************************************
    public class CashieringSetupApplet : InfoViewerApplet
    {
        #region protected declaration

        /// <summary>
        /// Builds a key for this applet instance by appending "_SOURCE" to the context's
        /// InstanceId, so two open copies get different keys; an instance id "A1" gives
        /// "A1_SOURCE".
        /// </summary>
        protected string SessionPopupSource { get { return (((Welririx.Core.Context)VContext).InstanceId) + "_SOURCE"; } }

        /// <summary>
        /// CurrentPage, SelectedNodeID, SelectedKey, SelectedMode and IsEditMode have no backing
        /// fields: each reads and writes applet state under the key string held in its m_s...
        /// field. Their values therefore survive from one request to the next, until
        /// CleanUpStateSettings removes them.
        /// </summary>
        protected string CurrentPage
        {
            get { return ((string)GetStateValue(m_sCurrentPage)); }
            set { SaveStateValue(m_sCurrentPage, value); }
        }

        protected string SelectedNodeID
        {
            get { return ((string)GetStateValue(m_sSelectedNodeID)); }
            set { SaveStateValue(m_sSelectedNodeID, value); }
        }

        protected string SelectedKey
        {
            get { return ((string)GetStateValue(m_sSelectedKey)); }
            set { SaveStateValue(m_sSelectedKey, value); }
        }
        /// <summary>
        /// Holds the part of a control id up to and including its last underscore, as computed by
        /// SetPrefix; it is kept in state under "ControlPrefix" and cleared with the other state
        /// values.
        /// </summary>
        private string Prefix
        {
            get { return ((string)GetStateValue("ControlPrefix")); }
            set { SaveStateValue("ControlPrefix", value); }
        }

        /// <summary>
        /// The getter unboxes the stored object straight to the enum, so a mode must have been
        /// saved before any rule reads it; both InitView overloads save one. The bool in IsEditMode
        /// follows the same rule.
        /// </summary>
        protected SetupAppletMode SelectedMode
        {
            get { return ((SetupAppletMode)GetStateValue(m_sSelectedMode)); }
            set { SaveStateValue(m_sSelectedMode, value); }
        }

        /// <summary>
        /// Set to true when the Edit button is pressed. InitialLoad and onSelectNode check it, send
        /// CmdUpdateRecordSuccess once to close the pending edit, and reset it to false.
        /// </summary>
        protected bool IsEditMode
        {
            get { return ((bool)GetStateValue(m_sIsEditMode)); }
            set { SaveStateValue(m_sIsEditMode, value); }
        }

        /// <summary>
        /// Every component property below follows the same pattern. On first read it looks up
        /// CompList by the fixed id that SetDefaultValues registered and caches the result in a
        /// private field. The 'as' cast yields null on a type mismatch, and a null cache is looked
        /// up again on the next read. The setter replaces only the cached field, not the CompList
        /// entry, so code that calls CompList.GetByID directly still sees the registered object.
        /// </summary>
        protected IChargeSetup oChargeSetup
        {
            get
            {
                if (_chargeSetup == null)
                    _chargeSetup = CompList.GetByID(m_sChargeSetup) as IChargeSetup;
                return _chargeSetup;
            }
            set
            {
                _chargeSetup = value;
            }
        }
        protected IChargeSetupCollection oChargeSetupCollection
        {
            get
            {
                if (_chargeSetupCollection == null)
                    _chargeSetupCollection = this.CompList.GetByID(m_sChargeSetupCollection) as IChargeSetupCollection;
                return _chargeSetupCollection;
            }
            set
            {
                _chargeSetupCollection = value;
            }
        }

        protected IMerchantAccount oMerchantAccount
        {
            get
            {
                if (_MerchantAccount == null)
                    _MerchantAccount = CompList.GetByID(m_sMerchantAccount) as IMerchantAccount;

                return _MerchantAccount;
            }
            set
            {
                _MerchantAccount = value;
            }
        }

        protected IPaymentProcessing oPaymentProcessing
        {
            get
            {
                if (_PaymentProcessing == null)
                    _PaymentProcessing = CompList.GetByID(m_sPaymentProcessing) as IPaymentProcessing;

                return _PaymentProcessing;
            }
            set
            {
                _PaymentProcessing = value;
            }
        }

        protected IPaymentProcessingCollection oPaymentProcessingCollection
        {
            get
            {
                if (_PaymentProcessingColl == null)
                    _PaymentProcessingColl = CompList.GetByID(m_sPaymentProcessingCollection) as IPaymentProcessingCollection;

                return _PaymentProcessingColl;
            }
            set
            {
                _PaymentProcessingColl = value;
            }
        }

        /// <summary>
        /// InitialLoad loads this component with key 1000 and adds that record when it is not
        /// found; the general settings page and LoadCoinCount read it afterwards.
        /// </summary>
        protected ICashieringSetup oCashieringSetup
        {
            get
            {
                if (_cashieringSetup == null)
                    _cashieringSetup = CompList.GetByID(m_sCashieringSetup) as ICashieringSetup;

                return _cashieringSetup;
            }
            set { _cashieringSetup = value; }
        }
        protected IRegisterGroupSetup oRegisterGroup
        {
            get
            {
                if (_registerGroup == null)
                    _registerGroup = CompList.GetByID(m_sRegisterGroupSetup) as IRegisterGroupSetup;

                return _registerGroup;
            }
            set { _registerGroup = value; }
        }
        /// <summary>
        /// LoadRegisterGroupInfo overwrites this cache with the subset of groups the current user
        /// may view. After InitialLoad it therefore holds the filtered collection, not the full
        /// CompList entry.
        /// </summary>
        protected IRegisterGroupSetupCollection oRegisterGroupCollection
        {
            get
            {
                if (_registerGroupCollection == null)
                    _registerGroupCollection = CompList.GetByID(m_sRegisterGroupSetupCollection) as IRegisterGroupSetupCollection;

                return _registerGroupCollection;
            }
            set { _registerGroupCollection = value; }
        }

        /// <summary>
        /// onAddCashRegister clears this register and PopulateTemplateTenderType fills it from its
        /// group's tender setups. LoadTree declares a loop variable with the same name, which hides
        /// this property inside that loop.
        /// </summary>
        protected ICashRegister oCashRegister
        {
            get
            {
                if (_cashRegister == null)
                    _cashRegister = CompList.GetByID(m_sCashRegister) as ICashRegister;

                return _cashRegister;
            }
            set { _cashRegister = value; }
        }

        protected IChargeGroup oChargeGroup
        {
            get
            {
                if (this._chargeGroup == null)
                    this._chargeGroup = this.CompList.GetByID(m_sChargeGroup) as IChargeGroup;

                return this._chargeGroup;
            }
            set { this._chargeGroup = value; }
        }

        protected IChargeGroupCollection oChargeGroupCollection
        {
            get
            {
                if (this._chargeGroupCollection == null)
                    this._chargeGroupCollection = this.CompList.GetByID(m_sChargeGroupCollection) as IChargeGroupCollection;

                return this._chargeGroupCollection;
            }
            set { this._chargeGroupCollection = value; }
        } 

        protected ICashieringDetailType oCashieringDetailType
        {
            get
            {
                if (this._cashieringDetailType == null)
                    this._cashieringDetailType = this.CompList.GetByID(m_sCashieringDetailType) as ICashieringDetailType;

                return this._cashieringDetailType;
            }
            set { this._cashieringDetailType = value; }
        } 

        #endregion protected declaration

        #region const declaration
        /// <summary>
        /// Each screen the applet can show has a mode. The add and update modes come in pairs, with
        /// the update value one above its add value (20 and 21, 55 and 56). onSelectNode and the
        /// add handlers set the mode; InitialLoad, DefaultSaveRule and DefaultUpdateRule switch on
        /// it.
        /// </summary>
        public enum SetupAppletMode : int
        {
            None = 0,
            Initial = 1,
            GeneralSettings = 10,
            NewRegisterGroup = 20,
            UpdateRegisterGroup = 21,
            NewRegister = 30,
            UpdateRegister = 31,
            NewHardware = 35,
            UpdateHardware = 36,
            NewChargeSetup = 40,
            UpdateChargeSetup = 41,
            NewPaymentProcessing = 50,
            UpdatePaymentProcessing = 51,
            NewMerchantAccount = 55,
            UpdateMerchantAccount = 56

        };


        /// <summary>
        /// Result codes declared for this applet, numbered 0 to 3.
        /// </summary>
        public struct ResultCodesApplet
        {
            public const long NULLComponent = 0x0000000000000000;
            public const long FAILEDLoad = 0x0000000000000001;
            public const long NOTFOUNDData = 0x0000000000000002;
            public const long FAILEDOperation = 0x0000000000000003;
        }

        /// <summary>
        /// Base names of the page controls used by the charge setup screens. Callers either pass
        /// them through GetDecoratedName to get the full control id, or hand them to helpers that
        /// take the base name.
        /// </summary>
        private const string m_PAGENAV = "PageNav";
        private const string IDC_CHARGE_TYPE = "ebChgType";
        private const string IDC_SELECTION_SETUP = "ebSelectionSetup";
        private const string IDC_CHARGE_DESCRIPTION = "ebChgDescription";
        private const string IDC_DISPLAY_PAGE = "ebDisplayPage";
        private const string IDC_EXTERNAL_URL = "chkExternalURL";
        private const string IDC_EFFECTIVE_DATE = "ebEffDate";
        private const string IDC_EXPIRE_DATE = "ebExpDate";
        private const string IDC_CHARGE_AMOUNT = "ebChargeAmount";
        private const string IDC_TITLE_TEXT = "ebTitleText";
        private const string IDC_BUDGET_NUMBER = "ebBudgetNumber";
        private const string IDC_CHARGE_BY_QUANTITY = "chkChgByQuantity";
        private const string IDC_TAXABLE = "chkTaxable";
        private const string IDC_NONSTANDARD_TAX_RATE = "ebNSTaxRate";
        private const string IDC_ESCROW_DEPOSIT = "chkEscrowDeposit";

        private const string IDC_CHECK = "chkCheck";

        private const string IDC_CREDIT_CARD = "chkCredit";

        private const string IDC_DEBIT_CARD = "chkDebit";

        private const string IDC_COMMENTS = "ChgComments";

        /// <summary>
        /// These strings are the ids under which SetDefaultValues registers components in CompList
        /// and under which the lazy properties look them up. Both sides read the same field, so the
        /// two stay in step when one is changed.
        /// </summary>
        static string m_sCashRegister = "CashRegister";
        static string m_sCashieringSetup = "CashieringSetup";

        /// <summary>
        /// Moniker names passed to NewComponent to create components. m_sMonChargeSetup is also
        /// handed to the formula popups as the object whose formula is being edited.
        /// </summary>
        private const string m_sMonChargeSetup = "Welririx.Cashiering.ChargeSetup";
        private const string m_sMonSelectionSetup = "Welririx.Cashiering.SelectionSetup";
        static string m_sRegisterGroupSetup = "RegisterGroupSetup";
        static string m_sRegisterGroupSetupCollection = "RegisterGroupSetupCollection";

        static string m_sPaymentProcessingCollection = "PaymentProcessingCollection";
        static string m_sPaymentProcessing = "PaymentProcessing";

        static string m_sMerchantAccount = "MerchantAccount";
        static string m_sChargeSetup = "ChargeSetup";
        static string m_sChargeSetupCollection = "ChargeSetupCollection";
        static string m_sChargeGroup = "ChargeGroup";
        static string m_sChargeGroupCollection = "ChargeGroupCollection";
        private const string m_sPaymentProcessingCollectionMoniker = "Welririx.Cashiering.PaymentProcessingCollection";
        private const string m_sPaymentProcessingMoniker = "Welririx.Cashiering.PaymentProcessing";
        private const string m_sMerchantAccountCollectionMoniker = "Welririx.Cashiering.MerchantAccountCollection";
        private const string m_sMerchantAccountMoniker = "Welririx.Cashiering.MerchantAccount";
        private const string m_sMerchantAccountCustPropCollection = "MerchantAccountCustPropCollection";
        private const string m_sMerchantAccountCustPropMoniker = "Welririx.Cashiering.MerchantAccountCustPropCollection";
        
        static string m_sCashieringDetailType = "CashieringDetailType";

        

        #endregion

        /// <summary>
        /// Base names of the gateway provider drop-down and of the two formula edit boxes that are
        /// shown only for the "FormulaBased" provider.
        /// </summary>
        private const string _dropdown_PaymentGatewayProvider = "ddGateWay";
        private const string _editbox_PaymentFormula = "ebPaymentFormula";
        private const string _editbox_ReverseFormula = "ebReverseFormula";

        #region Properties
        /// <summary>
        /// State keys read by the state-backed properties above. The saved values live in applet
        /// state under these strings, not in these fields.
        /// </summary>
        private string m_sCurrentPage = "CurrentPage";
        private string m_sSelectedNodeID = "SelectedNodeID";
        private string m_sSelectedKey = "SelectedKey";
        /// <summary>
        /// Root path of the register group access entries; CheckAccessGroupNotExists and
        /// OnUpdateClicked append "/" and a group name to it.
        /// </summary>
        private string m_sRegisterGroupPath = "Cashiering/Register Groups";
        private string m_sSelectedMode = "SelectedMode";
        private string m_sIsEditMode = "m_sIsEditMode";
        private string m_sHashExpiredItem = "m_sHashExpiredItem";
        /// <summary>
        /// Caches behind the lazy component properties; null means the entry has not been looked up
        /// yet.
        /// </summary>
        private IPaymentProcessingCollection _PaymentProcessingColl;
        private IPaymentProcessing _PaymentProcessing;
        private IMerchantAccount _MerchantAccount;
        private ICashRegister _cashRegister;
        private IRegisterGroupSetup _registerGroup;
        private IRegisterGroupSetupCollection _registerGroupCollection;
        private ICashieringSetup _cashieringSetup;
        private IChargeSetup _chargeSetup;
        private IChargeSetupCollection _chargeSetupCollection;
        private IChargeGroup _chargeGroup;
        private IChargeGroupCollection _chargeGroupCollection;
        private ICashieringDetailType _cashieringDetailType;
        /// <summary>
        /// Cache for the Configuration property; it is loaded on first use and kept for the life of
        /// this applet instance.
        /// </summary>
        private PaymentGatewayProviderConfig _config;

        #endregion

        #region miscellaneous

        /// <summary>
        /// initial view
        /// </summary>
        public override Result InitView()
        {
            // Starts the applet in Initial mode on the tree root, so the next InitialLoad loads
            // the cashiering setup, the register groups and the charge setups, and then builds the
            // tree. The node id "ROOT" is later turned into "ROOT_0_0" by onSelectNode, and its
            // key part "0" shows the blank view.
            Result result = Result.Success;
            CurrentPage = "CashieringSetupPage.aspx";
            result = SetViewPage(PagePath + "/" + CurrentPage);
            SelectedMode = SetupAppletMode.Initial;
            SelectedNodeID = "ROOT";
            SelectedKey = "1";

            IsEditMode = false;
            return result;
        }

        /// <summary>
        /// Initialize the view
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public Result InitView(object args)
        {
            Result result = Result.Success;
            // Used when the applet is opened as a modal add window. The Hashtable carries
            // "SelectedMode" and, for NewRegister and NewMerchantAccount, "SelectedKey" as a boxed
            // int; this matches the tables that onAddCashRegister and onAddMerchantAccount pass to
            // CallChildApplet. A null argument leaves all state untouched and returns Success.
            Hashtable hlstVariables = (Hashtable)args;
            string applName = string.Empty;

            if (hlstVariables != null)
            {
                CurrentPage = "CashieringSetupPage.aspx";
                // Unboxes the value straight to the enum, so the table must always hold a
                // "SelectedMode" entry.
                SelectedMode = (SetupAppletMode)hlstVariables["SelectedMode"];
                switch (SelectedMode)
                {
                    case SetupAppletMode.NewRegisterGroup:
                        applName = "Add Register Group";
                        break;
                    case SetupAppletMode.NewChargeSetup:
                        applName = "Add Charge Setup";
                        break;
                    case SetupAppletMode.NewRegister:
                        // For a new register the parent group is loaded by the passed key.
                        // PopulateTemplateTenderType then copies that group's tender setups and
                        // merchant accounts onto the new register as its starting values.
                        this.oRegisterGroup.RegisterGroupSetupKey = (int)hlstVariables["SelectedKey"];
                        result += this.oRegisterGroup.LoadByKey();

                        result += this.PopulateTemplateTenderType();
                        applName = "Add Register Setup";
                        break;
                    case SetupAppletMode.NewMerchantAccount:

                        applName = "Add Merchant Account";
                        // A new merchant account starts as a credit account. It is tied to the
                        // payment processing record whose key came in "SelectedKey";
                        // onMerchantAccountSave later links the account to this loaded record.
                        oMerchantAccount.IsCredit = true;
                        oPaymentProcessing.PaymentProcessingKey = (int)hlstVariables["SelectedKey"];
                        result += this.oPaymentProcessing.LoadByKey();
                        break;
                    case SetupAppletMode.NewPaymentProcessing:
                        applName = "Add Payment Processing Information";
                        break;
                    case SetupAppletMode.NewHardware:
                        break;
                }
                // Opens the add page in an 800 by 636 modal window, with a title that depends on
                // the mode; NewHardware and any unlisted mode get an empty title. InitialLoad then
                // swaps the matching add control into the window according to SelectedMode.
                result += OpenModalWindow(PagePath + "/NewRecordSwapPage.aspx", 800, 636, applName);

                IsEditMode = false;
            }
            return result;
        }

        /// <summary>
        /// Cleans up our state values. This code is fairly standard between applets
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            // CurrentPage is cleared every time; each of the other keys is cleared only when a
            // value is stored under it. The base cleanup runs last.
            ClearStateValue(m_sCurrentPage);
            if (GetStateValue(m_sSelectedNodeID) != null)
                ClearStateValue(m_sSelectedNodeID);
            if (GetStateValue(m_sSelectedKey) != null)
                ClearStateValue(m_sSelectedKey);
            if (GetStateValue(m_sSelectedMode) != null)
                ClearStateValue(m_sSelectedMode);
            if (GetStateValue(m_sIsEditMode) != null)
                ClearStateValue(m_sIsEditMode);
            if (GetStateValue("ControlPrefix") != null)
                ClearStateValue("ControlPrefix");

            base.CleanUpStateSettings();
        }

        /// <summary>
        /// fill the drop down
        /// </summary>
        private Result PopulatePaymentGatewayProviderDropDown()
        {
            Result res = Result.Success;
            // Each configured provider name becomes one item; its ID is "ddi" followed by the
            // name, and its value and text are the name itself.
            IList<string> lstProviders = Configuration.Config.GetAllConfigGatewayProviderName();
            DropDownBox ddb = (DropDownBox)FindControl(GetDecoratedName(_dropdown_PaymentGatewayProvider));
            if (ddb != null)
            {
                DropDownItem ddi;
                foreach (string provider in lstProviders)
                {
                    ddi = new DropDownItem();
                    ddi.ID = string.Format("ddi{0}", provider);
                    ddi.Value = provider;
                    ddi.Text = provider;
                    ddi.Image = "";
                    ddb.AddItem(ddi);
                }
                // Preselects the merchant account's stored provider. Both formula edit boxes are
                // shown only when that provider's configuration names "FormulaBased"; any other
                // provider hides them.
                ddb.SelectedValue = oMerchantAccount.PaymentGatewayProvider;

                // GetProvider is asked for the provider stored on the account, so the merchant
                // account must already be loaded when this runs.
                ProviderConfigElement config = Configuration.Config.GetProvider(oMerchantAccount.PaymentGatewayProvider);
                FindControl<EditBox>(_editbox_PaymentFormula).Visible = config.ProviderName == "FormulaBased";
                FindControl<EditBox>(_editbox_ReverseFormula).Visible = config.ProviderName == "FormulaBased";
            }
            return res;
        }

        public Result OnSelectGatewayProviderRule()
        {
            Result res = Result.Success;
            // Runs when the provider drop-down changes. It reads the newly selected value and
            // sends client commands that show or hide the two formula boxes, using the same
            // "FormulaBased" test as PopulatePaymentGatewayProviderDropDown.
            string strSelectedProvider = (string)GetControlValue(GetDecoratedName(_dropdown_PaymentGatewayProvider));
            ProviderConfigElement config = Configuration.Config.GetProvider(strSelectedProvider);

            res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(_editbox_PaymentFormula), "Visible", config.ProviderName == "FormulaBased"));
            res += this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(_editbox_ReverseFormula), "Visible", config.ProviderName == "FormulaBased"));
            return res;
        }
        public Result OpenPaymentFormula()
        {
            // Opens the shared formula popup for the merchant account's AuthorizePaymentFormula
            // property; the chosen handler key comes back through OnPaymentFormulaPopupClosed.
            return CallChildApplet("Welririx.EventMaintenance.FormulaPopupApplet", this.OnPaymentFormulaPopupClosed,
                    new object[8]
                    {
                        true, oMerchantAccount.MonikerName,"AuthorizePaymentFormula",-1,"Authorize Payment Formula Popup",0,0,0
                    });
        }

        public Result OpenReverseFormula()
        {
            // Opens the same popup for ReversePaymentFormula; its result comes back through
            // OnReverseFormulaPopupClosed.
            return CallChildApplet("Welririx.EventMaintenance.FormulaPopupApplet", this.OnReverseFormulaPopupClosed,
                    new object[8]
                    {
                        true, oMerchantAccount.MonikerName,"ReversePaymentFormula",-1,"Reverse Payment Formula Popup",0,0,0
                    });
        }

        public Result OnPaymentFormulaPopupClosed(params object[] p_SelectedRecord)
        {
            Result res = Result.Success;
            // The popup returns the chosen handler key as its first element. Keys of 1 or less are
            // ignored, because 1 is the value the save paths store for an empty formula. For
            // example, 42 sets HandlerKey to 42 and loads that handler, while 1 leaves the current
            // formula unchanged.
            if (p_SelectedRecord.Length > 0)
            {
                int handlerKey = (int)p_SelectedRecord[0];
                if (handlerKey > 1)
                {
                    oMerchantAccount.AuthorizePaymentFormula.HandlerKey = handlerKey;
                    res += oMerchantAccount.AuthorizePaymentFormula.LoadByKey();
                }
            }
            return res;
        }
        public Result OnReverseFormulaPopupClosed(params object[] p_SelectedRecord)
        {
            Result res = Result.Success;
            // Follows the same key rule as OnPaymentFormulaPopupClosed, applied to
            // ReversePaymentFormula.
            if (p_SelectedRecord.Length > 0)
            {
                int handlerKey = (int)p_SelectedRecord[0];
                if (handlerKey > 1)
                {
                    oMerchantAccount.ReversePaymentFormula.HandlerKey = handlerKey;
                    res += oMerchantAccount.ReversePaymentFormula.LoadByKey();
                }
            }
            return res;
        }
        private PaymentGatewayProviderConfig Configuration
        {
            get
            {
                // Loads the payment gateway provider configuration once, from the server
                // configuration context under "PAYMENTGATEWAYPROVIDER", and caches it. When the
                // entry is missing or has another type, the property throws ApplicationException,
                // so every provider lookup that relies on it stops there.
                if (_config == null)
                {
                    PaymentGatewayProviderConfig config = Welririx.Core.ServerApplication.ConfigContext.GetConfig("PAYMENTGATEWAYPROVIDER") as PaymentGatewayProviderConfig;
                    if (config == null)
                        throw new ApplicationException("Unable to load the PaymentGatewayProvider configuration");

                    _config = config;
                }
                return _config;
            }
        }


        /// <summary>
        /// Sets up defaults for the functions
        /// </summary>
        /// <returns></returns>
        protected override Result SetDefaultValues()
        {
            Result res = Result.Success;
            // The base defaults run first. After that, one new component per id is registered in
            // CompList; these are the objects the lazy properties return.
            res += base.SetDefaultValues();

            this.CompList.Add(this.NewComponent("Welririx.Cashiering.CashieringSetup", this.CurrentUser), m_sCashieringSetup);
            this.CompList.Add(this.NewComponent("Welririx.Cashiering.CashRegister", this.CurrentUser), m_sCashRegister);
            this.CompList.Add(this.NewComponent("Welririx.Cashiering.RegisterGroupSetup", this.CurrentUser), m_sRegisterGroupSetup);
            this.CompList.Add(this.NewComponent("Welririx.Cashiering.RegisterGroupSetupCollection", this.CurrentUser), m_sRegisterGroupSetupCollection);
            this.CompList.Add(this.NewComponent(m_sPaymentProcessingCollectionMoniker, this.CurrentUser), m_sPaymentProcessingCollection);
            this.CompList.Add(this.NewComponent(m_sPaymentProcessingMoniker, this.CurrentUser), m_sPaymentProcessing);

            this.CompList.Add(this.NewComponent(m_sMerchantAccountMoniker, this.CurrentUser), m_sMerchantAccount);
            
            this.CompList.Add(this.NewComponent(m_sMonChargeSetup, this.CurrentUser), m_sChargeSetup);
            this.CompList.Add(this.NewComponent("Welririx.Cashiering.ChargeSetupCollection", this.CurrentUser), m_sChargeSetupCollection);
            this.CompList.Add(this.NewComponent("Welririx.Cashiering.CashieringDetailType", this.CurrentUser), m_sCashieringDetailType);

            this.CompList.Add(this.NewComponent("Welririx.Cashiering.ChargeGroup", this.CurrentUser), m_sChargeGroup);
            this.CompList.Add(this.NewComponent("Welririx.Cashiering.ChargeGroupCollection", this.CurrentUser), m_sChargeGroupCollection);

            return res;
        }

        #endregion

        #region Rules and related Methods

        /// <summary>
        /// Default Save rule which handles the crud of adding a new selector or detail
        /// </summary>
        /// <returns></returns>
        public override Result DefaultSaveRule()
        {
            Result res = Result.Success;
            
            TreeMenuFactory oTreeFactory = new TreeMenuFactory();
            MenuCommandCollection menuCommandsColl = new MenuCommandCollection();
            Tree oTree = FindControl("trCashieringSetup") as Tree;
            Hashtable hlstArgs = new Hashtable();

            // Only the add modes are handled here, and each handler runs inside the modal add
            // instance. Update modes and any other mode fall through and return Success.
            switch (SelectedMode)
            {
                case SetupAppletMode.NewRegisterGroup:
                    res += this.onNewRegisterGroupSave();
                    break;
                case SetupAppletMode.NewRegister:
                    res += this.onNewRegisterSave();
                    break;
                case SetupAppletMode.NewHardware:
                    res += this.onNewHardwareSave();
                    break;
                case SetupAppletMode.NewChargeSetup:
                    res += this.onExternalChargeSave();
                    break;
                case SetupAppletMode.NewPaymentProcessing:
                    res += this.onPaymentProcessingSave();
                    break;
                case SetupAppletMode.NewMerchantAccount:
                    res += this.onMerchantAccountSave();
                    break;
            }
            return res;
        }
        public Result onCloseAddWindow()
        {
            Result res = Result.Success;
            // Closes the modal add window, then runs onSelectNode again so the detail pane shows
            // the currently selected node.
            res += this.CloseModalView(true, null);
            res += this.onSelectNode();
            return res;
        }

        /// <summary>
        /// Generic update rule is used for all of the dropdowns
        /// </summary>
        /// <returns></returns>
        public override Result DefaultUpdateRule()
        {
            Result res = Result.Success;

            Welririx.Core.Business.IComponent oReturnComp = null;
            // Saves whatever the detail pane edited, chosen by the mode that onSelectNode set. For
            // groups and payment processing records, the in-memory collection entry with the same
            // key is then overwritten, so later lookups see the edit without a reload.
            switch (SelectedMode)
            {
                case SetupAppletMode.GeneralSettings:
                    res += this.oCashieringSetup.Update();
                    break;
                case SetupAppletMode.UpdateRegisterGroup:
                    // The account choices from the check and credit drop-downs are applied to the
                    // group before Update writes it.
                    res += SetGroupMerchantAccount();
                    res += oRegisterGroup.Update();
                    if (res.IsSuccess)
                    {
                        // SelectedKey is the last part of the selected node id;
                        // "nodeRegisterGroups_0_4", for example, gives 4.
                        res += this.oRegisterGroupCollection.FindByKey(Converter.CastToInt(this.SelectedKey), ref oReturnComp);
                        if (oReturnComp != null)
                        {
                            res += oReturnComp.CopyFrom(this.oRegisterGroup);
                        }
                    }
                    break;
                case SetupAppletMode.UpdateHardware:
                    res += this.oCashRegister.RegisterHardwareSetups.Update();
                    break;
                case SetupAppletMode.UpdateRegister:
                    res += this.OnUpdateRegister();
                    if (res.IsSuccess)
                        this.oCashRegister.Load();
                    break;
                case SetupAppletMode.UpdateChargeSetup:
                    // An empty budget code clears the budget number; otherwise the number is
                    // loaded from that code before the charge setup is saved.
                    if (oChargeSetup.BudgetNumber.Code != string.Empty)
                        res += oChargeSetup.BudgetNumber.Load();
                    else
                        res += oChargeSetup.BudgetNumber.Clear();
                    res += oChargeSetup.Update();
                    // Once the charge is saved, the four tender check boxes are disabled again;
                    // InfoEditButtonClicked enables them only for "Billing.Donation" charges.
                    res += this.SetControlAttribute(GetDecoratedName("ChkCash"), "enabled", false);
                    res += this.SetControlAttribute(GetDecoratedName(IDC_CHECK), "enabled", false);
                    res += this.SetControlAttribute(GetDecoratedName(IDC_CREDIT_CARD), "enabled", false);
                    res += this.SetControlAttribute(GetDecoratedName(IDC_DEBIT_CARD), "enabled", false);
                    break;
                case SetupAppletMode.UpdatePaymentProcessing:
                    res += this.oPaymentProcessing.Update();
                    if (res.IsSuccess)
                    {
                        res += this.oPaymentProcessingCollection.FindByKey(Converter.CastToInt(this.SelectedKey), ref oReturnComp);
                        if (oReturnComp != null)
                        {
                            res += oReturnComp.CopyFrom(this.oPaymentProcessing);
                        }
                    }
                    break;
                case SetupAppletMode.UpdateMerchantAccount:
                    // A blank formula display name means no formula was chosen, so its handler key
                    // is set to 1, the empty value; onMerchantAccountSave applies the same rule.
                    if (oMerchantAccount.AuthorizePaymentFormula.HandlerDisplayName.Trim() == string.Empty)
                        oMerchantAccount.AuthorizePaymentFormula.HandlerKey = 1;

                    if (oMerchantAccount.ReversePaymentFormula.HandlerDisplayName.Trim() == string.Empty)
                        oMerchantAccount.ReversePaymentFormula.HandlerKey = 1;

                    // Debit is always cleared before saving; the account-type rules further down
                    // also keep IsDebit false.
                    oMerchantAccount.IsDebit = false;
                    res += this.oMerchantAccount.Update();
                    if (res.IsSuccess)
                    {
                        // Each payment processing record keeps its own list of merchant accounts.
                        // The saved values are copied into the first list that contains this
                        // account key, and then the loop stops.
                        foreach (IPaymentProcessing ppTemp in oPaymentProcessingCollection)
                        {
                            res += ppTemp.MerchantAccountToPayProc.FindByKey(oMerchantAccount.MerchantAccountKey, ref oReturnComp);
                            if (oReturnComp != null)
                            {
                                res += oReturnComp.CopyFrom(this.oMerchantAccount);
                                break;
                            }
                        }
                        // When no password is stored, the password box is filled with a row of
                        // asterisks instead of being left blank.
                        if (oMerchantAccount.AccountPassword.Length == 0)
                            res += SetControlValueContaining("ebEditPassword", "*********");
                    }
                    break;
                case SetupAppletMode.None:
                    break;
            }
            // CmdUpdateRecordSuccess is sent only when every step of the chosen case succeeded.
            if (res.IsSuccess)
                res += Page.AddCommand(new CmdUpdateRecordSuccess());

            return res;
        }

        public override Result InfoEditButtonClicked(string editID)
        {
            Result res = Result.Success;

            // IsEditMode is set before the base handler runs, so that the next InitialLoad or node
            // change sends CmdUpdateRecordSuccess to close the edit.
            this.IsEditMode = true;
            res += base.InfoEditButtonClicked(editID);

            string chargeType = GetControlValueContaining(IDC_CHARGE_TYPE) as string;
            // Only charges of type "Billing.Donation" get their amount box and their cash, check,
            // credit and debit boxes enabled and marked DisabledCanEdit. Other charge types keep
            // these controls as the page set them.
            if ((chargeType != null) && (chargeType == "Billing.Donation"))
            {
                res += this.SetControlAttribute(GetDecoratedName(IDC_CHARGE_AMOUNT), "enabled", true);
                res += this.SetControlAttribute(GetDecoratedName(IDC_CHARGE_AMOUNT), "DisabledCanEdit", true);

                res += this.SetControlAttribute(GetDecoratedName("ChkCash"), "enabled", true);
                res += this.SetControlAttribute(GetDecoratedName("ChkCash"), "DisabledCanEdit", true);

                res += this.SetControlAttribute(GetDecoratedName(IDC_CHECK), "enabled", true);
                res += this.SetControlAttribute(GetDecoratedName(IDC_CHECK), "DisabledCanEdit", true);

                res += this.SetControlAttribute(GetDecoratedName(IDC_CREDIT_CARD), "enabled", true);
                res += this.SetControlAttribute(GetDecoratedName(IDC_CREDIT_CARD), "DisabledCanEdit", true);

                res += this.SetControlAttribute(GetDecoratedName(IDC_DEBIT_CARD), "enabled", true);
                res += this.SetControlAttribute(GetDecoratedName(IDC_DEBIT_CARD), "DisabledCanEdit", true);
            }
            return res;
        }

        /// <summary>
        /// Updates the cashiering setup views
        /// </summary>
        /// <returns></returns>
        public Result onSelectNode()
        {
            Result res = Result.Success;
            // The tree reports its selection. The last id in SelectedNodeIds is used, and an empty
            // selection maps to the root id "ROOT_0_0". When the tree gives no value at all, the
            // stored SelectedNodeID is used as it is.
            TreeSelectionState nodes = GetControlValue("trCashieringSetup") as TreeSelectionState;

            if (nodes != null)
            {
                if (nodes.SelectedNodeIds.Count > 0)
                {
                    SelectedNodeID = (string)nodes.SelectedNodeIds[nodes.SelectedNodeIds.Count - 1];
                }
                else
                {
                    SelectedNodeID = "ROOT_0_0";
                }
            }
            if (SelectedNodeID != null)
            {
                // An empty or "ROOT" id is turned into "ROOT_0_0", so the split below yields a key
                // part of "0" and the blank view is shown.
                if (SelectedNodeID.ToUpper() == string.Empty || SelectedNodeID.ToUpper() == "ROOT")
                    SelectedNodeID = "ROOT_0_0";

                if (SelectedNodeID.ToUpper() != string.Empty)
                {
                    // A pending edit is closed before the view is switched.
                    if (IsEditMode)
                    {
                        res += Page.AddCommand(new CmdUpdateRecordSuccess());
                        IsEditMode = false;
                    }
                    // Node ids have the form type_parentKey_key. "nodeRegister_3_17" splits into
                    // "nodeRegister", "3" and "17", and the last part becomes SelectedKey. Charge
                    // nodes carry the charge type as their last part, as in
                    // "nodeBilling_0_Billing.Donation".
                    string[] aSelNode = SelectedNodeID.Split('_');
                    SelectedKey = aSelNode[2];
                    if (aSelNode.Length > 0)
                    {
                        Welririx.Core.Business.IComponent compReturn = null;
                        // A key part of "0" marks a folder or root node with no record of its own,
                        // so the else branch shows the blank control and disables Edit.
                        if (aSelNode[2] != "0")
                        {
                            switch (aSelNode[0])
                            {
                                // Every record type follows the same steps: set the update mode,
                                // load the record, enable the Edit button only when the user holds
                                // the matching cashiering right, and swap its detail control into
                                // uccDetailInfo.
                                case "nodePaymentProcessing":
                                    SelectedMode = SetupAppletMode.UpdatePaymentProcessing;
                                    oPaymentProcessing.PaymentProcessingKey = Converter.CastToInt(SelectedKey);
                                    res += this.oPaymentProcessing.LoadByKey();
                                    if (oPaymentProcessing != null)
                                    {
                                        if (CurrentUser.HasAccess((int)CashieringActionType.PaymentProcessingSetup))
                                            res += Page.AddCommand(new CmdSetInternalButtonDisabled("btnEdit", false));

                                        res += this.SwapView("uccDetailInfo", PagePath + "/PaymentProcessingSetup/PaymentProcessingPage.ascx");
                                    }
                                    break;
                                case "nodeMerchantAccount":
                                    SelectedMode = SetupAppletMode.UpdateMerchantAccount;
                                    // A merchant account id carries its payment processing key in
                                    // the middle part. That record is loaded and its account list
                                    // searched for the account key; the matching account's values
                                    // are copied into the cached merchant account, and Load then
                                    // refreshes it.
                                    oPaymentProcessing.PaymentProcessingKey = int.Parse(aSelNode[1]);
                                    res += this.oPaymentProcessing.LoadByKey();
                                    foreach (IMerchantAccount maTemp in oPaymentProcessing.MerchantAccountToPayProc)
                                    {
                                        if (aSelNode[2] == maTemp.MerchantAccountKey.ToString())
                                        {
                                            this.oMerchantAccount.CopyFrom(maTemp);
                                            res += this.oMerchantAccount.Load();
                                            break;
                                        }
                                    }
                                    if (CurrentUser.HasAccess((int)CashieringActionType.PaymentProcessingSetup))
                                        res += Page.AddCommand(new CmdSetInternalButtonDisabled("btnEdit", false));
                                    res += this.SwapView("uccDetailInfo", PagePath + "/PaymentProcessingSetup/MerchantAccountPage.ascx");
                                    // Fills the gateway drop-down from the account just found.
                                    // This has to come after the lookup, because the drop-down
                                    // reads oMerchantAccount.PaymentGatewayProvider.
                                    res += PopulatePaymentGatewayProviderDropDown();
                                    
                                    break;
                                // Unlike the other cases, the register group view is shown only
                                // when the load succeeded. AddMerchAcctDropdown then fills the
                                // check and credit account lists with the group's accounts
                                // preselected.
                                case "nodeRegisterGroups":
                                    SelectedMode = SetupAppletMode.UpdateRegisterGroup;
                                    oRegisterGroup.RegisterGroupSetupKey = System.Convert.ToInt32(SelectedKey);
                                    res += this.oRegisterGroup.LoadByKey();
                                    if (res.IsSuccess)
                                    {
                                        if (CurrentUser.HasAccess((int)CashieringActionType.RegisterGroupSetup))
                                            res += Page.AddCommand(new CmdSetInternalButtonDisabled("btnEdit", false));
                                        res += this.SwapView("uccDetailInfo", PagePath + "/RegisterSetup/RegisterGroupPage.ascx");
                                        res += this.AddMerchAcctDropdown();
                                    }
                                    break;
                                // The register's key is the last part of its id; the middle part,
                                // the group key, is not used here. In UpdateRegister mode,
                                // AddMerchAcctDropdown preselects the register's own accounts.
                                case "nodeRegister":
                                    SelectedMode = SetupAppletMode.UpdateRegister;
                                    oCashRegister.CashRegisterKey = System.Convert.ToInt32(SelectedKey);
                                    res += this.oCashRegister.LoadByKey();
                                    if (CurrentUser.HasAccess((int)CashieringActionType.RegisterSetup))
                                        res += Page.AddCommand(new CmdSetInternalButtonDisabled("btnEdit", false));
                                    res += this.SwapView("uccDetailInfo", PagePath + "/RegisterSetup/CashRegisterPage.ascx");
                                    res += this.AddMerchAcctDropdown();
                                    break;
                                // General settings load nothing by key; LoadCoinCount fills the
                                // coin-count boxes from the cashiering setup loaded in
                                // InitialLoad.
                                case "nodeGeneral":
                                    SelectedMode = SetupAppletMode.GeneralSettings;
                                    if (CurrentUser.HasAccess((int)CashieringActionType.GeneralSettings))
                                        res += Page.AddCommand(new CmdSetInternalButtonDisabled("btnEdit", false));
                                    res += this.SwapView("uccDetailInfo", PagePath + "/GeneralSettings/GeneralSettings.ascx");
                                    // Get Coin Info
                                    res += this.LoadCoinCount();
                                    break;
                                case "nodeHardware":
                                    break;
                                // Charge group nodes are named "node" plus their group code. The
                                // "CDR" and "Billing" groups therefore land here, and every other
                                // charge group reaches the default branch.
                                case "nodeCDR":
                                case "nodeBilling":
                                    LoadCharges(ref res, ref compReturn, aSelNode[2]);
                                    break;
                                // The default branch also shows the non-standard tax rate box only
                                // when the loaded charge is taxable.
                                default:
                                    LoadCharges(ref res, ref compReturn, aSelNode[2]);
                                    res += this.SetControlAttribute(GetDecoratedName(IDC_NONSTANDARD_TAX_RATE), "Visible", oChargeSetup.IsTaxable);
                                    break;
                            }
                        }
                        else
                        {
                            res += this.SwapView("uccDetailInfo", PagePath + "/BlankControl.ascx");
                            res += Page.AddCommand(new CmdSetInternalButtonDisabled("btnEdit", true));
                        }
                    }
                }
            }
            return res;
        }
        /// <summary>
        /// Will close the cashiering center if confirmed
        /// </summary>
        /// <returns></returns>
        public Result onCloseRule()
        {
            Result res = Result.Success;
            // Closes the whole view.
            res += this.CloseView();
            return res;
        }

        /// <summary>
        /// Initial load the cashiering center
        /// </summary>
        /// <returns>Result.Success if init load steps pass</returns>
        protected override Result InitialLoad()
        {
            Result res = Result.Success;
            // The base result only decides whether any of this runs; the cashiering setup load
            // below replaces it.
            res = base.InitialLoad();
            if (res.IsSuccess == true)
            {
                if (this.IsEditMode == true)
                {
                    res += Page.AddCommand(new CmdUpdateRecordSuccess());
                    this.IsEditMode = false;
                }

                // Initial mode is set only by InitView(). It loads the cashiering setup record
                // with key 1000, the register groups the user may view and the charge setups, then
                // builds the tree. The mode then drops to None, so the blank detail view is shown.
                if (SelectedMode == SetupAppletMode.Initial)
                {
                    this.oCashieringSetup.CashieringSetupKey = 1000;
                    res = this.oCashieringSetup.LoadByKey();
                    //If cashiering setup is missing, the add cashiering setup record
                    if (res.IsSuccess && this.oCashieringSetup.IsLoaded == false)
                    {
                        // The record added when none was loaded starts with a Locked cash drawer
                        // style.
                        this.oCashieringSetup.CashDrawerStyle = CashDrawerStyle.Locked;
                        res += this.oCashieringSetup.Add();
                    }
                    // The register groups must be loaded before LoadTree runs, because it builds
                    // the register group nodes from that collection.
                    res += LoadRegisterGroupInfo();
                    res += LoadChargeSetupCollectionInfo();
                    SelectedMode = SetupAppletMode.None;
                    res += this.LoadTree();
                }

                // In a modal add instance, the mode is one of the add values set by
                // InitView(object), and the matching add control is swapped in. The register pages
                // and the merchant account page also get their drop-downs filled.
                switch (SelectedMode)
                {
                    case SetupAppletMode.None:
                        res += this.SwapView("uccDetailInfo", PagePath + "/BlankControl.ascx");
                        break;
                    case SetupAppletMode.NewRegisterGroup:
                        res += this.SwapView("uccPageSwap", PagePath + "/RegisterSetup/AddRegisterGroupPage.ascx");
                        res += this.AddMerchAcctDropdown();
                        break;
                    case SetupAppletMode.NewRegister:
                        res += this.SwapView("uccPageSwap", PagePath + "/RegisterSetup/AddCashRegisterPage.ascx");
                        res += this.AddMerchAcctDropdown();
                        break;
                    case SetupAppletMode.NewHardware:
                        // The hardware add page is swapped into "uccPageSetup", not into
                        // "uccPageSwap" as the other add pages are.
                        res += this.SwapView("uccPageSetup", PagePath + "/RegisterSetup/AddRegsterHardware.ascx");
                        break;
                    case SetupAppletMode.NewChargeSetup:
                        res += this.SwapView("uccPageSwap", PagePath + "/ChargeSetup/ChargeSetupAdd.ascx");
                        break;
                    case SetupAppletMode.NewPaymentProcessing:
                        res += this.SwapView("uccPageSwap", PagePath + "/PaymentProcessingSetup/AddPaymentProcessingPage.ascx");
                        break;
                    case SetupAppletMode.NewMerchantAccount:
                        res += this.SwapView("uccPageSwap", PagePath + "/PaymentProcessingSetup/AddMerchantAccountPage.ascx");
                        res += PopulatePaymentGatewayProviderDropDown();
                        break;
                    default:
                        res += this.SwapView("uccDetailInfo", PagePath + "/BlankControl.ascx");
                        break;
                }
            }
            return res;
        }

        #endregion

        #region popups
        /// <summary>
        /// Called when the popup window is opened
        /// </summary>
        /// <returns>Result.Success if popup operations finish properly</returns>
        public Result OnPopupWindowOpen()
        {
            Result res = Result.Success;
            // The element name is the text after the last underscore of the source id, so
            // "grid_ebPaymentFormula" gives "ebPaymentFormula". With no underscore, LastIndexOf
            // returns -1, the increment makes it 0, and the whole id is used.
            int len = VContext.SourceID.LastIndexOf('_');
            string sElemName = VContext.SourceID.Substring(++len);
            switch (sElemName)
            {
                case "ebSearchPage":
                    // Both detail elements open the same wizard with the current charge setup; the
                    // chosen class name comes back to OnPopupClosed.
                    res = res + CallChildApplet("Welririx.Cashiering.ChargeDetailWiz", new EventDelegate(OnPopupClosed), new object[] { oChargeSetup });
                    break;
                case "ebDetailPage":
                    NewComponent("Welririx.Cashiering.CashieringDetailType", CurrentUser);
                    res = res + CallChildApplet("Welririx.Cashiering.ChargeDetailWiz", new EventDelegate(OnPopupClosed), new object[] { oChargeSetup });
                    break;
                case "ebConversionFormula":
                    // All the formula popups return to OnPopupClosed, which hands the result to
                    // setChargeFormula according to the element name.
                    res = res + CallChildApplet("Welririx.Cashiering.FormulaPopUpApplet", new EventDelegate(OnPopupClosed),
                            new object[8]
                            {
                                true, "Welririx.Cashiering.Charge","ConversionFormula",-1,"Formula Popup",0,0,0
                            });
                    break;
                case "ebPaymentFormula":
                    res = res + CallChildApplet("Welririx.Cashiering.FormulaPopUpApplet", new EventDelegate(OnPopupClosed),
                            new object[8]
                            {
                                true, m_sMonChargeSetup,"PerformPaymentFormula",-1,"Formula Popup",0,0,0
                            });
                    break;
                case "ebReversalFormula":
                    res = res + CallChildApplet("Welririx.Cashiering.FormulaPopUpApplet", new EventDelegate(OnPopupClosed),
                            new object[8]
                            {
                                true, m_sMonChargeSetup, "PerformReversalFormula",-1,"Formula Popup",0,0,0
                            });
                    break;
                default:
                    // Any element without a mapping gets a message box that names it, and no popup
                    // opens.
                    res = res + OpenMessageBox(sElemName + " tried to open a Pop up. No page or applet has been associated to it.");
                    break;
            }
            return res;
        }

        /// <summary>
        /// Called when the popup closed
        /// </summary>
        /// <param name="args">Popup applet return arguments</param>
        /// <returns>Result.Success if popup operations finish properly </returns>
        public Result OnPopupClosed(params object[] args)
        {
            Result res = Result.Success;
            string argString = "";

            // Null or empty results are ignored. The element is found from the source id in the
            // same way as in OnPopupWindowOpen.
            if (args != null && (args.Length > 0))
            {
                int nPos = VContext.SourceID.LastIndexOf("_");
                string sElemName = VContext.SourceID.Substring(++nPos);
                switch (sElemName)
                {
                    case "ebSearchPage":
                        // A detail key of 1 is treated as having no detail record yet. A new
                        // CashieringDetailType is created and added first, so the class name is
                        // not written into the key-1 record.
                        if (this.oChargeSetup.SearchDetail.CashieringDetailTypeKey == 1)
                        {
                            this.oChargeSetup.SearchDetail = NewComponent("Welririx.Cashiering.CashieringDetailType", CurrentUser) as ICashieringDetailType;
                            res += this.oChargeSetup.SearchDetail.Add();
                            res += base.SetControlValue(VContext.SourceID, args[0] as string);
                        }

                        if (res.IsSuccess && (args.Length > 0))
                        {
                            this.oChargeSetup.SearchDetail.ClassName = args[0] as string;
                            res += oChargeSetup.SearchDetail.Update();
                        }
                        break;
                    case "ebDetailPage":
                        if (args != null && (args.Length > 0))
                        {
                            // The display detail is handled the same way, except that the control
                            // value is set whether or not a new record was added.
                            if (this.oChargeSetup.DisplayDetail.CashieringDetailTypeKey == 1)
                            {
                                this.oChargeSetup.DisplayDetail = NewComponent("Welririx.Cashiering.CashieringDetailType", CurrentUser) as ICashieringDetailType;
                                res += this.oChargeSetup.DisplayDetail.Add();
                            }
                            if (res.IsSuccess)
                            {
                                this.oChargeSetup.DisplayDetail.ClassName = args[0] as string;
                                res += oChargeSetup.DisplayDetail.Update();
                            }
                            res += base.SetControlValue(VContext.SourceID, args[0] as string);
                        }
                        break;
                    // All three formula elements share setChargeFormula, which picks the property
                    // to set from the source id.
                    case "ebConversionFormula":
                    case "ebPaymentFormula":
                    case "ebReversalFormula":
                        res += setChargeFormula(args, VContext.SourceID);
                        break;
                    default:
                        // Any other popup writes its first returned value into the source control,
                        // unless that value is empty.
                        argString = args[0].ToString();
                        if (argString != string.Empty)
                        {
                            res += base.SetControlValue(VContext.SourceID, argString);
                        }
                        break;
                }
                
            }
            return res;
        }

        public Result OnFormulaPopup()
        {
            Result res = Result.Success;
            // Opens the receipt-number formula chooser; its grid selection comes back to
            // OnFormulaPopupReturn.
            res = res + CallChildApplet("Welririx.Cashiering.ReceiptNumberFormulaApplet", new EventDelegate(OnFormulaPopupReturn),
                    new object[6]{
                        "Welririx.Cashiering.RegisterTransaction","ReceiptFormula","Formula Popup",0,0,0
                    });
            return res;
        }
        public Result OnFormulaPopupReturn(params object[] args)
        {
            Result res = Result.Success;
            int formulaKey = 1;
            if (args != null)
            {
                if (args.Length > 0)
                {
                    // The result is a GridState. formulaKey ends up as the key of the last entry
                    // the Hashtable enumerator yields, which is the chosen row when exactly one
                    // row is selected. With nothing selected it stays 1, and nothing changes.
                    GridState selectedRow = (GridState)args[0];
                    Hashtable selItems = selectedRow.GetSelectedList();
                    IDictionaryEnumerator en = selItems.GetEnumerator();
                    while (en.MoveNext())
                    {
                        formulaKey = Converter.CastToInt(en.Key);
                    }
                    // Only keys above 1 are applied to the setup's receipt formula and loaded; 1
                    // is the empty value.
                    if (formulaKey > 1)
                    {
                        oCashieringSetup.ReceiptFormulaKey.HandlerKey = formulaKey;
                        oCashieringSetup.ReceiptFormulaKey.LoadByKey();
                    }
                }
            }
            return res;
        }
        #endregion

        #region trTree
        /// <summary>
        ///  Populates the nodes in the Cashiering Setup Tree
        /// </summary>
        /// <returns></returns>
        private Result LoadTree()
        {
            // Private variables
            Result res = Result.Success;
            string nodeGroup = "";
            string nodeID = "";
            TreeMenuFactory menuFactory = new TreeMenuFactory();
            MenuCommandCollection collection = new MenuCommandCollection();
            Tree tree = FindControl("trCashieringSetup") as Tree;
            TreeNodeWeb nodeWeb = null;
            TreeNodeWeb nodeWeb2 = null;
            TreeNodeWeb nodeWeb3 = null;
            Hashtable hashtable = new Hashtable();

            #region Cashiering Register Group

            // Register groups reach the client as CmdAddTreeNode commands under
            // "nodeRegisterGroups_0_0". Payment processing records and charges, further down, are
            // added straight to the server-side tree nodes.
            foreach (IRegisterGroupSetup regGroup in oRegisterGroupCollection)
            {
                nodeGroup = "nodeRegisterGroups";
                // A group node id is "nodeRegisterGroups_0_" followed by the group key, such as
                // "nodeRegisterGroups_0_4". Its context menu comes from the menu factory for that
                // node type and the current user.
                nodeID = nodeGroup + "_0_" + regGroup.RegisterGroupSetupKey;
                nodeWeb3 = new TreeNodeWeb(nodeID, regGroup.RegisterGroup);
                collection = menuFactory.createMenu(nodeGroup, CurrentUser);
                foreach (MenuCommand command in collection)
                {
                    nodeWeb3.ContextMenu.Add(command);
                }
                nodeWeb3.IsInitiallyExpanded = false;
                nodeWeb3.IconUrl = "folder";

                // This loop variable hides the oCashRegister property, so building the tree does
                // not touch the cached register.
                foreach (ICashRegister oCashRegister in regGroup.CashRegisters)
                {
                    // A register id keeps its group key in the middle, as in "nodeRegister_4_17",
                    // so onSelectNode and the delete handler take the register key from the last
                    // part.
                    nodeGroup = "nodeRegister_" + regGroup.RegisterGroupSetupKey + "_" + oCashRegister.CashRegisterKey;
                    nodeWeb = new TreeNodeWeb(nodeGroup, oCashRegister.RegisterID);
                    collection = menuFactory.createMenu("nodeRegister", CurrentUser);
                    foreach (MenuCommand command2 in collection)
                    {
                        nodeWeb.ContextMenu.Add(command2);
                    }
                    nodeWeb.IsInitiallyExpanded = false;
                    nodeWeb.MightHaveChildren = false;
                    nodeWeb.IconUrl = "page";
                    nodeWeb3.Children.Add(nodeWeb);
                }
                res += AddNode("nodeRegisterGroups_0_0", nodeWeb3);
            }
            // The register groups folder is collapsed once its children have been added.
            res += Page.AddCommand(new CmdTreeCollapseNode("trCashieringSetup", "nodeRegisterGroups_0_0"));

            #endregion

            #region Payment Processing and Merchant Account
            // Refresh the components and the Tree
            res += this.oPaymentProcessingCollection.Load();

            // The payment processing folder is taken by position, as child 3 of the tree root.
            // This relies on the order of the root nodes defined on the page, as does child 2,
            // which is used for charges below.
            nodeWeb2 = tree.RootNode.Children[3];

            #region Loop thru each Payment Processing record
            foreach (IPaymentProcessing oPaymentProc in oPaymentProcessingCollection)
            {
                nodeGroup = "nodePaymentProcessing";
                nodeID = nodeGroup + "_0_" + oPaymentProc.PaymentProcessingKey;
                nodeWeb3 = new TreeNodeWeb(nodeID, oPaymentProc.Name);

                collection = menuFactory.createMenu(nodeGroup, CurrentUser);
                foreach (MenuCommand command2 in collection)
                {
                    nodeWeb3.ContextMenu.Add(command2);
                }
                nodeWeb3.IsInitiallyExpanded = false;
                nodeWeb3.IconUrl = "page";

                // This loop variable hides the oMerchantAccount property. Only accounts whose own
                // PaymentProcessingKey equals this record's key are placed under it, with ids such
                // as "nodeMerchantAccount_7_12".
                foreach (IMerchantAccount oMerchantAccount in oPaymentProc.MerchantAccountToPayProc)
                {
                    if (oMerchantAccount.PaymentProcessing.PaymentProcessingKey == oPaymentProc.PaymentProcessingKey)
                    {
                        nodeGroup = "nodeMerchantAccount_" + oPaymentProc.PaymentProcessingKey + "_" + oMerchantAccount.MerchantAccountKey;
                        nodeWeb = new TreeNodeWeb(nodeGroup, oMerchantAccount.AccountName);

                        collection = menuFactory.createMenu("nodeMerchantAccount", CurrentUser);
                        foreach (MenuCommand command2 in collection)
                        {
                            nodeWeb.ContextMenu.Add(command2);
                        }
                        nodeWeb.MightHaveChildren = false;
                        nodeWeb.IconUrl = "page";
                        nodeWeb3.Children.Add(nodeWeb);
                    }
                }
                res += AddNode(nodeWeb2, nodeWeb3);
            }
            #endregion
            #endregion

            #region Charges
            // Refresh the components and the Tree
            res += this.oChargeSetupCollection.Load();
            // Both collections are reloaded first, because BuildChargesNode groups the setups
            // under their charge group codes.
            res += this.oChargeGroupCollection.Load();
            
            nodeWeb2 = tree.RootNode.Children[2];
            // The ref arguments are scratch variables that BuildChargesNode overwrites; nothing
            // here reads them afterwards.
            res += BuildChargesNode(ref nodeGroup, ref nodeID, menuFactory, ref collection,nodeWeb2, ref nodeWeb, ref nodeWeb3, hashtable);

            #endregion                 

            return res;
        }

        /// <summary>
        /// Adds a Treenode to its parent tree node with values based on code variables set.
        /// </summary>
        /// <param name="parentNode">Parent node to add to</param>
        /// <param name="subnode">Node coming from childs</param>
        /// <returns>Returns Result.Success passing</returns>
        private Result AddNode(TreeNodeWeb parentNode, TreeNodeWeb subnode)
        {
            // Adds the child directly to a server-side node object; this overload is used while
            // the tree is being built.
            Result res = Result.Success;
            parentNode.Children.Add(subnode);
            return res;
        }

        /// <summary>
        /// Adds a Treenode to its parent tree node with values based on code variables set.
        /// </summary>
        /// <param name="parentNodeID">Parent node ID to add to</param>
        /// <param name="subnode">Node coming from childs</param>
        /// <returns>Returns Result.Success passing</returns>
        private Result AddNode(string parentNodeID, TreeNodeWeb subnode)
        {
            // Queues a client command that inserts the node under the node with this id in the
            // rendered tree.
            Result res = Result.Success;
            res += Page.AddCommand(new CmdAddTreeNode("trCashieringSetup", parentNodeID, subnode));
            return res;
        }
        /// <summary>
        ///  Deletes a Treenode with values based on code variables set.
        /// </summary>
        /// <param name="nodeID">Node ID to delete</param>
        /// <returns>Returns Result.Success passing</returns>
        private Result DeleteNode(string nodeID)
        {
            Result res = Result.Success;
            return res;
        }
        private void SetPrefix(string ctlValue)
        {
            // Keeps everything up to and including the last underscore, so "grid_ebName" gives
            // "grid_". With no underscore, i is -1 and an empty prefix is stored; an empty input
            // leaves Prefix unchanged.
            int i = ctlValue.LastIndexOf('_');

            if (i < ctlValue.Length && ctlValue.Length > 0)
            {
                Prefix = ctlValue.Substring(0, i + 1);
            }
        }

        private bool FindNodeWebGroup(TreeNode aTreeNode, string group)
        {
            // Compares the node's display text, not its id, with the given group name.
            if (aTreeNode.Text == group)
                return true;

            return false;
        }
        #endregion

        #region Charges

        private bool IsInternalCharge(string sSelectedCharge, out string sDescription)
        {
            bool bFound = false;
            XmlDocument xmlDoc = new XmlDocument();
            // XmlResolver is set to null, so loading the document does not resolve external
            // entities or DTDs.
            xmlDoc.XmlResolver = null;
            // The XML of available charges is read from applet state under "AvailableChargesXml";
            // this method only reads it.
            xmlDoc.LoadXml((string)GetStateValue("AvailableChargesXml"));
            sDescription = null;
            XmlNodeReader reader = new XmlNodeReader(xmlDoc);
            while (reader.Read())
            {
                reader.MoveToContent();
                // The first node marked Available="Y" whose Type equals the selected charge
                // decides the result, and its Description is returned through the out parameter.
                // When nothing matches, the description stays null.
                if ((reader.GetAttribute("Available") != null) && (reader.GetAttribute("Available") == "Y"))
                {
                    if (reader.GetAttribute("Type") == sSelectedCharge)
                    {
                        bFound = true;
                        sDescription = reader.GetAttribute("Description");
                        break;
                    }
                }
            }
            return bFound;
        }

        public Result onAddNewChargeSetup()
        {
            Result res = Result.Success;
            // A fresh charge setup replaces the cached one in this instance; the CompList entry is
            // left as it was.
            this.oChargeSetup = NewComponent(m_sMonChargeSetup, this.CurrentUser) as IChargeSetup;

            TreeSelectionState oSelectionNodes = GetControlValue("trCashieringSetup") as TreeSelectionState;
            string[] aSelNode;
            if ((oSelectionNodes.ActionNodeId != null) && (oSelectionNodes.ActionNodeId != string.Empty))
            {
                // Unlike the other add handlers, this one stores only the node type part of the
                // action node id as SelectedNodeID.
                aSelNode = oSelectionNodes.ActionNodeId.Split("_".ToCharArray());
                SelectedNodeID = aSelNode[0];
                SelectedMode = SetupAppletMode.NewChargeSetup;
                SelectedKey = aSelNode[2];
            }
            Hashtable htParams = new Hashtable();
            htParams.Add("SelectedMode", SelectedMode);
            // Opens this applet again as a modal add window in NewChargeSetup mode, and
            // onAfterAddCharge rebuilds the charge nodes when it closes. If ActionNodeId is empty,
            // the mode already stored is passed on.
            res += this.CallChildApplet("Welririx.Cashiering.CashieringSetupApplet",
                new EventDelegate(onAfterAddCharge), htParams);
            return res;
        }

        public Result onExternalChargeSave()
        {
            Result res = Result.Success;
            // Uses the same budget number rule as the update path: an empty code clears the
            // number, otherwise it is loaded before Add.
            if (oChargeSetup.BudgetNumber.Code != string.Empty)
                res += oChargeSetup.BudgetNumber.Load();
            else
                res += oChargeSetup.BudgetNumber.Clear();
            res += oChargeSetup.Add();
            // The new charge setup is handed back to the parent through CloseModalView.
            res += this.CloseModalView(true, oChargeSetup);
            return res;
        }

        public Result onAfterAddCharge(params object[] args)
        {
            Result res = Result.Success;

            string nodeGroup = "";
            string nodeID = "";
            TreeMenuFactory menuFactory = new TreeMenuFactory();
            MenuCommandCollection collection = new MenuCommandCollection();
            Tree tree = FindControl("trCashieringSetup") as Tree;
            // Builds a replacement "Charge Setups" node from freshly loaded groups and setups and
            // swaps it in for the client node "nodeChargeSetups_0_0", so new charges appear under
            // their group. The returned arguments are not read.
            TreeNodeWeb nodeWeb = new TreeNodeWeb("nodeChargeSetups_0_0", "Charge Setups");
            TreeNodeWeb nodeWeb2 = new TreeNodeWeb();
            TreeNodeWeb nodeWeb3 = new TreeNodeWeb();
            Hashtable hashtable = new Hashtable();

            res += this.oChargeSetupCollection.Load();
            res += this.oChargeGroupCollection.Load();
            nodeWeb.IconUrl = "none";
            nodeWeb.IsInitiallyExpanded = true;

            res += BuildChargesNode(ref nodeGroup, ref nodeID, menuFactory, ref collection, 
                nodeWeb, ref nodeWeb2, ref nodeWeb3, hashtable);
            res += Page.AddCommand(new CmdTreeReplaceNode(GetDecoratedName("trCashieringSetup"), "nodeChargeSetups_0_0", nodeWeb));

            if (res.IsSuccess)
                res = Page.AddCommand(new CmdUpdateRecordSuccess());
            return res;
        }

        public Result onDeleteChargeSetup()
        {
            Result res = Result.Success;
            TreeSelectionState oSelectionNodes = GetControlValue("trCashieringSetup") as TreeSelectionState;
            if ((oSelectionNodes.ActionNodeId != null) && (oSelectionNodes.ActionNodeId != string.Empty))
            {
                // The last part of a charge node id is the charge type.
                // "nodeBilling_0_Billing.Donation", for example, gives "Billing.Donation", which
                // LoadByID uses to find the record.
                string[] aSelNode = oSelectionNodes.ActionNodeId.Split("_".ToCharArray());
                string sRemoveNodeId = oSelectionNodes.ActionNodeId;
                string sChargeType = aSelNode[2];

                oChargeSetup.ChargeType = sChargeType;
                res += this.oChargeSetup.LoadByID();
                res += oChargeSetup.Delete();

                if (res.IsSuccess)
                {
                    res += UpdateUIAfterDelete(sRemoveNodeId);
                }
                else
                {
                    // Any failure in the load or the delete is reported as the setup being in use.
                    // The result becomes that of the message box, so the rule itself does not
                    // fail.
                    res = OpenMessageBox("Charge setup cannot be deleted because it is in use.");
                }
            }
            return res;
        }

        public Result onDeleteChargeGroup()
        {
            Result res = Result.Success;
            TreeSelectionState sltNodes = GetControlValue("trCashieringSetup") as TreeSelectionState;
            if (sltNodes.ActionNodeId != null && sltNodes.ActionNodeId != string.Empty)
            {
                var nodeInfo = sltNodes.ActionNodeId.Split('_');
                string nodeId = sltNodes.ActionNodeId;
                string chargeType = nodeInfo[2];

                // For example, "nodeCDR_0_0" splits into "nodeCDR", and dropping its first four
                // characters gives the group code "CDR".
                oChargeGroup.Code = nodeInfo[0].Substring(4); //node Id starts with "node" + groupCode 
                res += oChargeGroup.LoadByID();

                // The group's setups are deleted first, one by one. The group is deleted only when
                // every one of those deletes succeeded, and the tree node is removed only after
                // the group itself is gone.
                if (res.IsSuccess && oChargeGroup.CanDeleteChargeGroup())
                {
                    //make a copy because the chargeSetups get reset after the first Delete()
                    List<string> chargeSetupTypes = new List<string>();
                    foreach (IChargeSetup cs in oChargeGroup.ChargeSetups)
                    {
                        chargeSetupTypes.Add(cs.ChargeType);
                    }

                    foreach (string chargeSetupType in chargeSetupTypes)
                    {
                        oChargeSetup.ChargeType = chargeSetupType;
                        res += oChargeSetup.LoadByID();
                        if (res.IsSuccess)
                        {
                            res += oChargeSetup.Delete();
                        }
                    }

                    if (res.IsSuccess)
                        res += oChargeGroup.Delete();
                    if (res.IsSuccess)
                        res += UpdateUIAfterDelete(nodeId);
                }
                else
                {
                    OpenMessageBox("Charge group cannot be deleted because it is in use.");
                }
            }
            return res;
        }

        public Result OnEscrowDepositSelect()
        {
            Result res = Result.Success;
            bool enabled = true;

            // Reads the charge setup straight from CompList, so a setup assigned only through the
            // oChargeSetup setter is not the one checked here.
            IChargeSetup chargeSetup = (IChargeSetup)this.CompList.GetByID(m_sChargeSetup);

            // An escrow deposit can be neither sold by quantity nor taxable. Both flags are
            // cleared and their check boxes disabled; in every other case both boxes are enabled
            // again.
            if ((chargeSetup != null) && (chargeSetup.IsEscrowDeposit))
            {
                enabled = false;
                chargeSetup.IsSoldByQuantity = false;
                chargeSetup.IsTaxable = false;
            }
            res += this.EnableControl(IDC_CHARGE_BY_QUANTITY, enabled);
            res += this.EnableControl(IDC_TAXABLE, enabled);
            if (res.IsSuccess == true)
                res += this.OnTaxableSelect();
            return res;
        }
        /// <summary>
        /// called when then charge setup is marked as taxable
        /// </summary>
        /// <returns>Result.Success when page op finishes sucesfully</returns>
        public Result OnTaxableSelect()
        {
            Result res = Result.Success;

            // Shows the non-standard tax rate box exactly when the CompList charge setup is
            // taxable; when no setup is registered, nothing changes.
            IChargeSetup chargeSetup = (IChargeSetup)this.CompList.GetByID(m_sChargeSetup);
            if (chargeSetup != null)
            {
                res += this.SetControlAttribute(GetDecoratedName(IDC_NONSTANDARD_TAX_RATE), "Visible", chargeSetup.IsTaxable);
            }
            return res;
        }

        public Result ChargeConversion(ICharge oCharge)
        {
            Result res = Result.Success;
            return res;
        }

        public Result PerformPayment(int chargeKey, IRegisterTransaction regTran)
        {
            Result res = Result.Success;
            return res;
        }

        public Result PerformReversal(int chargeKey, IRegisterTransaction regTran)
        {
            Result res = Result.Success;
            return res;
        }

        /// <summary>
        /// Adds a new Charge setup after ok is pressed
        /// </summary>
        /// <returns>Result.Success, if add operation succeeds</returns>
        public Result FinishRule()
        {
            Result res = Result.Success;
            string sErrorMsg = null;
            string sDescription = null;
            string sSelectedCharge = (string)GetControlValue("ddbCharges");

            // Invalid controls end the rule with Success, which leaves the page open for
            // correction.
            if (ValidatePageControls() == false)
                return res;

            IChargeSetup chargeSetup = (IChargeSetup)this.CompList.GetByID(m_sChargeSetup);
            if ((chargeSetup != null) && (res.IsSuccess == true))
            {
                // A TenderAllowed of 0 is accepted only for charges listed as available in the
                // internal charges XML. Any other charge must have a tender set, and the rule
                // stops after the message.
                if (chargeSetup.TenderAllowed == 0 && !IsInternalCharge(sSelectedCharge, out sDescription))
                {
                    sErrorMsg = "Set up Allowed Tender.";
                    res = res + OpenMessageBox(sErrorMsg);
                    return res;
                }

                // After AddChargeSetup succeeds, the user is told, then the setup is cleared and
                // the form reset for the next entry. Each of these steps runs only when the one
                // before it succeeded.
                res = res + chargeSetup.AddChargeSetup();
                if (res.IsSuccess == true)
                {
                    sErrorMsg = "Charge Successfully Added.";
                    res = res + OpenMessageBox(sErrorMsg);

                    if (res.IsSuccess)
                    {
                        res = res + chargeSetup.Clear();
                        if (res.IsSuccess == true)
                        {
                            res = res + ResetChargeSetup();
                        }
                    }
                }
            }
            return res;
        }
        /// <summary>
        /// Resets the charge setup object and the tax rate UI elements
        /// </summary>
        /// <returns>Result.Success, if cleanup operation succeeds</returns>
	    public Result ResetChargeSetup()
        {	
            Result res = Result.Success;
            // Passes the charge setup moniker and its id to CompList.Add. It then hides the tax
            // rate box and enables the quantity and taxable boxes again, which an escrow choice
            // may have disabled.
            this.CompList.Add(m_sMonChargeSetup, m_sChargeSetup);
            
            res += this.SetControlAttribute(IDC_NONSTANDARD_TAX_RATE, "Visible", false);
	        res += this.EnableControl(IDC_CHARGE_BY_QUANTITY, true);
	        res += this.EnableControl(IDC_TAXABLE, true);
            return res;
        }

        private Result LoadChargeSetupCollectionInfo()
        {
            Result res = Result.Success;
            // Loads the charge setup collection during InitialLoad; LoadTree and onAfterAddCharge
            // load it again before they build nodes.
            res += this.oChargeSetupCollection.Load();
            return res;
        }

        #endregion
        #region Charge Setup Other Fields
        /// <summary>
        /// set avlues for each formula field
        /// </summary>
        /// <param name="val"></param>
        /// <param name="controlSource"></param>
        /// <returns></returns>
        private Result setChargeFormula(object[] val, string controlSource)
        {
            Result res = Result.Success;
            // Only a popup result whose first element is a GridState with a selected key is
            // accepted.
            if (val != null && val.Length > 0 && val[0] is GridState)
            {
                GridState gs = val[0] as GridState;
                if (gs != null && gs.SelectedKey != null)
                {
                    // The selected key must parse as an int, otherwise int.Parse throws. Keys of 1
                    // or less load no handler.
                    int handlerKey = int.Parse(gs.SelectedKey.ToString());
                    if (handlerKey > 1)
                    {
                        IEventHandler ieh = NewComponent("Welririx.Core.EventHandler", CurrentUser) as IEventHandler;
                        if (ieh != null)
                        {
                            ieh.HandlerKey = handlerKey;

                            res += ieh.LoadByKey();
                            // The target property is chosen by a substring of the source id,
                            // checked in this order. A source containing "ConversionFormula" sets
                            // ConversionFormula, one containing "PaymentFormula" sets
                            // PaymentFormula, and one containing "ebReversalFormula" sets
                            // ReversalFormula.
                            if (controlSource.Contains("ConversionFormula"))
                            {
                                oChargeSetup.ConversionFormula = ieh;
                            }
                            else if (controlSource.Contains("PaymentFormula"))
                            {
                                oChargeSetup.PaymentFormula = ieh;
                            }
                            else if (controlSource.Contains("ebReversalFormula"))
                            {
                                oChargeSetup.ReversalFormula = ieh;
                            }
                        }
                    }

                    // Whatever key was chosen, the control shows the "dispName" cell of the first
                    // selected row, and the result of that call is returned.
                    if (controlSource != null)
                        return SetControlValue(controlSource, gs.SelectedRows[0].Cells["dispName"].Value.ToString());
                }
            }

            return Result.Success;
        }
        #endregion
        #region build charges node

        private void LoadCharges(ref Result res, ref Welririx.Core.Business.IComponent comp, string p)
        {
            // Shared by the charge branches of onSelectNode. p is the charge type taken from the
            // node id, and res is added to in place for the caller.
            SelectedMode = SetupAppletMode.UpdateChargeSetup;
            oChargeSetup.ChargeType = p;
            res = res + this.oChargeSetup.LoadByKey();
            if (CurrentUser.HasAccess((int)CashieringActionType.ChargeSetup))
                res = res + Page.AddCommand(new CmdSetInternalButtonDisabled("btnEdit", false));

            // Charge types containing "CDR.", "Billing." or "Escrow" use the internal viewer; all
            // others use the external one. "Billing.Donation", for example, opens the internal
            // viewer.
            if (!oChargeSetup.ChargeType.Contains("CDR.") && !oChargeSetup.ChargeType.Contains("Billing.") && !oChargeSetup.ChargeType.Contains("Escrow"))
                res = res + this.SwapView("uccDetailInfo", PagePath + "/ChargeSetup/ExChargeSetupInfoViewer.ascx");
            else
                res = res + this.SwapView("uccDetailInfo", PagePath + "/ChargeSetup/InternalChargeSetupInfoViewer.ascx");
        }

        private Result BuildChargesNode( ref string nodeGroup, ref string nodeID,
            TreeMenuFactory menuFactory, ref MenuCommandCollection menuCommands,
            TreeNodeWeb pNodeWeb, ref TreeNodeWeb qNodeWeb, ref TreeNodeWeb aNodeWeb,
            Hashtable ht)
        {
            Result res = Result.Success;
            // Does nothing when the parent node is null. For each charge group it adds a node
            // "node<Code>_0_0" whose context menu depends on the code, then adds a child for each
            // setup of that group. The loop variables hide the oChargeGroup and oChargeSetup
            // properties.
            if (pNodeWeb != null && res.IsSuccess)
            {
                foreach (IChargeGroup oChargeGroup in oChargeGroupCollection)
                {
                    nodeGroup = oChargeGroup.Code;
                    nodeID = "node" + nodeGroup + "_0_" + "0";
                    qNodeWeb = new TreeNodeWeb(nodeID, nodeGroup);
                    // The Billing and CDR groups get their own menus; every other group gets the
                    // external charges menu.
                    if (nodeGroup == "Billing")
                    {
                        qNodeWeb.IconUrl = @"none";
                        menuCommands = menuFactory.createMenu("nodeBillCharges", CurrentUser);

                    }
                    else if (nodeGroup == "CDR")
                    {
                        qNodeWeb.IconUrl = @"none";
                        menuCommands = menuFactory.createMenu("nodeCDRCharges", CurrentUser);
                    }
                    else
                    {
                        qNodeWeb.IconUrl = @"none";
                        menuCommands = menuFactory.createMenu("nodeExternalCharges", CurrentUser);
                    }
                    foreach (MenuCommand menuCommand in menuCommands)
                    {
                        qNodeWeb.ContextMenu.Add(menuCommand);
                    }


                    // Every setup is tested against every group, so each setup appears under the
                    // group whose code matches its ChargeGroup.Code.
                    foreach (IChargeSetup oChargeSetup in oChargeSetupCollection)
                    {
                        if (nodeGroup == oChargeSetup.ChargeGroup.Code)
                        {
                            // A setup node id ends with the charge type, as in
                            // "nodeBilling_0_Billing.Donation". Only setups outside Billing and
                            // CDR get a context menu, the external charge menu.
                            nodeID = "node" + nodeGroup + "_0_" + oChargeSetup.ChargeType;
                            aNodeWeb = new TreeNodeWeb(nodeID, oChargeSetup.ChargeType);
                            aNodeWeb.MightHaveChildren = false;
                            if (nodeGroup == "Billing")
                            {
                                aNodeWeb.IconUrl = @"none";
                            }
                            else if (nodeGroup == "CDR")
                            {
                                aNodeWeb.IconUrl = @"none";
                            }
                            else
                            {
                                aNodeWeb.IconUrl = @"none";
                                menuCommands = menuFactory.createMenu("nodeExternalCharge", CurrentUser);
                                foreach (MenuCommand menuCommand in menuCommands)
                                {
                                    aNodeWeb.ContextMenu.Add(menuCommand);
                                }
                            }
                            res = res + AddNode(qNodeWeb, aNodeWeb);

                        }
                    }

                    if (res.IsSuccess)
                        qNodeWeb.IsInitiallyExpanded = false;

                    res = res + AddNode(pNodeWeb, qNodeWeb);
                }
                // Last, the parent folder itself gets the charge setups menu.
                menuCommands = menuFactory.createMenu("nodeChargeSetups", CurrentUser);
                foreach (MenuCommand menuCommand in menuCommands)
                {
                    pNodeWeb.ContextMenu.Add(menuCommand);
                }
            }
            return res;
        }
        #endregion
        #region Cashiering Rights

        /// <summary>
        /// Create and delete both test the same numeric access right. Update tests the
        /// RegisterHardware right, and view tests the cashiering center view right.
        /// </summary>
        public bool HaveCreateAccess { get { return CurrentUser.HasAccess(9464); } }
        public bool HaveDeleteAccess { get { return CurrentUser.HasAccess(9464); } }
        public bool HaveUpdateAccess { get { return CurrentUser.HasAccess((int)CashieringActionType.RegisterHardware); } }
        public bool HaveViewAccess { get { return CurrentUser.HasAccess((int)CashieringActionType.CashieringCenterView); } }
        #endregion

        #region Payment Processing Setup
        /// <summary>
        /// Adds payment processing setup
        /// </summary>
        /// <returns></returns>
        public Result onAddPaymentProcessing()
        {
            Result res = Result.Success;
            // Clears the cached payment processing record, then opens this applet in
            // NewPaymentProcessing mode; onAfterAddPaymentProcessing adds the tree node when it
            // closes.
            res += this.oPaymentProcessing.Clear();
            
            TreeSelectionState oSelectionNodes = GetControlValue("trCashieringSetup") as TreeSelectionState;
            string[] aSelNode;
            if ((oSelectionNodes.ActionNodeId != null) && (oSelectionNodes.ActionNodeId != string.Empty))
            {
                aSelNode = oSelectionNodes.ActionNodeId.Split("_".ToCharArray());
                SelectedNodeID = oSelectionNodes.ActionNodeId;
                SelectedMode = SetupAppletMode.NewPaymentProcessing;
                SelectedKey = aSelNode[2];
            }
            Hashtable htParams = new Hashtable();
            htParams.Add("SelectedMode", SelectedMode);
            res += this.CallChildApplet("Welririx.Cashiering.CashieringSetupApplet",
                new EventDelegate(onAfterAddPaymentProcessing), htParams);
            return res;
        }

        public Result onPaymentProcessingSave()
        {
            Result res = Result.Success;

            // Adds the record and hands it back to the parent through CloseModalView.
            res += this.oPaymentProcessing.Add();
            res += this.CloseModalView(true, oPaymentProcessing);
            return res;
        }
        public Result onAfterAddPaymentProcessing(params object[] args)
        {
            Result res = Result.Success;
            if (args != null && args.Length > 0)
            {
                // The returned record supplies the new key. The cached record is reloaded by that
                // key, and a node "nodePaymentProcessing_0_<key>" is added under the folder
                // "nodePaymentProcessing_0_0"; key 7, for example, gives
                // "nodePaymentProcessing_0_7".
                res += this.oPaymentProcessingCollection.Load();

                IPaymentProcessing temp = args[0] as IPaymentProcessing ;

                oPaymentProcessing.PaymentProcessingKey = temp.PaymentProcessingKey ;
                res += oPaymentProcessing.LoadByKey();

                string parentID = "nodePaymentProcessing_0_0";
                string nodeID = "nodePaymentProcessing_0_" + oPaymentProcessing.PaymentProcessingKey.ToString();

                string trDisplay = temp.Name ;
                string menuType = "nodePaymentProcessing";
                bool bMightHaveChildren = true;
                string iconURL = "page";
                res += UpdateUIAfterAdd(parentID, nodeID, trDisplay, menuType, bMightHaveChildren, iconURL);
            }
            return res;
        }
        
        /// <summary>
        /// Deletes a payment server
        /// </summary>
        /// <returns></returns>
        public Result onDeletePaymentServer()
        {
            Result res = Result.Success;
            TreeSelectionState sltNodes = GetControlValue("trCashieringSetup") as TreeSelectionState;
            if ((sltNodes.ActionNodeId != null) && (sltNodes.ActionNodeId != string.Empty))
            {
                // The last part of the node id is the payment processing key. A separate component
                // is loaded and deleted, so the cached record is left alone.
                string[] aSelNode = sltNodes.ActionNodeId.Split("_".ToCharArray());
                string sRemoveNodeId = sltNodes.ActionNodeId;
                string sGroupCode = aSelNode[2];

                IPaymentProcessing oPaymentProcessing = Core.ServerApplication.NewComponent(m_sPaymentProcessingMoniker, this.CurrentUser) as IPaymentProcessing;
                oPaymentProcessing.PaymentProcessingKey = System.Convert.ToInt32(sGroupCode);
                res += oPaymentProcessing.LoadByKey();
                // The record is deleted only when the load succeeded and CanDeletePaymentServer
                // allows it; otherwise the in-use message is shown.
                if (res.IsSuccess && oPaymentProcessing.CanDeletePaymentServer())
                {
                    if (res.IsSuccess)
                    {
                        res += oPaymentProcessing.Delete();
                        res += UpdateUIAfterDelete(sRemoveNodeId);
                    }
                }
                else
                {
                    OpenMessageBox("Processing server cannot be deleted because it is in use.");
                }
            }
            return res;
        }

        #endregion
        #region Merchant Setup

        public Result onAddMerchantAccount()
        {
            Result res = Result.Success;
            // Works like the other add handlers, but also passes the selected key as an int,
            // because the child must load the parent payment processing record. int.Parse throws
            // if SelectedKey is not a number.
            res += this.oMerchantAccount.Clear();

            TreeSelectionState oSelectionNodes = GetControlValue("trCashieringSetup") as TreeSelectionState;
            string[] aSelNode;
            if ((oSelectionNodes.ActionNodeId != null) && (oSelectionNodes.ActionNodeId != string.Empty))
            {
                aSelNode = oSelectionNodes.ActionNodeId.Split("_".ToCharArray());
                SelectedNodeID = oSelectionNodes.ActionNodeId;
                SelectedMode = SetupAppletMode.NewMerchantAccount;
                SelectedKey = aSelNode[2];
            }
            Hashtable htParams = new Hashtable();
            htParams.Add("SelectedMode", SelectedMode);
            htParams.Add("SelectedKey", int.Parse(SelectedKey));
            res += this.CallChildApplet("Welririx.Cashiering.CashieringSetupApplet",
                new EventDelegate(onAfterAddMerchantAccount), htParams);
            return res;
        }

        public Result onMerchantAccountSave()
        {
            Result res = Result.Success;
            // The new account is linked to the payment processing record loaded in
            // InitView(object). As in the update path, blank formulas get handler key 1 and debit
            // is cleared.
            this.oMerchantAccount.PaymentProcessing = this.oPaymentProcessing;
            if (oMerchantAccount.AuthorizePaymentFormula.HandlerDisplayName.Trim() == string.Empty)
                oMerchantAccount.AuthorizePaymentFormula.HandlerKey = 1;

            if (oMerchantAccount.ReversePaymentFormula.HandlerDisplayName.Trim() == string.Empty)
                oMerchantAccount.ReversePaymentFormula.HandlerKey = 1;

            oMerchantAccount.IsDebit = false;
            res += this.oMerchantAccount.Add();
            // The modal window closes only on success, so a failed add keeps the form open.
            if (res.IsSuccess)
                res += this.CloseModalView(true, oMerchantAccount);
            return res;
        }

        public Result onAfterAddMerchantAccount(params object[] args)
        {
            Result res = Result.Success;
            if (args != null && args.Length > 0)
            {
                // Loads the returned account by key and uses its payment processing key to find
                // the parent: account 12 under processing record 7 becomes node
                // "nodeMerchantAccount_7_12" under "nodePaymentProcessing_0_7".
                res += this.oPaymentProcessingCollection.Load();

                IMerchantAccount temp = args[0] as IMerchantAccount;

                oMerchantAccount.MerchantAccountKey = temp.MerchantAccountKey;
                res += temp.LoadByKey();


                string parentID = "nodePaymentProcessing_0_" + temp.PaymentProcessing.PaymentProcessingKey.ToString();
                string nodeID = "nodeMerchantAccount_" + temp.PaymentProcessing.PaymentProcessingKey.ToString() + "_" + temp.MerchantAccountKey.ToString();
                string trDisplay = temp.AccountName;
                string menuType = "nodeMerchantAccount";
                bool bMightHaveChildren = false;
                string iconURL = "page";
                res += UpdateUIAfterAdd(parentID, nodeID, trDisplay, menuType, bMightHaveChildren, iconURL);
            }
            return res;
        }
        /// <summary>
        /// Updates UI after add
        /// </summary>
        /// <param name="parentID"></param>
        /// <param name="nodeID"></param>
        /// <param name="trDisplay"></param>
        /// <param name="menuType"></param>
        /// <param name="bMightHaveChildren"></param>
        /// <param name="iconURL"></param>
        /// <returns></returns>
        private Result UpdateUIAfterAdd(string parentID, string nodeID, string trDisplay, string menuType, bool bMightHaveChildren, string iconURL)
        {
            Result res = Result.Success;
            // Builds a node with the menu for its type, adds it under parentID and selects it.
            // CmdUpdateRecordSuccess is then sent, and its result replaces any earlier result.
            TreeNodeWeb nodeWeb = new TreeNodeWeb(nodeID, trDisplay);
            TreeMenuFactory oFactory = new TreeMenuFactory();
            MenuCommandCollection oCommands = new MenuCommandCollection();

            oCommands = oFactory.createMenu(menuType, CurrentUser);
            foreach (MenuCommand menuCommand in oCommands)
            {
                nodeWeb.ContextMenu.Add(menuCommand);
            }
            nodeWeb.MightHaveChildren = bMightHaveChildren;
            nodeWeb.IconUrl = iconURL;

            res += Page.AddCommand(new CmdAddTreeNode("trCashieringSetup", parentID, nodeWeb));
            res += Page.AddCommand(new CmdTreeSelectNode("trCashieringSetup", nodeID));
            if (res.IsSuccess)
                res = Page.AddCommand(new CmdUpdateRecordSuccess());

            // The rendered script queues an onSelectNode event on the tree, so the detail pane
            // loads the new node.
            res += Page.AddCommand(new CmdRenderScript("queueEvent(\"onSelectNode\", \"trCashieringSetup\", null, null, false)"));
            return res;
        }
        /// <summary>
        /// Updates the UI after delete
        /// </summary>
        /// <param name="sRemoveNodeId"></param>
        /// <returns></returns>
        private Result UpdateUIAfterDelete(string sRemoveNodeId)
        {
            Result res = Result.Success;
            // The node is always removed from the client tree. When it was the selected node, the
            // detail pane is blanked and Edit disabled, so the deleted record does not stay on
            // screen.
            res += Page.AddCommand(new CmdTreeDeleteNode("trCashieringSetup", sRemoveNodeId));
            if (SelectedNodeID == sRemoveNodeId)
            {
                res += this.SwapView("uccDetailInfo", PagePath + "/BlankControl.ascx");
                res += Page.AddCommand(new CmdSetInternalButtonDisabled("btnEdit", true));
                if (res.IsSuccess)
                {
                    res = Page.AddCommand(new CmdUpdateRecordSuccess());
                }
            }
            return res;
        }

        public Result onDeleteMerchantAccount()
        {
            Result res = Result.Success;
            TreeSelectionState sltNodes = GetControlValue("trCashieringSetup") as TreeSelectionState;
            if ((sltNodes.ActionNodeId != null) && (sltNodes.ActionNodeId != string.Empty))
            {
                string[] aSelNode = sltNodes.ActionNodeId.Split("_".ToCharArray());
                string sRemoveNodeId = sltNodes.ActionNodeId;
                string sGroupCode = aSelNode[2];
                // A separate component, named like the property it hides, is loaded by the key in
                // the last part of the node id. CanDeleteMerchantAccount decides whether it is
                // deleted; a refusal only shows the message.
                IMerchantAccount oMerchantAccount = Core.ServerApplication.NewComponent(m_sMerchantAccountMoniker, this.CurrentUser) as IMerchantAccount;
                oMerchantAccount.MerchantAccountKey = System.Convert.ToInt32(sGroupCode);
                res += oMerchantAccount.LoadByKey();
                
                if (oMerchantAccount.CanDeleteMerchantAccount())
                {
                    res += oMerchantAccount.Delete();
                    res += UpdateUIAfterDelete(sRemoveNodeId);
                }
                else
                {
                    OpenMessageBox("Merchant account cannot be deleted because it is in use.");
                }
            }

            return res;
        }
        public Result onEditPassword()
        {
            Result res = Result.Success;

            // Hands the CompList merchant account to the password applet; onReturnEditPassword
            // receives its result.
            IMerchantAccount oAccount = this.CompList.GetByID(m_sMerchantAccount) as IMerchantAccount;

            res += CallChildApplet("Welririx.Cashiering.EditPasswordApplet", new EventDelegate(onReturnEditPassword), new Object[] { oAccount });

            return res;
        }

        public Result onReturnEditPassword(params Object[] args)
        {
            Result res = Result.Success;

            // Only a string result is applied, as the new AccountPasswordString of the cached
            // account; any other value is ignored.
            if (args[0] != null)
            {
                string sPassword = args[0] as string;

                if (sPassword != null)
                {
                    oMerchantAccount.AccountPasswordString = sPassword;
                }
            }

            return res;
        }
        #region Rules

        public Result CheckingAccountTypeSelectedRule(params object[] args)
	    {
		    Result res = Result.Success;
		    // These four rules keep the account type consistent. IsDebit is always set to false.
		    // Deselecting checking while credit is off turns credit on, and deselecting credit
		    // while checking is off turns checking on, so at least one of the two stays set.
		    this.oMerchantAccount.IsDebit = false;
		    return res;
	    }

	    public Result CheckingAccountTypeDeselectedRule(params object[] args)
	    {
		    Result res = Result.Success;
		    if (this.oMerchantAccount.IsCredit == false)
		    {
			    this.oMerchantAccount.IsCredit = true;
		    }
		    this.oMerchantAccount.IsDebit = false;
		    return res;
	    }

	    public Result CreditAccountTypeSelectedRule(params object[] args)
	    {
		    Result res = Result.Success;
		    this.oMerchantAccount.IsDebit = false;
		    return res;
	    }

	    public Result CreditAccountTypeDeselectedRule(params object[] args)
	    {
		    Result res = Result.Success;
		    if (this.oMerchantAccount.IsChecking == false)
		    {
			    this.oMerchantAccount.IsChecking = true;
		    }
		    this.oMerchantAccount.IsDebit = false;
		    return res;
	    }


        #endregion

        #endregion
        #region Register Hardware

        /// <summary>
        /// Adds new hardware
        /// </summary>
        /// <returns></returns>
        public Result onAddRegisterHardware()
        {
            Result res = Result.Success;
            TreeSelectionState oSelectionNodes = GetControlValue("trCashieringSetup") as TreeSelectionState;
            string[] aSelNode;
            // Opens this applet as an add window in NewHardware mode for the node the action was
            // invoked on.
            if ((oSelectionNodes.ActionNodeId != null) && (oSelectionNodes.ActionNodeId != string.Empty))
            {
                aSelNode = oSelectionNodes.ActionNodeId.Split("_".ToCharArray());
                SelectedNodeID = oSelectionNodes.ActionNodeId;
                SelectedMode = SetupAppletMode.NewHardware;
                SelectedKey = aSelNode[2];
            }
            Hashtable htParams = new Hashtable();
            htParams.Add("SelectedMode", SelectedMode);
            res += this.CallChildApplet("Welririx.Cashiering.CashieringSetupApplet",
                new EventDelegate(onAfterAddHardware), htParams);
            return res;
        }

        public Result onNewHardwareSave()
        {
            Result res = Result.Success;
            
            return res;
        }

        public Result onAfterAddHardware(params object[] args)
        {
            Result res = Result.Success;
            return res;
        }

        public Result onConfigureRegHW()
        {
            Result res = Result.Success;

            return res;
        }

        #endregion
        #region Coin Settings
        /// <summary>
        /// Calls by onEnter function java script function on coin settings page
        /// </summary>
        /// <returns></returns>
        public Result onLeaveCoinCount()
        {
            Result res = Result.Success;
            // The last character of the source id names the coin row, so a source ending in
            // "EBCoinNum3" uses row 3; only rows with a single-character number can be told apart.
            string sControl = VContext.SourceID.Substring(VContext.SourceID.Length - 1);
            int iCoinNum = Converter.CastToInt(this.GetControlValueContaining("EBCoinNum" + sControl));
            decimal decCoin = Converter.ConvertToDecimal(this.GetControlValueContaining("EBCoins" + sControl));
            // The roll total is coin value times count: 0.25 with 40 coins gives 10.00, which is
            // written to the "EBCoinRolls3" box.
            decimal decTotal = decCoin * iCoinNum;
            res += SetControlValueContaining("EBCoinRolls" + sControl, decTotal);
            return res;
        }

        /// <summary>
        /// Loads info in the General Settings screen
        /// </summary>
        /// <returns>Result.Success if coin settings calculations are computed</returns>
        public Result LoadCoinCount()
        {
            Result res = Result.Success;
            // For each of the six coin rows, the count is derived from the stored roll value and
            // coin value: a coin of 0.10 with a roll of 5.00 gives 50. A coin value of 0 leaves
            // the count at 0 instead of dividing. Math.Round on a decimal rounds halves to even,
            // so 2.5 becomes 2.
            for (int i = 1; i <= 6; i++)
            {
                string counterNum = i.ToString();
                decimal coinDec = Converter.ConvertToDecimal(oCashieringSetup.GetDataValue(("Coin" + counterNum)));
                decimal coinRollDec = Converter.ConvertToDecimal(oCashieringSetup.GetDataValue(("CoinRoll" + counterNum)));                
                int coinNum = 0;
                if (coinDec != 0.00M)
                {
                    coinNum = Converter.CastToInt(Math.Round((coinRollDec / coinDec), 0));
                }
                // The counts are sent to the client as commands; they are not stored back on the
                // setup.
                res = res + this.Page.AddCommand(new CmdSetControlValue(GetDecoratedName("EBCoinNum" + counterNum), coinNum.ToString()));
            }
            return res;
        }


        #endregion

        #region Cash Register

        /// <summary>
        /// Adds new cash register
        /// </summary>
        /// <returns></returns>
        public Result onAddCashRegister()
        {
            Result res = Result.Success;
            // Clears the cached register, then loads the group given by the action node's key into
            // a separate component and sets it on the register. The child window opens only when
            // there is an action node.
            res += this.oCashRegister.Clear();
            IRegisterGroupSetup oRegisterGroupSetup = Core.ServerApplication.NewComponent("Welririx.Cashiering.RegisterGroupSetup", this.CurrentUser) as IRegisterGroupSetup;
            
            TreeSelectionState oSelectionNodes = GetControlValue("trCashieringSetup") as TreeSelectionState;
            string[] aSelNode;
            if ((oSelectionNodes.ActionNodeId != null) && (oSelectionNodes.ActionNodeId != string.Empty))
            {
                aSelNode = oSelectionNodes.ActionNodeId.Split("_".ToCharArray());
                SelectedNodeID = oSelectionNodes.ActionNodeId;
                SelectedMode = SetupAppletMode.NewRegister;
                SelectedKey = aSelNode[2];
                oRegisterGroupSetup.RegisterGroupSetupKey = Converter.CastToInt(SelectedKey);
                res += oRegisterGroupSetup.LoadByKey();

                this.oCashRegister.RegisterGroupSetupKey = oRegisterGroupSetup; 
                // PopulateTemplateTenderType sets RegisterGroupSetupKey again, this time from the
                // oRegisterGroup property rather than from the group loaded just above.
                res += this.PopulateTemplateTenderType();

                Hashtable htParams = new Hashtable();
                htParams.Add("SelectedMode", SelectedMode);
                htParams.Add("SelectedKey", Converter.CastToInt(SelectedKey));
                res += this.CallChildApplet("Welririx.Cashiering.CashieringSetupApplet",
                    new EventDelegate(onAfterAddRegister), htParams);
            }
            return res;
        }
        
        public Result onNewRegisterSave()
        {
            Result res = Result.Success;
            // The group used here is the one InitView(object) loaded from SelectedKey.
            this.oCashRegister.RegisterGroupSetupKey = this.oRegisterGroup;
            // A date equal to DateTime.MinValue skips the range check. The error is raised only
            // when both dates are set and the effective date is later than the expire date.
            if (oCashRegister.EffectiveDate > oCashRegister.ExpireDate && oCashRegister.EffectiveDate != System.DateTime.MinValue && oCashRegister.ExpireDate != System.DateTime.MinValue )
            {
                res += new Result(-1, ResultSeverity.FATAL, "Effective date is greater than expire date.");                
            }
                
            if (res.IsSuccess)
            {
                // The drop-down accounts are applied before Add, and on success the new register
                // is handed back to the parent through CloseModalView.
                res += SetMerchantAccount(oCashRegister);
                res += this.oCashRegister.Add();

                if (res.IsSuccess)                    
                    res += this.CloseModalView(true, oCashRegister);
                else if (res.Code == RegisterManager.ResultCodes.REGISTER_ID_EXISTED)
                {
                    // A duplicate register id is turned into a message box with a Success result,
                    // so the add window stays open for a different id.
                    res = Result.Success;
                    res += OpenMessageBox("Register ID " + oCashRegister.RegisterID + " already exists.", CmdShowMessageBox.MessageBoxType.OK);
                }
            }
            return res;
        }
        public Result onAfterAddRegister(params object[] args)
        {
            Result res = Result.Success;
            if (args != null && args.Length > 0)
            {
                ICashRegister temp = args[0] as ICashRegister;
                oCashRegister.CashRegisterKey = temp.CashRegisterKey;
                res += this.oCashRegister.LoadByKey();

                TreeSelectionState oSelectionNodes = GetControlValueContaining("trCashieringSetup") as TreeSelectionState;
                // The parent is the tree's action node, still the group node that started the add.
                // The register gets the id "nodeRegister_<groupKey>_<registerKey>".
                string parentID = oSelectionNodes.ActionNodeId;
                string nodeID = "nodeRegister_" + oCashRegister.RegisterGroupSetupKey.RegisterGroupSetupKey.ToString() + "_" + oCashRegister.CashRegisterKey.ToString();
                string trDisplay = oCashRegister.RegisterID;
                string menuType = "nodeRegister";
                bool bMightHaveChildren = false;
                string iconURL = "none";
                res += UpdateUIAfterAdd(parentID, nodeID, trDisplay, menuType, bMightHaveChildren, iconURL);
            }
            return res;
        }

        public Result onDeleteCashRegister()
        {
            Result res = Result.Success;
            TreeSelectionState sltNodes = GetControlValue("trCashieringSetup") as TreeSelectionState;
            if ((sltNodes.ActionNodeId != null) && (sltNodes.ActionNodeId != string.Empty))
            {
                string[] aSelNode = sltNodes.ActionNodeId.Split("_".ToCharArray());
                string sRemoveNodeId = sltNodes.ActionNodeId;
                string sGroupCode = aSelNode[2];
                ICashRegister oReg = Core.ServerApplication.NewComponent("Welririx.Cashiering.CashRegister", this.CurrentUser) as ICashRegister;
                oReg.CashRegisterKey = System.Convert.ToInt32(sGroupCode);
                res += oReg.LoadByKey();

                // Any failure is reported as the register being in use, and the rule returns
                // Success plus the result of the message box.
                res += oReg.Delete();

                if (res.IsSuccess)
                {
                    res += UpdateUIAfterDelete(sRemoveNodeId);
                }
                else
                {
                    res = Result.Success;
                    res += OpenMessageBox("Cash Register cannot be deleted because it is in use.");
                }
            }

            return res;
        }

        public Result RefreshMerchantAccount()
        {
            Result res = Result.Success;
            ICashRegister oReg = this.CompList.GetByID(m_sCashRegister) as ICashRegister;
            if (oReg != null)
            {
                // Keys of 1 or less show as "none" in the check and credit drop-downs; a higher
                // key selects that account.
                if (oReg.CheckSetup.MerchantAccountKey.MerchantAccountKey > 1)
                {
                    Page.AddCommand(new CmdSetDropDownBoxSelectedValue("ddbCheckMA", oReg.CheckSetup.MerchantAccountKey.MerchantAccountKey.ToString()));
                }
                else
                {
                    Page.AddCommand(new CmdSetDropDownBoxSelectedValue("ddbCheckMA", "none"));
                }

                if (oReg.CreditSetup.MerchantAccountKey.MerchantAccountKey > 1)
                {
                    
                    Page.AddCommand(new CmdSetDropDownBoxSelectedValue("ddbCreditMA", oReg.CreditSetup.MerchantAccountKey.MerchantAccountKey.ToString()));
                }
                else
                {
                    Page.AddCommand(new CmdSetDropDownBoxSelectedValue("ddbCreditMA", "none"));
                }
            }
            return res;
        }
        /// <summary>
        /// check if the cash register was created by the register group it belongs to
        /// </summary>
        /// <returns></returns>
        public bool CheckIfUsingTemplate(ICashRegister oCashRegister)
        {
            // Returns true only when the register's tender settings all equal its group's: the
            // allowed and open-drawer flags for all six tenders, plus the merchant account for
            // check, debit and credit. A single difference makes it false.
            bool temp = true;
            
            //check check tender
            if (oCashRegister.CheckSetup.IsTenderAllowed != oCashRegister.RegisterGroupSetupKey.CheckSetup.IsTenderAllowed)
            {
                temp = false;
            }
            if (oCashRegister.CheckSetup.IsOpendrawerOnTransaction != oCashRegister.RegisterGroupSetupKey.CheckSetup.IsOpendrawerOnTransaction)
            {
                temp =  false;
            }
            if (oCashRegister.CheckSetup.MerchantAccountKey.MerchantAccountKey != oCashRegister.RegisterGroupSetupKey.CheckSetup.MerchantAccountKey.MerchantAccountKey)
            {
                temp =  false;
            }
            //check debit tender
            if (oCashRegister.DebitSetup.IsTenderAllowed != oCashRegister.RegisterGroupSetupKey.DebitSetup.IsTenderAllowed)
            {
                temp =  false;
            }
            if (oCashRegister.DebitSetup.IsOpendrawerOnTransaction != oCashRegister.RegisterGroupSetupKey.DebitSetup.IsOpendrawerOnTransaction)
            {
                temp =  false;
            }
            if (oCashRegister.DebitSetup.MerchantAccountKey.MerchantAccountKey != oCashRegister.RegisterGroupSetupKey.DebitSetup.MerchantAccountKey.MerchantAccountKey)
            {
                temp =  false;
            }
            // check credit tender
            if (oCashRegister.CreditSetup.IsTenderAllowed != oCashRegister.RegisterGroupSetupKey.CreditSetup.IsTenderAllowed)
            {
                temp =  false;
            }
            if (oCashRegister.CreditSetup.IsOpendrawerOnTransaction != oCashRegister.RegisterGroupSetupKey.CreditSetup.IsOpendrawerOnTransaction)
            {
                temp =  false;
            }
            if (oCashRegister.CreditSetup.MerchantAccountKey.MerchantAccountKey != oCashRegister.RegisterGroupSetupKey.CreditSetup.MerchantAccountKey.MerchantAccountKey)
            {
                temp =  false;
            }
            // check cash tender
	        if (oCashRegister.CashSetup.IsTenderAllowed != oCashRegister.RegisterGroupSetupKey.CashSetup.IsTenderAllowed)
	        {
		        temp = false;
	        }
	        if (oCashRegister.CashSetup.IsOpendrawerOnTransaction != oCashRegister.RegisterGroupSetupKey.CashSetup.IsOpendrawerOnTransaction)
	        {
		        temp =  false;
	        }
	        
            //check escrow tender
	        if (oCashRegister.EscrowSetup.IsTenderAllowed != oCashRegister.RegisterGroupSetupKey.EscrowSetup.IsTenderAllowed)
	        {
		        temp =  false;
	        }
	        if (oCashRegister.EscrowSetup.IsOpendrawerOnTransaction != oCashRegister.RegisterGroupSetupKey.EscrowSetup.IsOpendrawerOnTransaction)
	        {
		        temp =  false;
	        }

	        // check misc tender
	        if (oCashRegister.MiscSetup.IsTenderAllowed != oCashRegister.RegisterGroupSetupKey.MiscSetup.IsTenderAllowed)
	        {
		        temp =  false;
	        }
	        if (oCashRegister.MiscSetup.IsOpendrawerOnTransaction != oCashRegister.RegisterGroupSetupKey.MiscSetup.IsOpendrawerOnTransaction)
	        {
		        temp =  false;
	        }
            // OnUpdateRegister stores this result as IsUsingRegisterGroup, which OnUpdateClicked
            // queries to find registers changed outside their group.
            return temp;
        }
        /// <summary>
        /// set the merchant accounts on the cash register object
        /// </summary>
        /// <returns></returns>
        public Result SetMerchantAccount(ICashRegister oReg)
        {
            Result res = Result.Success;
            // Reads the two drop-downs, then for each tender either links it to the chosen account
            // or clears it; a value of "none" or a blank value means no account.
            string checkMA = (string)GetControlValueContaining("ddbCheckMA");
            string creditMA = (string)GetControlValueContaining("ddbCreditMA");
            IMerchantAccount oMAccount = (IMerchantAccount)NewComponent(m_sMerchantAccountMoniker);
            if (oMAccount != null)
            {
                // The chosen account is loaded by key first and is linked only when it exists;
                // "12", for example, links the check tender to account 12.
                if (checkMA.Trim() != "" && checkMA.IndexOf("none") == -1)
                {
                    oMAccount.Clear();
                    oMAccount.MerchantAccountKey = Converter.CastToInt(checkMA);
                    res = oMAccount.LoadByKey();
                    if (res.IsSuccess && !res.IsNoDataFound)
                    {
                        oReg.CheckSetup.MerchantAccountKey.MerchantAccountKey = oMAccount.MerchantAccountKey;
                        res = oReg.CheckSetup.MerchantAccountKey.LoadByKey();
                    }
                }
                else
                {
                    res = oReg.CheckSetup.MerchantAccountKey.Clear();
                }

                // The credit step runs only when the check step succeeded. Each step replaces res,
                // so the result returned is that of the last step.
                if (creditMA.Trim() != "" && creditMA.IndexOf("none") == -1)
                {
                    if (res.IsSuccess)
                    {
                        oMAccount.Clear();
                        oMAccount.MerchantAccountKey = Converter.CastToInt(creditMA);
                        res = oMAccount.LoadByKey();
                        if (res.IsSuccess && !res.IsNoDataFound)
                        {
                            oReg.CreditSetup.MerchantAccountKey.MerchantAccountKey = oMAccount.MerchantAccountKey;
                            res = oReg.CreditSetup.MerchantAccountKey.LoadByKey();
                        }
                    }
                }
                else
                {
                    res = oReg.CreditSetup.MerchantAccountKey.Clear();
                }
            }
            return res;
        }

        /// <summary>
        /// set the merchant accounts on the register group object
        /// </summary>
        /// <returns></returns>
        public Result SetGroupMerchantAccount()
        {
            Result res = Result.Success;
            // Applies the same drop-down rules as SetMerchantAccount, but to the cached
            // oRegisterGroup.
            string checkMA = (string)GetControlValueContaining("ddbCheckMA");
            string creditMA = (string)GetControlValueContaining("ddbCreditMA");
            IMerchantAccount oMAccount = (IMerchantAccount)NewComponent(m_sMerchantAccountMoniker);
            if (oMAccount != null)
            {
                if (checkMA.Trim() != "" && checkMA.IndexOf("none") == -1)
                {
                    oMAccount.Clear();
                    oMAccount.MerchantAccountKey = Converter.CastToInt(checkMA);
                    res = oMAccount.LoadByKey();
                    if (res.IsSuccess && !res.IsNoDataFound)
                    {
                        oRegisterGroup.CheckSetup.MerchantAccountKey.MerchantAccountKey = oMAccount.MerchantAccountKey;
                        res = oRegisterGroup.CheckSetup.MerchantAccountKey.LoadByKey();
                    }
                }
                else
                {
                    res = oRegisterGroup.CheckSetup.MerchantAccountKey.Clear();
                }

                if (creditMA.Trim() != "" && creditMA.IndexOf("none") == -1)
                {
                    if (res.IsSuccess)
                    {
                        oMAccount.Clear();
                        oMAccount.MerchantAccountKey = Converter.CastToInt(creditMA);
                        res = oMAccount.LoadByKey();
                        if (res.IsSuccess && !res.IsNoDataFound)
                        {
                            oRegisterGroup.CreditSetup.MerchantAccountKey.MerchantAccountKey = oMAccount.MerchantAccountKey;
                            res = oRegisterGroup.CreditSetup.MerchantAccountKey.LoadByKey();
                        }
                    }
                }
                else
                {
                    res = oRegisterGroup.CreditSetup.MerchantAccountKey.Clear();
                }
            }
            return res;
        }
        private void ClearTenderTypeSetup()
        {
            // Unchecks every tender check box, sets both account drop-downs to "none" and blanks
            // the machine fields, so nothing stale remains when the group template is copied in.
            SetControlValue("cbIsCheckAllowed", "false");
            SetControlValue("cbIsCheckOpenCashDrawer", "false");
            SetControlValue("cbIsDebitAllowed", "false");
            SetControlValue("cbIsDebitOpenCashDrawer", "false");
            SetControlValue("cbIsCreditAllowed", "false");
            SetControlValue("cbIsCreditOpenCashDrawer", "false");
            SetControlValue("cbIsCashAllowed", "false");
            SetControlValue("cbIsCashOpenCashDrawer", "false");
            SetControlValue("cbIsEscrowAllowed", "false");
            SetControlValue("cbIsEscrowOpenCashDrawer", "false");
            SetControlValue("cbIsMiscAllowed", "false");
            SetControlValue("cbIsMiscOpenCashDrawer", "false");
            SetControlValue("ddbCheckMA", "none");
            SetControlValue("ddbCreditMA", "none");

            SetControlValue("ebMachineName", "");
            SetControlValue("ebMacID", "");
            SetControlValue("ebCPUSeial", "");
        }

        private Result PopulateTemplateTenderType()
        {
            Result res = Result.Success;
            // The register's group is set to the oRegisterGroup property first. The group's six
            // tender setups are then copied onto the cached register, and the group's check and
            // credit account keys are shown in the drop-downs.
            if (this.oCashRegister != null)
            {
                this.oCashRegister.RegisterGroupSetupKey = this.oRegisterGroup;
                this.oCashRegister.CashSetup = this.oCashRegister.RegisterGroupSetupKey.CashSetup;
                this.oCashRegister.CheckSetup = this.oCashRegister.RegisterGroupSetupKey.CheckSetup;
                this.oCashRegister.DebitSetup = this.oCashRegister.RegisterGroupSetupKey.DebitSetup;
                this.oCashRegister.CreditSetup = this.oCashRegister.RegisterGroupSetupKey.CreditSetup;
                this.oCashRegister.MiscSetup = this.oCashRegister.RegisterGroupSetupKey.MiscSetup;
                this.oCashRegister.EscrowSetup = this.oCashRegister.RegisterGroupSetupKey.EscrowSetup;

                this.SetControlValue("ddbCheckMA", this.oCashRegister.RegisterGroupSetupKey.CheckSetup.MerchantAccountKey.MerchantAccountKey.ToString());
                this.SetControlValue("ddbCreditMA", this.oCashRegister.RegisterGroupSetupKey.CreditSetup.MerchantAccountKey.MerchantAccountKey.ToString());
            }
            return res;
        }
        private Result LoadRegisterGroupInfo()
        {
            Result res = Result.Success;
            // Loads all register groups, then replaces the cache with only the groups the current
            // user may view; the CompList entry keeps the full set.
            res += this.oRegisterGroupCollection.Load();

            IRegisterGroupSetupCollection oRetCollection = null;
            if (res.IsSuccess == true)
            {
                res += this.oRegisterGroupCollection.GetViewableGroupsForUser(CurrentUser, out oRetCollection);
            }
            // If the load or the filter fails, oRetCollection stays null and the cache is set to
            // null, so the next read of oRegisterGroupCollection falls back to the full CompList
            // entry.
            this.oRegisterGroupCollection = oRetCollection;
            return res;
        }

        public Result OnUpdateRegister()
        {
            Result res = Result.Success;
            // A null register is reported as an expired session, with its own error code.
            if (oCashRegister == null)
            {
                res += new Result(3437011, ResultSeverity.ERROR, "Session has expired.");
            }
            else
            {
                res += SetMerchantAccount(oCashRegister);
                // The accounts are applied before CheckIfUsingTemplate runs, so the comparison
                // sees the accounts just chosen.
                oCashRegister.IsUsingRegisterGroup = CheckIfUsingTemplate(oCashRegister);

                if (oCashRegister.EffectiveDate > oCashRegister.ExpireDate && oCashRegister.EffectiveDate != System.DateTime.MinValue && oCashRegister.ExpireDate != System.DateTime.MinValue)
                {
                    res += new Result(-1, ResultSeverity.FATAL, "Effective date is greater than expire date.");
                }
                
                if (res.IsSuccess == true)
                {
                    // Update runs only when every earlier step succeeded, and its result replaces
                    // res.
                    res = oCashRegister.Update();
                }
            }
            return res;
        }

        public Result OnRegisterGroupClosed(params object[] key)
        {
            Result res = Result.Success;
            if (key.Length > 0)
            {
                ICashRegister oReg = (ICashRegister)this.CompList.GetByID(m_sCashRegister);
                IRegisterGroupSetup oRegGrp = (IRegisterGroupSetup)NewComponent("Welririx.Cashiering.RegisterGroupSetup", this.CurrentUser);
                if (oRegGrp != null && oReg != null)
                {
                    // The group search returns the chosen group key. A fresh group is loaded, and
                    // when it is found it becomes both the register's group and the cached
                    // oRegisterGroup.
                    int regGrpKey = Converter.CastToInt(key[0]);
                    oRegGrp.RegisterGroupSetupKey = regGrpKey;
                    res = oRegGrp.LoadByKey();
                    if (res.IsSuccess && !res.IsNoDataFound)
                    {
                        oReg.RegisterGroupSetupKey = this.oRegisterGroup = oRegGrp;
                        this.SetControlValue("ebRegisterGroup", oRegGrp.RegisterGroup);

                        // A register still following its group simply takes the new group's tender
                        // settings. A register with its own settings first asks the user, and
                        // OnUseRegisterGroupConfirm applies the group's settings on Yes.
                        if (oReg.IsUsingRegisterGroup)
                        {
                            ClearTenderTypeSetup();
                            res = PopulateTemplateTenderType();
                        }
                        else
                        {
                            string msg = "The tender type setting for this register are different from those for its group. Do you want to update the register with the group settings?";
                            res = res + OpenMessageBox(msg, CmdShowMessageBox.MessageBoxType.YesNo,
                                new EventDelegate(this.OnUseRegisterGroupConfirm), CmdShowMessageBox.MessageBoxButton.Yes);
                        }
                    }
                }
            }
            return res;
        }

        public Result OnUseRegisterGroupConfirm(params object[] obj)
        {
            Result res = Result.Success;
            if (obj.Length > 0 && Converter.CastToString(obj[0]).Equals("Yes"))
            {
                ICashRegister oReg = (ICashRegister)this.CompList.GetByID(m_sCashRegister);
                if (oReg != null)
                {
                    // OnRegisterGroupClosed already set the register's group; that group becomes
                    // the cached group again, so PopulateTemplateTenderType copies from it.
                    this.oRegisterGroup = oReg.RegisterGroupSetupKey;
                    ClearTenderTypeSetup();
                    res = PopulateTemplateTenderType();
                }
            }
            return res;

        }

        public Result OnRegisterGroupChange()
        {
            Result res = Result.Success;

            ICashRegister oReg = (ICashRegister)this.CompList.GetByID(m_sCashRegister);
            IRegisterGroupSetup oRegGrp = (IRegisterGroupSetup)NewComponent("Welririx.Cashiering.RegisterGroupSetup", this.CurrentUser);
            if (oReg != null && oRegGrp != null)
            {
                // Looks the group up by the name on the register rather than by key, and replaces
                // the register's group only when one is found.
                oRegGrp.RegisterGroup = oReg.RegisterGroupSetupKey.RegisterGroup;
                res = oRegGrp.Load();
                if (res.IsSuccess && !res.IsNoDataFound)
                {
                    oReg.RegisterGroupSetupKey = oRegGrp;
                }
            }
            return res;
        }

        public Result OnRegisterGroupClicked()
        {
            Result res = Result.Success;
            // Opens the group search; the chosen key comes back to OnRegisterGroupClosed.
            this.CallChildApplet("Welririx.Cashiering.RegisterGroupSearchApplet", this.OnRegisterGroupClosed,
                    null);
            return res;
        }
        /// <summary>
        /// Loads register hardware applet
        /// </summary>
        /// <returns></returns>
        public Result onRegisterHardwareClicked()
        {
            Result res = Result.Success;
            // Passes the cached register's key to the hardware applet; no return handler is given.
            int cashRegKey = this.oCashRegister.CashRegisterKey;
            res += this.CallChildApplet("Welririx.Cashiering.RegisterHardwareApplet", null, cashRegKey);
            return res;
        }
        #endregion

        #region Register Group
        #region add new register group

        public Result onRegisterGroupsAdd()
        {
            Result res = Result.Success;
            // Puts a new group component in the cache and opens this applet as an add window in
            // NewRegisterGroup mode; onAfterAddRegisterGroup adds the tree node when it closes.
            this.oRegisterGroup = Core.ServerApplication.NewComponent("Welririx.Cashiering.RegisterGroupSetup", this.CurrentUser) as IRegisterGroupSetup;

            TreeSelectionState oSelectionNodes = GetControlValue("trCashieringSetup") as TreeSelectionState;
            string[] aSelNode;
            if ((oSelectionNodes.ActionNodeId != null) && (oSelectionNodes.ActionNodeId != string.Empty))
            {
                aSelNode = oSelectionNodes.ActionNodeId.Split("_".ToCharArray());
                SelectedNodeID = oSelectionNodes.ActionNodeId;
                SelectedMode = SetupAppletMode.NewRegisterGroup;
                SelectedKey = aSelNode[2];
            }

            Hashtable htParams = new Hashtable();
            htParams.Add("SelectedMode", SelectedMode);
            res += this.CallChildApplet("Welririx.Cashiering.CashieringSetupApplet",
                new EventDelegate(onAfterAddRegisterGroup), htParams);
            return res;
        }


        public Result SetMerchantAccount(IRegisterGroupSetup oRegGrpSetup)
        {
            Result res = Result.Success;
            // This overload applies the drop-down rules of SetMerchantAccount to a register group
            // passed in; the result handling is the same as for a register.
            string checkMA = (string)GetControlValueContaining("ddbCheckMA");
            string creditMA = (string)GetControlValueContaining("ddbCreditMA");
            IMerchantAccount oMAccount = (IMerchantAccount)NewComponent(m_sMerchantAccountMoniker);
            if (oMAccount != null)
            {
                if (checkMA.Trim() != "" && checkMA.IndexOf("none")== -1)
                {
                    oMAccount.Clear();
                    oMAccount.MerchantAccountKey = Converter.CastToInt(checkMA);
                    res = oMAccount.LoadByKey();
                    if (res.IsSuccess && !res.IsNoDataFound)
                    {
                        oRegGrpSetup.CheckSetup.MerchantAccountKey.MerchantAccountKey = oMAccount.MerchantAccountKey;
                        res = oRegGrpSetup.CheckSetup.MerchantAccountKey.LoadByKey();
                    }
                }
                else
                {
                    res = oRegGrpSetup.CheckSetup.MerchantAccountKey.Clear();
                }

                if (creditMA.Trim() != "" && creditMA.IndexOf("none")==-1)
                {
                    if (res.IsSuccess)
                    {
                        oMAccount.Clear();
                        oMAccount.MerchantAccountKey = Converter.CastToInt(creditMA);
                        res = oMAccount.LoadByKey();
                        if (res.IsSuccess && !res.IsNoDataFound)
                        {
                            oRegGrpSetup.CreditSetup.MerchantAccountKey.MerchantAccountKey = oMAccount.MerchantAccountKey;
                            res = oRegGrpSetup.CreditSetup.MerchantAccountKey.LoadByKey();
                        }
                    }
                }
                else
                {
                    res = oRegGrpSetup.CreditSetup.MerchantAccountKey.Clear();
                }
            }
            return res;
        }


        public Result AddMerchAcctDropdown()
        {
            Result res = Result.Success;            
            // Needs a cached register group and the credit drop-down on the page. The check list
            // is filled from accounts with IsChecking "Y" and the credit list from accounts with
            // IsCredit "Y", each led by a blank item with the value "none".
            if (oRegisterGroup != null)
            {
                DropDownBox ddbCheck = (DropDownBox)FindControl(GetDecoratedName("ddbCheckMA"));
                DropDownBox ddbCredit = (DropDownBox)FindControl(GetDecoratedName("ddbCreditMA"));
                if (ddbCredit != null)
                {
                    IMerchantAccountCollection oMerchantAccountCollection = (IMerchantAccountCollection)NewComponent(m_sMerchantAccountCollectionMoniker, this.CurrentUser);

                    if (oMerchantAccountCollection != null)
                    {
                        int key = 0;
                        // Show the merchant account collection with IsChecking = Y
		                DBOperativeCollection ops = new DBOperativeCollection();
		                ops.Add(new IDOperativeByCommonID("Cashiering", "MerchantAccount.IsChecking", ComparisonOperator.EqualTo, "Y"));
		                res = oMerchantAccountCollection.Load(ops);
                        // When no checking accounts are found, no items are added to the check
                        // list, not even "none".
                        if (!res.IsNoDataFound)
                        {
                            DropDownItem ddItem = new DropDownItem();
                            ddItem.ID = "ddiCheckNone";
                            ddItem.Text = " ";
                            ddItem.Image = "";
                            ddItem.Value = "none";
                            ddbCheck.AddItem(ddItem);
                            foreach (IMerchantAccount oMAccount in oMerchantAccountCollection)
                            {
                                key = oMAccount.MerchantAccountKey;
                                string value = key.ToString();
                                string id = "ddiCheckMA" + oMAccount.MerchantAccountKey.ToString();
                                string display = oMAccount.AccountName;
                                ddItem = new DropDownItem();
                                ddItem.ID = id;
                                ddItem.Text = display;
                                ddItem.Image = "";
                                ddItem.Value = value;
                                ddbCheck.AddItem(ddItem);
                                // The preselected account comes from the register in
                                // UpdateRegister mode and from the group in every other mode; a
                                // key of 1 or less selects "none".
                                if (this.SelectedMode == SetupAppletMode.UpdateRegister)
                                {
                                    if (this.oCashRegister.CheckSetup.MerchantAccountKey.MerchantAccountKey > 1)
                                    {
                                        ddbCheck.DefaultValue = this.oCashRegister.CheckSetup.MerchantAccountKey.MerchantAccountKey.ToString();
                                    }
                                    else
                                    {
                                        ddbCheck.DefaultValue = "none";
                                        ddbCheck.SelectedValue = "none";
                                    }                                       
                                }
                                else
                                {
                                    if (this.oRegisterGroup.CheckSetup.MerchantAccountKey.MerchantAccountKey > 1)
                                    {
                                        ddbCheck.DefaultValue = this.oRegisterGroup.CheckSetup.MerchantAccountKey.MerchantAccountKey.ToString();
                                    }
                                    else
                                    {
                                        ddbCheck.DefaultValue = "none";
                                        ddbCheck.SelectedValue = "none";
                                    }
                                }
                            }
                        }

                        // The credit list is loaded only when the check list load succeeded, and
                        // the collection is cleared before it is reloaded with the credit filter.
                        if (res.IsSuccess)
                        {
                            // Show the merchant account collection with IsCredit = Y
                            ops = new DBOperativeCollection();
                            ops.Add(new IDOperativeByCommonID("Cashiering", "MerchantAccount.IsCredit", ComparisonOperator.EqualTo, "Y"));
                            res = res + oMerchantAccountCollection.Clear();
                            res = oMerchantAccountCollection.Load(ops);
                            if (!res.IsNoDataFound)
                            {
                                DropDownItem ddItem = new DropDownItem();
                                ddItem.ID = "ddiCreditNone";
                                ddItem.Text = " ";
                                ddItem.Image = "";
                                ddItem.Value = "none";
                                ddbCredit.AddItem(ddItem);
                                foreach (IMerchantAccount oMAccount in oMerchantAccountCollection)
                                {
                                    key = oMAccount.MerchantAccountKey;
                                    string value = key.ToString();
                                    string id = "ddiCreditMA" + oMAccount.MerchantAccountKey.ToString();
                                    string display = oMAccount.AccountName;
                                    ddItem = new DropDownItem();
                                    ddItem.ID = id;
                                    ddItem.Text = display;
                                    ddItem.Image = "";
                                    ddItem.Value = value;
                                    ddbCredit.AddItem(ddItem);
                                    if (this.SelectedMode == SetupAppletMode.UpdateRegister)
                                    {
                                        if (this.oCashRegister.CreditSetup.MerchantAccountKey.MerchantAccountKey > 1)
                                        {
                                            ddbCredit.DefaultValue = this.oCashRegister.CreditSetup.MerchantAccountKey.MerchantAccountKey.ToString();
                                        }
                                        else
                                        {
                                            ddbCredit.DefaultValue = "none";
                                            ddbCredit.SelectedValue = "none";
                                        }                            
                                    }
                                    else
                                    {
                                        if (this.oRegisterGroup.CreditSetup.MerchantAccountKey.MerchantAccountKey > 1)
                                        {
                                            ddbCredit.DefaultValue = this.oRegisterGroup.CreditSetup.MerchantAccountKey.MerchantAccountKey.ToString();
                                        }
                                        else
                                        {
                                            ddbCredit.DefaultValue = "none";
                                            ddbCredit.SelectedValue = "none";
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return res;
        }

        public Result OnOverwriteTenderTypeConfirm(params object[] obj)
        {
            Result res = Result.Success;
            if (obj.Length > 0)
            {
                IRegisterGroupSetup oRegGrp = (IRegisterGroupSetup)this.CompList.GetByID(m_sRegisterGroupSetup);
                if (oRegGrp != null)
                {
                    // The answer "Yes" calls UpdateRegisterGroupSetup with true; any other answer
                    // calls the overload without arguments.
                    if (Converter.CastToString(obj[0]).Equals("Yes"))
                    {
                        res += oRegGrp.UpdateRegisterGroupSetup(true);
                    }
                    else
                    {
                        res += oRegGrp.UpdateRegisterGroupSetup();
                    }
                }
            }

            return res;
        }

        private Result EnableAllFields()
        {
            Result res = Result.Success;
            // Enables the group name, the description, every tender check box and both account
            // drop-downs.
            res = this.SetControlAttribute("ebGroupName", "Enabled", true);
            res += this.SetControlAttribute("ebDescription", "Enabled", true);
            res += this.SetControlAttribute("cbIsCreditAllowed", "Enabled", true);
            res += this.SetControlAttribute("cbIsDebitAllowed", "Enabled", true);
            res += this.SetControlAttribute("cbIsCashAllowed", "Enabled", true);
            res += this.SetControlAttribute("cbIsCheckAllowed", "Enabled", true);
            res += this.SetControlAttribute("cbIsEscrowAllowed", "Enabled", true);
            res += this.SetControlAttribute("cbIsMiscAllowed", "Enabled", true);
            res += this.SetControlAttribute("cbIsCheckOpenCashDrawer", "Enabled", true);
            res += this.SetControlAttribute("cbIsCreditOpenCashDrawer", "Enabled", true);
            res += this.SetControlAttribute("cbIsCashOpenCashDrawer", "Enabled", true);
            res += this.SetControlAttribute("cbIsDebitOpenCashDrawer", "Enabled", true);
            res += this.SetControlAttribute("cbIsEscrowOpenCashDrawer", "Enabled", true);
            res += this.SetControlAttribute("cbIsMiscOpenCashDrawer", "Enabled", true);
            res += this.SetControlAttribute("ddbCheckMA", "Enabled", true);
            res += this.SetControlAttribute("ddbCreditMA", "Enabled", true);
            return res;
        }

        private bool CheckAccessGroupNotExists(int p_nGroupKey)
        {
            Result pResult = Result.Success;
            int nGroupID = 0;
            // Looks up an access group at "Cashiering/Register Groups/<name>" for the name typed
            // into ebGroupName; the name "Front Desk" gives "Cashiering/Register Groups/Front
            // Desk".
            nGroupID = (int)CurrentUser.GetGroupId(m_sRegisterGroupPath + "/" + GetControlValue("ebGroupName") as string, out pResult);
            if (nGroupID > 0)
            {
                // A found group blocks the name when this register group has no access group yet
                // (key 1) or when the found group is a different one; a validation message is then
                // set and false returned. A missing group, or the group's own, returns true.
                if (p_nGroupKey == 1 || nGroupID != p_nGroupKey)
                {
                    string p_LocalReturnString = null;
                    pResult += LoadLocalString(out p_LocalReturnString, "RegisterGroupExists", new string[] { } );
                    SetValidationMessage("ebGroupName", p_LocalReturnString);
                    return false;
                }
            }
            return true;
        }

        private Result UpdateTypeAccessGroup(int nAccessId, string sNewName)
        {
            Result res = Result.Success;
            try
            {
                // Loads the access item and its group, then renames both inside one transaction.
                // The transaction commits when both updates succeed and rolls back otherwise; an
                // exception opens an error box and comes back as an error result.
                IAccessItem comp = (IAccessItem)NewComponent("Welririx.Core.AccessControl.AccessItem");
                if (comp != null)
                {
                    comp.AccessId = nAccessId;
                    comp.LoadByKey();
                    comp.AccessGroup.LoadByKey();
                    comp.BeginTransaction("UpdateTypeAccessItem");
                    comp.AccessName = sNewName;

                    res += comp.Update();
                    if (res.IsSuccess)
                    {
                        comp.AccessGroup.AccessGroupName = sNewName;
                        res += comp.AccessGroup.Update();
                    }
                    if (res.IsSuccess)
                    {
                        comp.CommitTransaction("UpdateTypeAccessItem");
                    }
                    else
                    {
                        comp.RollBackTransaction("UpdateTypeAccessItem");
                    }
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
                res += new Result(-1, ResultSeverity.ERROR, ex.Message);
            }

            return res;

        }

        public Result onNewRegisterGroupSave()
        {
            Result res = Result.Success;
            if (!this.ValidatePageControls())
                return res; //return success so that the add window is not closed
                
            // Applies the drop-down accounts and adds the group. On success the user is reminded
            // to set role rights, and the group is handed back to the parent through
            // CloseModalView.
            IRegisterGroupSetup oRegGrpSetup = this.CompList.GetByID(m_sRegisterGroupSetup) as RegisterGroupSetup;
            if (oRegGrpSetup != null)
            {
                if (res.IsSuccess)
                {
                    res = SetMerchantAccount(oRegGrpSetup);
                    res += oRegGrpSetup.Add();
                }

                if (res.IsSuccess)
                {
                    OpenMessageBox("Register Group \""+ oRegGrpSetup.RegisterGroup +"\" is added. Setup your Role rights accordingly.");
                    res += this.CloseModalView(oRegGrpSetup);
                }
            }
            return res;
        }

        public Result OnUpdateClicked()
        {
            Result res = Result.Success;
            int iAccessId = 0;
            // Saves an edited or renamed group in this order: check that the name is free, rename
            // the matching access item and group, apply the accounts, and finally update the
            // registers.
            IRegisterGroupSetup oRegGrp = (IRegisterGroupSetup)this.CompList.GetByID(m_sRegisterGroupSetup);
            if (oRegGrp != null && this.CheckAccessGroupNotExists(oRegGrp.AccessItem.GroupKey))
            {
                // A second copy loaded by key still holds the stored name, which is needed to find
                // the old access entry at "<path>/<old>/<old>". Renaming "A" to "B" looks up
                // "Cashiering/Register Groups/A/A" and renames it to "B".
                IRegisterGroupSetup oTempGroup = (IRegisterGroupSetup)NewComponent("Welririx.Cashiering.RegisterGroupSetup", this.CurrentUser);
                oTempGroup.RegisterGroupSetupKey = oRegGrp.RegisterGroupSetupKey;
                oTempGroup.LoadByKey();
                iAccessId = Converter.CastToInt(this.CurrentUser.GetAccessId(m_sRegisterGroupPath + "/" + oTempGroup.RegisterGroup + "/" + oTempGroup.RegisterGroup, out res));
                if (res.IsSuccess && iAccessId > 0)
                {
                    res += this.UpdateTypeAccessGroup(iAccessId, oRegGrp.RegisterGroup);
                    if (res.IsSuccess)
                    {
                        // The result of applying the accounts replaces res.
                        res = SetMerchantAccount(oRegGrp);
                        ICashRegisterCollection oRegs = (ICashRegisterCollection)NewComponent("Welririx.Cashiering.CashRegisterCollection");
                        if (oRegs != null)
                        {
                            DBOperativeCollection pOps = new DBOperativeCollection();
                            // Finds the group's registers whose IsUsingRegisterGroup is "N",
                            // meaning their tender settings differ from the group's. With none
                            // found the group update runs at once; otherwise the user decides in
                            // OnOverwriteTenderTypeConfirm whether to overwrite them.
                            pOps.Add(new IDOperativeByCommonID("Cashiering", "CashRegister.IsUsingRegisterGroup", ComparisonOperator.EqualTo, "N"));
                            pOps.Add(new IDOperativeByCommonID("Cashiering", "CashRegister.RegisterGroupSetupKey.RegisterGroupSetupKey", ComparisonOperator.EqualTo, oRegGrp.RegisterGroupSetupKey));
                            oRegs.Load(pOps);                            
                            if (res.IsSuccess && oRegs.Count == 0)
                            {                                 
                                res = res + oRegGrp.UpdateRegisterGroupSetup();                             
                            }
                            else if (res.IsSuccess && oRegs.Count > 0)
                            {
                                string msg = "The tender type setting for one or more registers were modified outside of this group. Do you want to overwrite these modifications with the group's new settings?";
                                res = res + OpenMessageBox(msg, CmdShowMessageBox.MessageBoxType.YesNo,
                                    new EventDelegate(this.OnOverwriteTenderTypeConfirm), CmdShowMessageBox.MessageBoxButton.Yes);
                            }
                        }                       
                    }
                    if (res.IsSuccess)
                    {
                        res += this.Page.AddCommand(new CmdUpdateRecordSuccess());
                    }                
                }                
            }
            return res;
        }

        public Result onAddNewRegisterGroup()
        {
            Result res = Result.Success;

            // Uses the "Welririx.Cashiering.RegisterGroup" moniker and stores only the node type
            // part as SelectedNodeID. Apart from that it works like onRegisterGroupsAdd, and it
            // also sends CmdUpdateRecordSuccess on success.
            this.oRegisterGroup = NewComponent("Welririx.Cashiering.RegisterGroup", this.CurrentUser) as IRegisterGroupSetup;

            TreeSelectionState oSelectionNodes = GetControlValue("trCashieringSetup") as TreeSelectionState;
            string[] aSelNode;
            if ((oSelectionNodes.ActionNodeId != null) && (oSelectionNodes.ActionNodeId != string.Empty))
            {
                aSelNode = oSelectionNodes.ActionNodeId.Split("_".ToCharArray());
                SelectedNodeID = aSelNode[0];

                SelectedMode = SetupAppletMode.NewRegisterGroup;
                SelectedKey = aSelNode[2];
            }

            Hashtable htParams = new Hashtable();
            htParams.Add("SelectedMode", SelectedMode);
            res += this.CallChildApplet("Welririx.Cashiering.CashieringSetupApplet",
                new EventDelegate(onAfterAddRegisterGroup), htParams);

            if (res.IsSuccess)
            {
                res = Page.AddCommand(new CmdUpdateRecordSuccess());
            }
            return res;
        }

        public Result onAfterAddRegisterGroup(params object[] args)
        {
            Result res = Result.Success;
            if (args != null && args.Length > 0)
            {
                IRegisterGroupSetup temp = args[0] as IRegisterGroupSetup;
                // Reloads the group collection and loads the new group by its returned key, then
                // adds the node "nodeRegisterGroups_0_<key>" under the register groups folder.
                res += this.oRegisterGroupCollection.Load();
                this.oRegisterGroup.RegisterGroupSetupKey = temp.RegisterGroupSetupKey;
                res += this.oRegisterGroup.LoadByKey();
                
                string parentID = "nodeRegisterGroups_0_0";
                string nodeID = "nodeRegisterGroups_0_" + this.oRegisterGroup.RegisterGroupSetupKey.ToString();
                string trDisplay = this.oRegisterGroup.RegisterGroup;
                string menuType = "nodeRegisterGroups";
                bool bMightHaveChildren = true;
                string iconURL = "folder";
                res += UpdateUIAfterAdd(parentID, nodeID, trDisplay, menuType, bMightHaveChildren, iconURL);
            }
            return res;
        }

        /// <summary>
        /// Deletes the selected register group
        /// </summary>
        /// <returns></returns>
        public Result onDeleteRegisterGroupSetup()
        {
            Result res = Result.Success;
            TreeSelectionState sltNodes = GetControlValue("trCashieringSetup") as TreeSelectionState;
            if ((sltNodes.ActionNodeId != null) && (sltNodes.ActionNodeId != string.Empty))
            {
                string[] aSelNode = sltNodes.ActionNodeId.Split("_".ToCharArray());
                string sRemoveNodeId = sltNodes.ActionNodeId;
                string sGroupCode = aSelNode[2];

                IRegisterGroupSetup oRegGrpName = Core.ServerApplication.NewComponent("Welririx.Cashiering.RegisterGroupSetup", this.CurrentUser) as IRegisterGroupSetup;
                oRegGrpName.RegisterGroupSetupKey = System.Convert.ToInt32(sGroupCode);
                res += oRegGrpName.LoadByKey();
                // A group is deleted only when it has no cash registers; otherwise the result is
                // reset to Success and a message is shown.
                if (oRegGrpName.CashRegisters.Count == 0)
                {
                    res += oRegGrpName.Delete();
                    res += UpdateUIAfterDelete(sRemoveNodeId);
                }
                else
                {
                    res = Result.Success;
                    res += OpenMessageBox("Register group cannot be deleted because it is has child registers.");
                }
            }
            return res;
        }

        #endregion
        #endregion

    }
}
