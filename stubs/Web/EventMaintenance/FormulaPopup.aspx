<%-- Stands in for the maker's platform (Welririx): the formula popup. --%>
<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" Title="Formula Popup" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Platform" %>
<wx:Grid runat="server" ID="grdFormulas" KeyColumn="intName" OnSelect="OnSelect" OnAdd="OnNewFormula">
    <wx:GridColumn runat="server" ID="gdcDispName" Field="dispName" Text="Formula" />
    <wx:GridColumn runat="server" ID="gdcIntName" Field="intName" Text="Key" />
</wx:Grid>
<wx:NavigationBar runat="server" ID="PageNav">
    <wx:Button runat="server" ID="btnSelect" Text="Select" OnClick="OnSelect" />
    <wx:Button runat="server" ID="btnNew" Text="New" OnClick="OnNewFormula" />
    <wx:Button runat="server" ID="btnCancel" Text="Cancel" OnClick="OnCancel" />
</wx:NavigationBar>
