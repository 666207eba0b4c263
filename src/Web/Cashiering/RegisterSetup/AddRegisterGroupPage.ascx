<%@ Control Language="C#" Inherits="Welririx.Cashiering.AddRegisterGroupPage" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Platform" %>
<wx:EditBox runat="server" ID="ebGroupName" Label="Group Name" Bind="RegisterGroupSetup.RegisterGroup" Required="true" />
<wx:EditBox runat="server" ID="ebDescription" Label="Description" Bind="RegisterGroupSetup.Description" />
<wx:CheckBox runat="server" ID="cbIsCheckAllowed" Label="Check" Bind="RegisterGroupSetup.CheckSetup.IsTenderAllowed" />
<wx:CheckBox runat="server" ID="cbIsCheckOpenCashDrawer" Label="Open cash drawer" Bind="RegisterGroupSetup.CheckSetup.IsOpendrawerOnTransaction" />
<wx:DropDownBox runat="server" ID="ddbCheckMA" Label="Check merchant account" />
<wx:CheckBox runat="server" ID="cbIsDebitAllowed" Label="Debit" Bind="RegisterGroupSetup.DebitSetup.IsTenderAllowed" />
<wx:CheckBox runat="server" ID="cbIsDebitOpenCashDrawer" Label="Open cash drawer" Bind="RegisterGroupSetup.DebitSetup.IsOpendrawerOnTransaction" />
<wx:CheckBox runat="server" ID="cbIsCreditAllowed" Label="Credit" Bind="RegisterGroupSetup.CreditSetup.IsTenderAllowed" />
<wx:CheckBox runat="server" ID="cbIsCreditOpenCashDrawer" Label="Open cash drawer" Bind="RegisterGroupSetup.CreditSetup.IsOpendrawerOnTransaction" />
<wx:DropDownBox runat="server" ID="ddbCreditMA" Label="Credit merchant account" />
<wx:CheckBox runat="server" ID="cbIsCashAllowed" Label="Cash" Bind="RegisterGroupSetup.CashSetup.IsTenderAllowed" />
<wx:CheckBox runat="server" ID="cbIsCashOpenCashDrawer" Label="Open cash drawer" Bind="RegisterGroupSetup.CashSetup.IsOpendrawerOnTransaction" />
<wx:CheckBox runat="server" ID="cbIsEscrowAllowed" Label="Escrow" Bind="RegisterGroupSetup.EscrowSetup.IsTenderAllowed" />
<wx:CheckBox runat="server" ID="cbIsEscrowOpenCashDrawer" Label="Open cash drawer" Bind="RegisterGroupSetup.EscrowSetup.IsOpendrawerOnTransaction" />
<wx:CheckBox runat="server" ID="cbIsMiscAllowed" Label="Miscellaneous" Bind="RegisterGroupSetup.MiscSetup.IsTenderAllowed" />
<wx:CheckBox runat="server" ID="cbIsMiscOpenCashDrawer" Label="Open cash drawer" Bind="RegisterGroupSetup.MiscSetup.IsOpendrawerOnTransaction" />
