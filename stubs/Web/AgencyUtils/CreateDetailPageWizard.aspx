<%-- Stands in for the maker's platform (Welririx): the new detail page wizard. --%>
<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" Title="Create Detail Page" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Platform" %>
<wx:EditBox runat="server" ID="ebNamespace" Label="Namespace" Required="true" />
<wx:EditBox runat="server" ID="ebClassName" Label="Class" Required="true" />
<wx:NavigationBar runat="server" ID="PageNav">
    <wx:Button runat="server" ID="btnBrowse" Text="Browse" OnClick="OnBrowse" />
    <wx:Button runat="server" ID="btnOK" Text="OK" OnClick="OnOK" />
    <wx:Button runat="server" ID="btnCancel" Text="Cancel" OnClick="OnCancel" />
</wx:NavigationBar>
