/*
 * Drives a modal page for configuring one cash register's hardware and talking to a device client
 * in the browser. SetDefaultValues registers the register component, which oCashRegister looks up
 * lazily, so it must run before InitView loads the register by key. InitialLoad queues client
 * script leading to LoadDeviceClient, whose answer arrives at LoadDeviceClientReturn; that sets a
 * view-state flag and enables the device buttons. Each device command is serialized and sent with
 * the name of the method that receives the reply, pairing every send with a Return handler for
 * machine information, device tests or a sync that adds and deletes hardware setup records.
 */
using System;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;
using Welririx.Cashiering;
using System.Collections;
using Welririx.Core.Business;
using Welririx.Cashiering.Test;
using Infor.Devices;

namespace Welririx.Cashiering
{
    public class RegisterHardwareApplet : InfoViewerApplet
    {
        #region Fields
        /// <summary>
        /// Component list key for the cash register being configured.
        /// </summary>
        private const string m_sCashRegister = "CashRegister";
        /// <summary>
        /// View state key for the flag recording whether the browser's device client loaded.
        /// </summary>
        private const string m_isHardwareEnabled = "m_isHardwareEnabled";
        /// <summary>
        /// Cache for the register found in the component list; see oCashRegister.
        /// </summary>
        private ICashRegister _cashRegister = null;
        #endregion

        #region Constructor
        public RegisterHardwareApplet() : base()
        {
        }

        /// <summary>
        /// Returns the cached register, looking it up by key on first use. A failed lookup, or a
        /// component of another type, gives null and is retried on the next access. The setter
        /// replaces only the cache and leaves the component list entry as it is.
        /// </summary>
        public ICashRegister oCashRegister
        {
            get
            {
                if (this._cashRegister == null)
                    this._cashRegister = this.CompList.GetByID(m_sCashRegister) as ICashRegister;
                return _cashRegister;
            }
            set
            {
                this._cashRegister = value;
            }
        }

        /// <summary>
        /// Kept in view state so it survives between requests; a missing value reads as false.
        /// </summary>
        public bool isHardwareEnabled
        {
            get 
            {
                object oValue = this.GetStateValue(m_isHardwareEnabled);
                return oValue != null && (bool)oValue;
            }
            set
            {
                this.SaveStateValue(m_isHardwareEnabled, value);
            }
        }
        #endregion 
        protected override string PageUrl
        {
            get { return this.PagePath + "/RegisterSetup/RegisterHardware.aspx"; }
        }

        /// <summary>
        /// Registers the register component by type name under the key oCashRegister reads, and
        /// switches page validation to control-change mode.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result oResult = Welririx.Core.Result.Success;
            oResult = oResult + base.SetDefaultValues();

            this.CompList.Add("Welririx.Cashiering.CashRegister", m_sCashRegister);
            this.PageValidationMode = PageValidationMode.CONTROL_CHANGE;
            return oResult;
        }

        protected override void CleanUpStateSettings()
        {
            // The flag is cleared only when present, and before the base cleanup runs.
            if (this.GetStateValue(m_isHardwareEnabled) != null)
                this.ClearStateValue(m_isHardwareEnabled);

            base.CleanUpStateSettings();
        }

        /// <summary>
        /// Loads the register whose key is passed in and opens the 600 by 500 modal only when that
        /// load succeeds. Convert.ToInt32 turns a null key into 0 and throws on text that is not a
        /// number.
        /// </summary>
        public override Result InitView(object iCashRegisterKey)
        {
            Result oResult = Welririx.Core.Result.Success;

            this.oCashRegister.CashRegisterKey = System.Convert.ToInt32(iCashRegisterKey);
            oResult = oResult + this.oCashRegister.LoadByKey();

            if (oResult.IsSuccess)
                oResult = oResult + this.OpenModalWindow(this.PageUrl, 600, 500, "Register Hardware Configuration");

            return oResult;
        }

        protected override Result InitialLoad()
        {
            Result oResult = Welririx.Core.Result.Success;
            oResult = oResult + base.InitialLoad();
            // The flag starts false on every initial load; only LoadDeviceClientReturn can set it
            // true.
            this.isHardwareEnabled = false;
            oResult = oResult + this.preloader();

            return oResult;
        }

