<%@ Page Language="C#" Inherits="Welririx.Cashiering.EditPassword" Title="Edit Password" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Platform" %>
<form id="form1" runat="server">
<wx:GroupArea runat="server" ID="GROUPAREA1">
    <wx:Label runat="server" ID="lDescrip" Text="Change the merchant account password." />
    <wx:EditBox runat="server" ID="orgPass" Label="Original Password" Masked="true" Enabled="false" />
    <wx:EditBox runat="server" ID="newPass1" Label="New Password" Masked="true" />
    <wx:EditBox runat="server" ID="newPass2" Label="Confirm New Password" Masked="true" />
    <wx:Label runat="server" ID="lUserNotice" Text="Enter the new password twice." />
</wx:GroupArea>
<wx:NavigationBar runat="server" ID="NavTop">
    <wx:Button runat="server" ID="btnPP" Text="" Visible="false" />
    <wx:Button runat="server" ID="Button1" Text="OK" OnClick="DefaultSaveRule" />
    <wx:Button runat="server" ID="Button2" Text="Cancel" OnClick="onCloseRule" />
</wx:NavigationBar>
</form>
