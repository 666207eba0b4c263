<%@ Control Language="C#" Inherits="Welririx.Cashiering.CashRegisterPage" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Platform" %>
<wx:EditBox runat="server" ID="ebRegisterID" Label="Register ID" Bind="CashRegister.RegisterID" Required="true" />
<wx:EditBox runat="server" ID="ebRegisterGroup" Label="Register Group" Bind="CashRegister.RegisterGroupSetupKey.RegisterGroup" OnPopup="OnRegisterGroupClicked" OnChange="OnRegisterGroupChange" />
<wx:EditBox runat="server" ID="ebEffectiveDate" Label="Effective Date" Bind="CashRegister.EffectiveDate" />
<wx:EditBox runat="server" ID="ebExpireDate" Label="Expire Date" Bind="CashRegister.ExpireDate" />
<wx:CheckBox runat="server" ID="cbIsCheckAllowed" Label="Check" Bind="CashRegister.CheckSetup.IsTenderAllowed" />
<wx:CheckBox runat="server" ID="cbIsCheckOpenCashDrawer" Label="Open cash drawer" Bind="CashRegister.CheckSetup.IsOpendrawerOnTransaction" />
<wx:DropDownBox runat="server" ID="ddbCheckMA" Label="Check merchant account" />
<wx:CheckBox runat="server" ID="cbIsDebitAllowed" Label="Debit" Bind="CashRegister.DebitSetup.IsTenderAllowed" />
<wx:CheckBox runat="server" ID="cbIsDebitOpenCashDrawer" Label="Open cash drawer" Bind="CashRegister.DebitSetup.IsOpendrawerOnTransaction" />
<wx:CheckBox runat="server" ID="cbIsCreditAllowed" Label="Credit" Bind="CashRegister.CreditSetup.IsTenderAllowed" />
<wx:CheckBox runat="server" ID="cbIsCreditOpenCashDrawer" Label="Open cash drawer" Bind="CashRegister.CreditSetup.IsOpendrawerOnTransaction" />
<wx:DropDownBox runat="server" ID="ddbCreditMA" Label="Credit merchant account" />
<wx:CheckBox runat="server" ID="cbIsCashAllowed" Label="Cash" Bind="CashRegister.CashSetup.IsTenderAllowed" />
<wx:CheckBox runat="server" ID="cbIsCashOpenCashDrawer" Label="Open cash drawer" Bind="CashRegister.CashSetup.IsOpendrawerOnTransaction" />
<wx:CheckBox runat="server" ID="cbIsEscrowAllowed" Label="Escrow" Bind="CashRegister.EscrowSetup.IsTenderAllowed" />
<wx:CheckBox runat="server" ID="cbIsEscrowOpenCashDrawer" Label="Open cash drawer" Bind="CashRegister.EscrowSetup.IsOpendrawerOnTransaction" />
<wx:CheckBox runat="server" ID="cbIsMiscAllowed" Label="Miscellaneous" Bind="CashRegister.MiscSetup.IsTenderAllowed" />
<wx:CheckBox runat="server" ID="cbIsMiscOpenCashDrawer" Label="Open cash drawer" Bind="CashRegister.MiscSetup.IsOpendrawerOnTransaction" />
<wx:Button runat="server" ID="btnRefreshMA" Text="Reset Merchant Accounts" OnClick="RefreshMerchantAccount" />
<wx:EditBox runat="server" ID="ebMachineName" Label="Machine Name" Bind="CashRegister.MachineName" />
<wx:EditBox runat="server" ID="ebMacID" Label="MAC Address" Bind="CashRegister.MacID" />
<wx:EditBox runat="server" ID="ebCPUSeial" Label="CPU Serial" Bind="CashRegister.CPUSerial" />
<wx:Button runat="server" ID="btnRegisterHardware" Text="Register Hardware" OnClick="onRegisterHardwareClicked" />