        /// <summary>
        /// Queues client script that raises the LoadHWControl event against ebMachineName, matching
        /// the LoadHWControl handler below.
        /// </summary>
        private Result preloader()
        {
            Result oResult = Welririx.Core.Result.Success;
            oResult = oResult + this.Page.AddCommand(new CmdRenderScript("queueEvent(\"LoadHWControl\", \"ebMachineName\", null, null, false)"));
            return oResult;
        }

        #region Event Handlers
        /// <summary>
        /// Entry point for the queued client event; delegates to LoadDeviceClient.
        /// </summary>
        public Result LoadHWControl()
        {
            Result oResult = Welririx.Core.Result.Success;
            oResult = oResult + this.LoadDeviceClient();
            return oResult;
        }

        /// <summary>
        /// Asks the browser's MACHINE device for machine information. The reply is routed by name
        /// to OnUpdateMachineInformationReturn on this applet type, tied to this view instance.
        /// </summary>
        public Result OnUpdateMachineInformation()
        {
            Result oResult = Welririx.Core.Result.Success;
            DeviceCommand oCommand = new DeviceCommand("MACHINE", "GetMachineInformation", null);
            string sCommand = DeviceControlUtilities.Serialize(oCommand);
            this.Page.AddCommand(new Welririx.UI.Web.Controls.CmdSendDeviceClientCommand(this.VContext.InstanceId, "Welririx.Cashiering.RegisterHardwareApplet", "OnUpdateMachineInformationReturn", "MACHINE", sCommand));
            return oResult;

        }

        /// <summary>
        /// Blanks the machine name, MAC id and CPU serial, then saves the register at once.
        /// </summary>
        public Result OnClearMachineInformation()
        {
            Result oResult = Welririx.Core.Result.Success;
            this.oCashRegister.MachineName = String.Empty;
            this.oCashRegister.MacID = String.Empty;
            this.oCashRegister.CPUSerial = String.Empty;
            oResult = oResult + this.oCashRegister.Update();
            return oResult;
        }

        /// <summary>
        /// A null response is ignored. A machine information reply overwrites the three machine
        /// fields and saves; any other response type has its TestResponse text shown in a message
        /// box.
        /// </summary>
        public Result OnUpdateMachineInformationReturn(string response)
        {
            Result oResult = Welririx.Core.Result.Success;

            if (response != null)
            {
                DeviceResponse oResponse = DeviceControlUtilities.Deserialize(response) as DeviceResponse;
                if (oResponse is MachineInformationResponse)
                {
                    Infor.Devices.MachineInformationResponse oMachineResponse = (MachineInformationResponse)oResponse;

                    this.oCashRegister.MachineName = oMachineResponse.MachineName;
                    this.oCashRegister.MacID = oMachineResponse.MACID;
                    this.oCashRegister.CPUSerial = oMachineResponse.CPUSerial;
                    oResult = oResult + this.oCashRegister.Update();
                }
                else
                    this.OpenMessageBox(oResponse.TestResponse);
            }

            return oResult;
        }

        /// <summary>
        /// Saves the register with its current values straight away, without the page control
        /// validation that DefaultUpdateRule runs.
        /// </summary>
        public Result OnChangeRegisterValidation()
        {
            Result oResult = Welririx.Core.Result.Success;
            oResult = oResult + this.oCashRegister.Update();
            return oResult;
        }

        #endregion

        #region Methods
        /// <summary>
        /// Marks hardware as disabled until the client answers, then asks the browser to load the
        /// device client, naming LoadDeviceClientReturn as the callback.
        /// </summary>
        public Result LoadDeviceClient()
        {
            Result oResult = Welririx.Core.Result.Success;

            this.isHardwareEnabled = false;

            this.Page.AddCommand(new Welririx.UI.Web.Controls.CmdLoadDeviceClient(this.VContext.InstanceId, "Welririx.Cashiering.RegisterHardwareApplet", "LoadDeviceClientReturn"));

            return oResult;
        }

