<%@ Control Language="C#" Inherits="Welririx.Cashiering.GeneralSettings" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Platform" %>
<wx:EditBox runat="server" ID="EBCoins1" Label="Coin 1 Value" Bind="CashieringSetup.Coin1" OnChange="onLeaveCoinCount" />
<wx:EditBox runat="server" ID="EBCoinNum1" Label="Coins per Roll" Default="0" OnChange="onLeaveCoinCount" />
<wx:EditBox runat="server" ID="EBCoinRolls1" Label="Roll Value" Bind="CashieringSetup.CoinRoll1" />
<wx:EditBox runat="server" ID="EBCoins2" Label="Coin 2 Value" Bind="CashieringSetup.Coin2" OnChange="onLeaveCoinCount" />
<wx:EditBox runat="server" ID="EBCoinNum2" Label="Coins per Roll" Default="0" OnChange="onLeaveCoinCount" />
<wx:EditBox runat="server" ID="EBCoinRolls2" Label="Roll Value" Bind="CashieringSetup.CoinRoll2" />
<wx:EditBox runat="server" ID="EBCoins3" Label="Coin 3 Value" Bind="CashieringSetup.Coin3" OnChange="onLeaveCoinCount" />
<wx:EditBox runat="server" ID="EBCoinNum3" Label="Coins per Roll" Default="0" OnChange="onLeaveCoinCount" />
<wx:EditBox runat="server" ID="EBCoinRolls3" Label="Roll Value" Bind="CashieringSetup.CoinRoll3" />
<wx:EditBox runat="server" ID="EBCoins4" Label="Coin 4 Value" Bind="CashieringSetup.Coin4" OnChange="onLeaveCoinCount" />
<wx:EditBox runat="server" ID="EBCoinNum4" Label="Coins per Roll" Default="0" OnChange="onLeaveCoinCount" />
<wx:EditBox runat="server" ID="EBCoinRolls4" Label="Roll Value" Bind="CashieringSetup.CoinRoll4" />
<wx:EditBox runat="server" ID="EBCoins5" Label="Coin 5 Value" Bind="CashieringSetup.Coin5" OnChange="onLeaveCoinCount" />
<wx:EditBox runat="server" ID="EBCoinNum5" Label="Coins per Roll" Default="0" OnChange="onLeaveCoinCount" />
<wx:EditBox runat="server" ID="EBCoinRolls5" Label="Roll Value" Bind="CashieringSetup.CoinRoll5" />
<wx:EditBox runat="server" ID="EBCoins6" Label="Coin 6 Value" Bind="CashieringSetup.Coin6" OnChange="onLeaveCoinCount" />
<wx:EditBox runat="server" ID="EBCoinNum6" Label="Coins per Roll" Default="0" OnChange="onLeaveCoinCount" />
<wx:EditBox runat="server" ID="EBCoinRolls6" Label="Roll Value" Bind="CashieringSetup.CoinRoll6" />
<wx:DropDownBox runat="server" ID="ddbCashDrawerStyle" Label="Cash Drawer Style" Bind="CashieringSetup.CashDrawerStyle">
    <wx:DropDownItem Value="Locked" Text="Locked" />
</wx:DropDownBox>
<wx:EditBox runat="server" ID="ebReceiptFormula" Label="Receipt Number Formula" Bind="CashieringSetup.ReceiptFormulaKey.HandlerDisplayName" OnPopup="OnFormulaPopup" />
