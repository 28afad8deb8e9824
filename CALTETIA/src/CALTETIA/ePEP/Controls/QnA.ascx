<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="QnA.ascx.cs" Inherits="CALTETIA.ePEP.Controls.QnA" %>
<div id="title" runat="server" visible="false" style="margin: 10px 0 4px">
    <b><dx:ASPxLabel ID="lblTitle" runat="server" /></b>
</div>
<div id="divQA" runat="server" style="margin: 8px 0">
    <div>
        <dx:ASPxLabel ID="lblQuestion" runat="server" />
        <asp:PlaceHolder ID="plTooltip" runat="server" Visible="false" />
    </div>
    <dx:ASPxListBox ID="chkAnswer" runat="server" SelectionMode="CheckColumn" Width="420px" />
    <dx:ASPxRadioButtonList ID="rdAnswer" runat="server" />
    <dx:ASPxTextBox ID="txtAnswer" runat="server" Width="120px" />
</div>
