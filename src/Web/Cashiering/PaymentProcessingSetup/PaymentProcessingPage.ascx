<%@ Control Language="C#" Inherits="Welririx.Cashiering.PaymentProcessingPage" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Platform" %>
<wx:EditBox runat="server" ID="ebName" Label="Payment Server Name" Bind="PaymentProcessing.Name" Required="true" />
