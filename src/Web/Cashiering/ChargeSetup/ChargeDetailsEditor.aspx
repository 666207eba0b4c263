<%@ Page Language="C#" Inherits="Welririx.Cashiering.ChargeDetailsEditor" Title="Application Detail Types" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Platform" %>
<wx:Grid runat="server" ID="DetailTypeGrid" KeyColumn="CashieringDetailType.CashieringDetailTypeKey" OnSelect="OnRowSelected" OnDoubleClick="OnGridSelect">
    <wx:GridColumn runat="server" ID="gdcKey" Field="CashieringDetailType.CashieringDetailTypeKey" Text="Key" />
    <wx:GridColumn runat="server" ID="gdcDescription" Field="CashieringDetailType.Description" Text="Description" />
    <wx:GridColumn runat="server" ID="gdcPagePath" Field="CashieringDetailType.PagePath" Text="Page Path" />
    <wx:GridColumn runat="server" ID="gdcClassName" Field="CashieringDetailType.ClassName" Text="Class Name" />
    <wx:GridColumn runat="server" ID="gdcAccessId" Field="CashieringDetailType.AccessId" Text="Access Id" />
</wx:Grid>
<wx:NavigationBar runat="server" ID="nbDetail">
    <wx:Button runat="server" ID="NavBarSelectButton" Text="Select" OnClick="OnSelect" />
    <wx:Button runat="server" ID="btnClose" Text="Close" OnClick="CloseView" />
</wx:NavigationBar>
<wx:GroupBox runat="server" ID="Groupbox2" Text="Detail Type" Visible="false">
    <wx:EditBox runat="server" ID="ebDescription" Label="Description" Visible="false" />
    <wx:EditBox runat="server" ID="ClassName" Label="Class Name" Visible="false" />
    <wx:EditBox runat="server" ID="Path" Label="Path" Visible="false" />
    <wx:EditBox runat="server" ID="ebConditionFormula" Label="Condition Formula" Visible="false" />
    <wx:EditBox runat="server" ID="ebConditionFormulaKey" Label="Condition Formula Key" Visible="false" />
    <wx:EditBox runat="server" ID="ebOrderNo" Label="Order" Visible="false" />
    <wx:EditBox runat="server" ID="ebProcessState" Label="Process State" Visible="false" />
    <wx:EditBox runat="server" ID="ebEffectiveDate" Label="Effective Date" Visible="false" />
    <wx:EditBox runat="server" ID="ebExpireDate" Label="Expire Date" Visible="false" />
    <wx:CheckBox runat="server" ID="cbStartup" Label="Startup" Visible="false" />
</wx:GroupBox>
