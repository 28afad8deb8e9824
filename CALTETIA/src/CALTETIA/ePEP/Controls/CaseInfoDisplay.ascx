<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="CaseInfoDisplay.ascx.cs" Inherits="CALTETIA.ePEP.Controls.CaseInfoDisplay" %>
<div class="CaseInfo">
    <dx:ASPxLabel ID="lblCaseName" runat="server" EncodeHtml="true" /> &nbsp;
    <dx:ASPxLabel ID="lblCaseStatus" runat="server" EncodeHtml="false" />
</div>
