<%@ Page Language="C#" Inherits="Welririx.Cashiering.ReceiptNumberFormulaGrid" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Platform" %>
<wx:Grid runat="server" ID="CalcGrid" KeyColumn="intName" OnAdd="CodeNewCalculation" OnEdit="EditCalculation" OnDelete="OnDeleteCalculation">
    <wx:GridColumn runat="server" ID="dispName" Field="dispName" Text="Formula" />
    <wx:GridColumn runat="server" ID="intName" Field="intName" Text="Key" />
</wx:Grid>
<wx:NavigationBar runat="server" ID="PageNavBar">
    <wx:Button runat="server" ID="button1" Text="Select" OnClick="OnNavSelect" />
    <wx:Button runat="server" ID="button2" Text="New" OnClick="CodeNewCalculation" />
    <wx:Button runat="server" ID="button3" Text="Close" OnClick="OnCloseRule" />
</wx:NavigationBar>
