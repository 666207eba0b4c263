<%-- Stands in for the maker's platform (Welririx): the page editor. --%>
<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" Title="Page Editor" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Platform" %>
<wx:Label runat="server" ID="lblClassName" Text="" />
<wx:NavigationBar runat="server" ID="PageNav">
    <wx:Button runat="server" ID="btnClose" Text="Close" OnClick="OnClose" />
</wx:NavigationBar>
