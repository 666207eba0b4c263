<%@ Page Language="C#" Inherits="Welririx.Cashiering.ChargeDetail" Title="Charge Details" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Platform" %>
<wx:RadioButtonArray runat="server" ID="rbaBldgDetail1" Default="1">
    <wx:DropDownItem Value="1" Text="Create a new search page" />
    <wx:DropDownItem Value="2" Text="Select the charge's search page" />
</wx:RadioButtonArray>
<wx:NavigationBar runat="server" ID="nbBldgDetail1">
    <wx:Button runat="server" ID="btnNext" Text="Next" OnClick="OnNext" />
    <wx:Button runat="server" ID="btnClose" Text="Close" OnClick="CloseView" />
</wx:NavigationBar>