        /// <summary>
        /// Stores the client's load outcome in the flag. On failure only a warning is shown. On
        /// success the update label is enabled under both its plain and decorated names, and the
        /// test and sync buttons are enabled on the client.
        /// </summary>
        public Result LoadDeviceClientReturn(bool isLoaded)
        {
            Result oResult = Welririx.Core.Result.Success;
            this.isHardwareEnabled = isLoaded;
            if (!isLoaded)
                oResult = oResult + this.OpenMessageBox("Warning: Device control could not be loaded.");
            else
            {
                oResult = oResult + this.SetControlAttribute("lblUpdateRegInfo", "InfoViewerEnable", true);
                oResult = oResult + this.SetControlAttribute(this.GetDecoratedName("lblUpdateRegInfo"), "InfoViewerEnable", true);
                oResult = oResult + this.Page.AddCommand(new CmdSetControlAttribute("btnTestDevice", "enabled", true));
                oResult = oResult + this.Page.AddCommand(new CmdSetControlAttribute("btnSyncDevice", "enabled", true));
            }

            return oResult;
        }

        /// <summary>
        /// Testing needs the flag set; if it is false, a message says testing is disabled. With the
        /// flag set but no hardware grid found, nothing happens, and with no row selected the user
        /// is asked to pick one. Otherwise the selected hardware setup is loaded by key, and a
        /// TestDevice command goes to the device named by its DeviceName, with the reply sent to
        /// OnTestDeviceReturn.
        /// </summary>
        public Result OnTestDevice()
        {
            Result oResult = Welririx.Core.Result.Success;

            GridState poGrid = this.GetControlValueContaining("gdPOSHardware") as GridState;
            if (this.isHardwareEnabled)
            {
                if (poGrid != null)
                {
                    if (poGrid.SelectedKey != null)
                    {
                        IRegisterHardwareSetup oHardwareSetup = ServerApplication.NewComponent("Welririx.Cashiering.RegisterHardwareSetup", this.CurrentUser) as IRegisterHardwareSetup;
                        oHardwareSetup.RegisterHardwareSetupKey = Convert.ToInt32(poGrid.SelectedKey);
                        oResult = oResult + oHardwareSetup.LoadByKey();

                        string sDeviceName = oHardwareSetup.DeviceName;
                        DeviceCommand oCommand = new DeviceCommand(sDeviceName, "TestDevice", null);
                        string sCommand = DeviceControlUtilities.Serialize(oCommand);

                        oResult = oResult + this.Page.AddCommand(new Welririx.UI.Web.Controls.CmdSendDeviceClientCommand(this.VContext.InstanceId, "Welririx.Cashiering.RegisterHardwareApplet", "OnTestDeviceReturn", sDeviceName, sCommand));
                    }
                    else
                        oResult = oResult + this.OpenMessageBox("Select a device setup to test.");
                }
            }
            else
            {
                oResult = oResult + this.OpenMessageBox("Hardware control not loaded in browser. Testing is disabled.");
            }
            return oResult;
        }

        /// <summary>
        /// Shows the device's TestResponse text in a 400 by 500 OK box titled Device Test Results;
        /// a null response shows nothing.
        /// </summary>
        public Result OnTestDeviceReturn(string response)
        {
            Result oResult = Welririx.Core.Result.Success;
            if (response != null)
            {
                DeviceResponse oResponse = DeviceControlUtilities.Deserialize(response) as DeviceResponse;
                oResult = oResult + this.OpenMessageBox(oResponse.TestResponse, CmdShowMessageBox.MessageBoxType.OK, 400, 500, false, "Device Test Results", null);
            }

            return oResult;
        }

        /// <summary>
        /// Opens the formula popup as a child applet for the CashRegister type's ScannerFormula
        /// field, with OnPopupClosed called when it closes.
        /// </summary>
        public Result OpenFormulaApplet()
        {
            //type = Welririx.Cashiering.CashRegister
            //field = “ScannerFormula”
            Result oResult = Welririx.Core.Result.Success;

            oResult = oResult + this.CallChildApplet("Welririx.Cashiering.FormulaPopUpApplet",
                                                                new EventDelegate(this.OnPopupClosed),
                                                                true,
                                                                "Welririx.Cashiering.CashRegister",
                                                                "ScannerFormula",
                                                                -1,
                                                                "Formula Popup",
                                                                0,
                                                                0,
                                                                0);
            return oResult;
        }

