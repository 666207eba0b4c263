<%@ Control Language="C#" Inherits="Welririx.Cashiering.MerchantAccountPage" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Platform" %>
<wx:EditBox runat="server" ID="ebAccountName" Label="Account Name" Bind="MerchantAccount.AccountName" Required="true" />
<wx:DropDownBox runat="server" ID="ddGateWay" Label="Payment Gateway Provider" Bind="MerchantAccount.PaymentGatewayProvider" OnChange="OnSelectGatewayProviderRule" />
<wx:EditBox runat="server" ID="ebPaymentFormula" Label="Authorize Payment Formula" Bind="MerchantAccount.AuthorizePaymentFormula.HandlerDisplayName" OnPopup="OpenPaymentFormula" />
<wx:EditBox runat="server" ID="ebReverseFormula" Label="Reverse Payment Formula" Bind="MerchantAccount.ReversePaymentFormula.HandlerDisplayName" OnPopup="OpenReverseFormula" />
<wx:CheckBox runat="server" ID="cbChecking" Label="Checking" Bind="MerchantAccount.IsChecking" OnSelect="CheckingAccountTypeSelectedRule" OnDeselect="CheckingAccountTypeDeselectedRule" />
<wx:CheckBox runat="server" ID="cbCredit" Label="Credit" Bind="MerchantAccount.IsCredit" OnSelect="CreditAccountTypeSelectedRule" OnDeselect="CreditAccountTypeDeselectedRule" />
<wx:EditBox runat="server" ID="ebEditPassword" Label="Password" Masked="true" OnPopup="onEditPassword" />
