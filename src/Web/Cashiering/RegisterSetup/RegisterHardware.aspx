<%@ Page Language="C#" Inherits="Welririx.Cashiering.RegisterHardware" Title="Register Hardware Configuration" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Platform" %>
<wx:EditBox runat="server" ID="ebMachineName" Label="Machine Name" Bind="CashRegister.MachineName" OnChange="OnChangeRegisterValidation" />
<wx:EditBox runat="server" ID="ebMacID" Label="MAC Address" Bind="CashRegister.MacID" OnChange="OnChangeRegisterValidation" />
<wx:EditBox runat="server" ID="ebCPUSeial" Label="CPU Serial" Bind="CashRegister.CPUSerial" OnChange="OnChangeRegisterValidation" />
<wx:Label runat="server" ID="lblUpdateRegInfo" Text="Update machine information" OnClick="OnUpdateMachineInformation" />
<wx:Label runat="server" ID="lblClearRegInfo" Text="Clear machine information" OnClick="OnClearMachineInformation" />
<wx:EditBox runat="server" ID="ebScannerFormula" Label="Scanner Formula" Bind="CashRegister.ScannerFormulaKey.HandlerDisplayName" OnPopup="OpenFormulaApplet" />
<wx:Grid runat="server" ID="gdPOSHardware" Bind="CashRegister.RegisterHardwareSetups" KeyColumn="RegisterHardwareSetupKey">
    <wx:GridColumn runat="server" ID="gdcDeviceName" Field="DeviceName" Text="Device" />
    <wx:GridColumn runat="server" ID="gdcHardwareType" Field="POSHardwareType" Text="Type" />
    <wx:GridColumn runat="server" ID="gdcDescription" Field="ServiceObjectDescription" Text="Description" />
    <wx:GridColumn runat="server" ID="gdcEnabled" Field="IsEnabled" Text="Enabled" />
</wx:Grid>
<wx:Button runat="server" ID="btnTestDevice" Text="Test Device" OnClick="OnTestDevice" Enabled="false" />
<wx:Button runat="server" ID="btnSyncDevice" Text="Sync Devices" OnClick="AutoDetectDevices" Enabled="false" />
<wx:NavigationBar runat="server" ID="PageNav">
    <wx:Button runat="server" ID="btnEdit" Text="Edit" OnClick="InfoEditButtonClicked" />
    <wx:Button runat="server" ID="btnUpdate" Text="Update" OnClick="DefaultUpdateRule" />
</wx:NavigationBar>
