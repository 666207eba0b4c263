<%@ Page Language="C#" Inherits="Welririx.Cashiering.RegisterGroupSearch" Title="Register Group Search" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Platform" %>
<wx:GroupBox runat="server" ID="gbRegsiterGroupSearch" Text="Search">
    <wx:EditBox runat="server" ID="ebRegisterGroup" Label="Register Group" />
    <wx:Button runat="server" ID="button1" Text="Search" OnClick="DefaultSearchRule" />
    <wx:Button runat="server" ID="button2" Text="Clear" OnClick="DefaultClearRule" />
</wx:GroupBox>
<wx:Grid runat="server" ID="grdRegisterGroups" Bind="RegisterGroupSetupCollection" KeyColumn="RegisterGroupSetupKey">
    <wx:GridColumn runat="server" ID="gdcKey" Field="RegisterGroupSetupKey" Text="Key" />
    <wx:GridColumn runat="server" ID="gdcGroupName" Field="RegisterGroup" Text="Register Group" />
    <wx:GridColumn runat="server" ID="gdcGroupDescription" Field="Description" Text="Description" />
</wx:Grid>
<wx:NavigationBar runat="server" ID="NavigationBar1">
    <wx:Button runat="server" ID="button3" Text="Select" OnClick="DefaultSelectRule" />
    <wx:Button runat="server" ID="button4" Text="Cancel" OnClick="CloseView" />
    <wx:Button runat="server" ID="button5" Text="Help" Visible="false" />
</wx:NavigationBar>
