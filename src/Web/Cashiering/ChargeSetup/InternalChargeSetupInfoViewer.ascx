<%@ Control Language="C#" Inherits="Welririx.Cashiering.InternalChargeSetupInfoViewer" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Platform" %>
<wx:GroupArea runat="server" ID="gaInformation" Text="Charge Information">
    <wx:EditBox runat="server" ID="ebChgType" Label="Charge Type" Bind="ChargeSetup.ChargeType" Required="true" Enabled="false" />
    <wx:EditBox runat="server" ID="ebChgDescription" Label="Description" Bind="ChargeSetup.Description" />
    <wx:EditBox runat="server" ID="ebEffDate" Label="Effective Date" Bind="ChargeSetup.EffectiveDate" />
    <wx:EditBox runat="server" ID="ebExpDate" Label="Expire Date" Bind="ChargeSetup.ExpireDate" />
    <wx:EditBox runat="server" ID="ebChargeAmount" Label="Amount" Bind="ChargeSetup.ChargeAmount" Enabled="false" />
</wx:GroupArea>
<wx:GroupBox runat="server" ID="GroupBox1" Text="Options">
    <wx:CheckBox runat="server" ID="chkPartialPayAllowed" Label="Partial Payment Allowed" Bind="ChargeSetup.IsPartialPayAllowed" />
    <wx:CheckBox runat="server" ID="chkOverpaymentAllowed" Label="Overpayment Allowed" Bind="ChargeSetup.IsOverpaymentAllowed" />
    <wx:CheckBox runat="server" ID="ChkCash" Label="Cash" Bind="ChargeSetup.IsCashAllowed" Enabled="false" />
    <wx:CheckBox runat="server" ID="chkCheck" Label="Check" Bind="ChargeSetup.IsCheckAllowed" Enabled="false" />
    <wx:CheckBox runat="server" ID="chkCredit" Label="Credit Card" Bind="ChargeSetup.IsCreditAllowed" Enabled="false" />
    <wx:CheckBox runat="server" ID="chkDebit" Label="Debit Card" Bind="ChargeSetup.IsDebitAllowed" Enabled="false" />
</wx:GroupBox>
<wx:GroupBox runat="server" ID="GroupBox2" Text="Comments">
    <wx:HTMLComments runat="server" ID="ChgComments" Label="Comments" Bind="ChargeSetup.Comments" />
</wx:GroupBox>
