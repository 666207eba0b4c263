<%@ Page Language="C#" Inherits="Welririx.Cashiering.NewRecordSwapPage" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Platform" %>
<wx:NavigationBar runat="server" ID="PageNav">
    <wx:Button runat="server" ID="btnSave" Text="Save" CausesValidation="true" OnClick="DefaultSaveRule" />
    <wx:Button runat="server" ID="btnCancel" Text="Cancel" OnClick="onCloseAddWindow" />
</wx:NavigationBar>
<wx:UserControlContainer runat="server" ID="uccPageSwap" />
<wx:UserControlContainer runat="server" ID="uccPageSetup" />