        /// <summary>
        /// Expects the popup's GridState as the first argument; anything else, or a grid with no
        /// selection, leaves the register untouched.
        /// </summary>
        public Result OnPopupClosed(params object[] val)
        {
            Result oResult = Result.Success;

            if (val != null && val.Length > 0 && val[0] is GridState)
            {
                GridState poGrid = val[0] as GridState;
                if (poGrid != null && poGrid.SelectedKey != null)
                {
                    // int.Parse throws if the selected key is not an integer. Only keys above 1
                    // are taken, so a selection of 1 or 0 keeps the current formula, while 7 loads
                    // event handler 7 and assigns it.
                    int intHandlerKey = int.Parse(poGrid.SelectedKey.ToString());
                    //if the selected key is greater than one, 
                    //replace the current key with the new selected key
                    if (intHandlerKey > 1)
                    {
                        IEventHandler poHandler = this.NewComponent("Welririx.Core.EventHandler", this.CurrentUser) as IEventHandler;
                        if (poHandler != null)
                        {
                            poHandler.HandlerKey = intHandlerKey;
                            oResult = oResult + poHandler.LoadByKey();
                            // The assignment is held in memory only; it is saved when a later
                            // Update on the register runs, as in DefaultUpdateRule.
                            this.oCashRegister.ScannerFormulaKey = poHandler;
                        }
                    }
                }
            }
            return oResult;
        }

        #endregion 

        #region Events
        /// <summary>
        /// Saves only when page control validation passes; if it fails, nothing is saved and
        /// Success is returned. After a successful save the view is marked clean and the client is
        /// told the update succeeded, and that command's result replaces the save result.
        /// </summary>
        public override Result DefaultUpdateRule()
        {
            Result oResult = Welririx.Core.Result.Success;
            
            if (base.ValidatePageControls())
            {
                oResult = oResult + this.oCashRegister.Update();

                if (oResult.IsSuccess)
                {
                    this.IsClean = true;
                    oResult = this.Page.AddCommand(new CmdUpdateRecordSuccess());
                }
            }
            return oResult;
        }

        /// <summary>
        /// Switches the view's btnEdit button to its alternate state, whatever editID is passed.
        /// </summary>
        public override Result InfoEditButtonClicked(string editID)
        {
            Result oResult = Welririx.Core.Result.Success;
            if (oResult.IsSuccess)
                oResult = this.Page.AddCommand(new CmdSetInternalButtonAlternateState(this.VContext.ViewID, "btnEdit", true));
            return oResult;
        }

        /*
         * SYSDEV-15505
         * This process is to bring in the clientside devices that were setup in the PIP 
         * and bring that information into the clients Cashiering module
         * in the register hardware page.
         * New devices are added and devices no longer on the client are deleted.
         */
        public Result AutoDetectDevices()
        {
            // Asks for YES/NO confirmation first; the sync itself starts in OnConfirmAutoDetect.
            Result oResult = Welririx.Core.Result.Success;

            oResult = oResult + this.OpenMessageBox("Sync client device configuration?",
                                new EventDelegate(this.OnConfirmAutoDetect),
                                CmdShowMessageBox.MessageBoxButton.YESNO);

            return oResult;
        }

        public Result OnConfirmAutoDetect(params Object[] args)
        {
            Result oResult = Welririx.Core.Result.Success;
            if (args != null && args.Length > 0)
            {
                // The answer is upper-cased before comparing with YES, so case does not matter;
                // any other answer, or no arguments, ends without contacting the client.
                string sClicked = args[0].ToString();
                if (sClicked.ToUpper() == "YES")
                {
                    // Sends the same machine information request as OnUpdateMachineInformation,
                    // but routes the reply to OnAutoDetectDevicesReturn.
                    DeviceCommand oCommand = new DeviceCommand("MACHINE", "GetMachineInformation", null);
                    string sCommand = DeviceControlUtilities.Serialize(oCommand);
                    oResult = oResult + this.Page.AddCommand(new Welririx.UI.Web.Controls.CmdSendDeviceClientCommand(this.VContext.InstanceId, "Welririx.Cashiering.RegisterHardwareApplet", "OnAutoDetectDevicesReturn", "MACHINE", sCommand));
                }
            }

            return oResult;
        }

