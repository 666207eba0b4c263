<%-- Stands in for the maker's platform (Welririx): names a formula. --%>
<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" Title="Formula" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Platform" %>
<wx:EditBox runat="server" ID="ebDisplayName" Label="Formula Name" Required="true" />
<wx:NavigationBar runat="server" ID="PageNav">
    <wx:Button runat="server" ID="btnOK" Text="OK" OnClick="OnOK" />
    <wx:Button runat="server" ID="btnCancel" Text="Cancel" OnClick="OnCancel" />
</wx:NavigationBar>
