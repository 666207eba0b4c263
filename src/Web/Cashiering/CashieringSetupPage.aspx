<%@ Page Language="C#" Inherits="Welririx.Cashiering.CashieringSetupPage" Title="Cashiering Setup" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Platform" %>
<wx:NavigationBar runat="server" ID="PageNav">
    <wx:Button runat="server" ID="btnEdit" Text="Edit" OnClick="InfoEditButtonClicked" Enabled="false" />
    <wx:Button runat="server" ID="btnUpdate" Text="Update" CausesValidation="true" OnClick="DefaultUpdateRule" />
    <wx:Button runat="server" ID="btnClose" Text="Close" OnClick="onCloseRule" />
</wx:NavigationBar>
<wx:Tree runat="server" ID="trCashieringSetup" OnSelect="onSelectNode">
    <wx:TreeNodeWeb ID="ROOT" Text="ROOT">
        <wx:TreeNodeWeb ID="nodeGeneral_0_1" Text="General Settings" IconUrl="page" />
        <wx:TreeNodeWeb ID="nodeRegisterGroups_0_0" Text="Register Groups" IconUrl="folder">
            <wx:MenuCommand Text="Add Register Group" Event="onRegisterGroupsAdd" />
        </wx:TreeNodeWeb>
        <wx:TreeNodeWeb ID="nodeChargeSetups_0_0" Text="Charge Setups" IconUrl="folder" />
        <wx:TreeNodeWeb ID="nodePaymentProcessing_0_0" Text="Payment Processing" IconUrl="folder">
            <wx:MenuCommand Text="Add Payment Server" Event="onAddPaymentProcessing" />
        </wx:TreeNodeWeb>
    </wx:TreeNodeWeb>
</wx:Tree>
<wx:UserControlContainer runat="server" ID="uccDetailInfo" />