        /// <summary>
        /// Reconciles the register's hardware setup records with the client's configured devices by
        /// name. For example, client devices MSR and PRINTER against server records PRINTER and
        /// DRAWER add a disabled MSR record of type MSR, keep PRINTER and delete DRAWER. A null
        /// response does nothing; a wrong response type or missing device settings shows a sync
        /// failure message.
        /// </summary>
        public Result OnAutoDetectDevicesReturn(string response)
        {
            Result oResult = Welririx.Core.Result.Success;
            if (response != null)
            {
                DeviceResponse oResponse = DeviceControlUtilities.Deserialize(response) as DeviceResponse;
                if (oResponse is MachineInformationResponse)
                {
                    Infor.Devices.MachineInformationResponse oMachineResponse = (MachineInformationResponse)oResponse;

                    if (oMachineResponse.DeviceSettings != null && oMachineResponse.DeviceSettings.DeviceConfigCollection != null)
                    {
                        //Compile device list from client
                        ArrayList deviceList = new ArrayList();
                        foreach (Infor.Devices.DeviceInfo clientDevice in oMachineResponse.DeviceSettings.DeviceConfigCollection)
                        {
                            deviceList.Add(clientDevice.DeviceName);

                            bool deviceExists = false;
                            // Names are compared with ==, so matching is exact and case-sensitive.
                            foreach (IRegisterHardwareSetup serverDevice in this.oCashRegister.RegisterHardwareSetups)
                            {
                                if (serverDevice.DeviceName == clientDevice.DeviceName)
                                {
                                    deviceExists = true;
                                    break;
                                }
                            }

                            //New device detected from client
                            if (deviceExists == false)
                            {
                                IRegisterHardwareSetup oHardwareSetup = ServerApplication.NewComponent("Welririx.Cashiering.RegisterHardwareSetup", this.CurrentUser) as IRegisterHardwareSetup;
                                oHardwareSetup.CashRegister = this.oCashRegister;
                                oHardwareSetup.DeviceName = clientDevice.DeviceName;
                                // New records start disabled, with their type derived from the
                                // device name and their description taken from the client.
                                oHardwareSetup.IsEnabled = false;
                                oHardwareSetup.POSHardwareType = GetDeviceType(clientDevice.DeviceName);
                                oHardwareSetup.ServiceObjectDescription = clientDevice.Description;
                                oResult = oResult + oHardwareSetup.Add();
                            }
                        }

                        //Check if server device was removed in client
                        foreach (IRegisterHardwareSetup serverDevice in this.oCashRegister.RegisterHardwareSetups)
                        {
                            // Every client name is in deviceList before this pass, so records
                            // added above cannot be deleted here.
                            if (!deviceList.Contains(serverDevice.DeviceName))
                            {
                                // Each deletion loads a fresh component by the record's key and
                                // deletes through it.
                                IRegisterHardwareSetup oHardwareSetup = ServerApplication.NewComponent("Welririx.Cashiering.RegisterHardwareSetup", this.CurrentUser) as IRegisterHardwareSetup;
                                oHardwareSetup.RegisterHardwareSetupKey = serverDevice.RegisterHardwareSetupKey;
                                oResult = oResult + oHardwareSetup.LoadByKey();
                                oResult = oResult + oHardwareSetup.Delete();
                            }
                        }

                        // Reloads the register so its hardware setups reflect the adds and
                        // deletes, then refreshes the hardware grid if one is found.
                        oResult = oResult + this.oCashRegister.LoadByKey();
                        GridState poGrid = this.GetControlValueContaining("gdPOSHardware") as GridState;
                        if (poGrid != null)
                            poGrid.Refresh(true);
                    }
                    else
                        oResult = oResult + this.OpenMessageBox("Incorrect device response type. Device configuration sync failed.");
                }
                else
                    oResult = oResult + this.OpenMessageBox("Incorrect device response type. Device configuration sync failed.");
            }

            return oResult;
        }

        /// <summary>
        /// Maps a device name to a hardware type by exact, case-sensitive match on five names;
        /// anything else, including null or a lower-case msr, gives Other.
        /// </summary>
        public POSHardwaretype GetDeviceType(string deviceName)
        {
            POSHardwaretype oType = POSHardwaretype.Other;
            switch (deviceName)
            {
                case "MSR":
                    oType = POSHardwaretype.MSR;
                    break;
                case "MICR":
                    oType = POSHardwaretype.MICR;
                    break;
                case "DRAWER":
                    oType = POSHardwaretype.DRAWER;
                    break;
                case "DISPLAY":
                    oType = POSHardwaretype.DISPLAY;
                    break;
                case "PRINTER":
                    oType = POSHardwaretype.PRINTER;
                    break;
            }

            return oType;
        }

        #endregion
    }
}
