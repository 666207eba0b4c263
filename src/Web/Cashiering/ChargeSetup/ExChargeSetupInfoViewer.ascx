<%@ Control Language="C#" Inherits="Welririx.Cashiering.ExChargeSetupInfoViewer" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Platform" %>
<wx:GroupArea runat="server" ID="gaInformation" Text="Charge Information">
    <wx:EditBox runat="server" ID="ebChgGroup" Label="Charge Group" Bind="ChargeSetup.ChargeGroup.Code" />
    <wx:EditBox runat="server" ID="ebChgType" Label="Charge Type" Bind="ChargeSetup.ChargeType" Required="true" Enabled="false" />
    <wx:EditBox runat="server" ID="ebChgDescription" Label="Description" Bind="ChargeSetup.Description" />
    <wx:EditBox runat="server" ID="ebTitleText" Label="Title" Bind="ChargeSetup.TitleText" />
    <wx:EditBox runat="server" ID="ebBudgetNumber" Label="Budget Number" Bind="ChargeSetup.BudgetNumber.Code" />
    <wx:EditBox runat="server" ID="ebAccessID" Label="Access ID" Enabled="false" />
    <wx:EditBox runat="server" ID="ebEffDate" Label="Effective Date" Bind="ChargeSetup.EffectiveDate" />
    <wx:EditBox runat="server" ID="ebExpDate" Label="Expire Date" Bind="ChargeSetup.ExpireDate" />
    <wx:EditBox runat="server" ID="ebChargeAmount" Label="Amount" Bind="ChargeSetup.ChargeAmount" />
</wx:GroupArea>
<wx:GroupBox runat="server" ID="GroupBox1" Text="Options">
    <wx:CheckBox runat="server" ID="chkChgByQuantity" Label="Charge by Quantity" Bind="ChargeSetup.IsSoldByQuantity" />
    <wx:CheckBox runat="server" ID="chkEscrowDeposit" Label="Escrow Deposit" Bind="ChargeSetup.IsEscrowDeposit" OnChange="OnEscrowDepositSelect" />
    <wx:CheckBox runat="server" ID="chkTaxable" Label="Taxable" Bind="ChargeSetup.IsTaxable" OnChange="OnTaxableSelect" />
    <wx:EditBox runat="server" ID="ebNSTaxRate" Label="Non-standard Tax Rate" Bind="ChargeSetup.NonStandardTaxRate" Visible="false" />
    <wx:CheckBox runat="server" ID="chkPartialPayAllowed" Label="Partial Payment Allowed" Bind="ChargeSetup.IsPartialPayAllowed" />
    <wx:CheckBox runat="server" ID="chkOverpaymentAllowed" Label="Overpayment Allowed" Bind="ChargeSetup.IsOverpaymentAllowed" />
    <wx:CheckBox runat="server" ID="cbMenuDisplay" Label="Display in Menu" Bind="ChargeSetup.IsMenuDisplay" />
    <wx:CheckBox runat="server" ID="chkIsContactRequired" Label="Contact Required" Bind="ChargeSetup.IsContactRequired" />
</wx:GroupBox>
<wx:GroupBox runat="server" ID="gbTenderType" Text="Tender Allowed">
    <wx:CheckBox runat="server" ID="ChkCash" Label="Cash" Bind="ChargeSetup.IsCashAllowed" />
    <wx:CheckBox runat="server" ID="chkCheck" Label="Check" Bind="ChargeSetup.IsCheckAllowed" />
    <wx:CheckBox runat="server" ID="chkCredit" Label="Credit Card" Bind="ChargeSetup.IsCreditAllowed" />
    <wx:CheckBox runat="server" ID="chkDebit" Label="Debit Card" Bind="ChargeSetup.IsDebitAllowed" />
    <wx:CheckBox runat="server" ID="ChkEscrow" Label="Escrow" Bind="ChargeSetup.IsEscrowAllowed" />
    <wx:CheckBox runat="server" ID="ChkMisc" Label="Miscellaneous" Bind="ChargeSetup.IsMiscAllowed" />
</wx:GroupBox>
<wx:GroupBox runat="server" ID="gaExtChargeInfo" Text="External Charge">
    <wx:EditBox runat="server" ID="ebSearchPage" Label="Search Page" Bind="ChargeSetup.SearchDetail.ClassName" OnPopup="OnPopupWindowOpen" />
    <wx:EditBox runat="server" ID="ebConversionFormula" Label="Conversion Formula" Bind="ChargeSetup.ConversionFormula.HandlerDisplayName" OnPopup="OnPopupWindowOpen" />
    <wx:EditBox runat="server" ID="ebPaymentFormula" Label="Payment Formula" Bind="ChargeSetup.PaymentFormula.HandlerDisplayName" OnPopup="OnPopupWindowOpen" />
    <wx:EditBox runat="server" ID="ebReversalFormula" Label="Reversal Formula" Bind="ChargeSetup.ReversalFormula.HandlerDisplayName" OnPopup="OnPopupWindowOpen" />
</wx:GroupBox>
<wx:GroupBox runat="server" ID="GroupBox2" Text="Comments">
    <wx:HTMLComments runat="server" ID="ChgComments" Label="Comments" Bind="ChargeSetup.Comments" />
</wx:GroupBox>
