<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="EnergyUse.aspx.cs" Inherits="CALTETIA.ePEP.EnergyUse" %>
<%@ Register Src="Controls/StepNavigator.ascx" TagName="StepNavigator" TagPrefix="uc" %>
<%@ Register Src="Controls/CaseInfoDisplay.ascx" TagName="CaseInfoDisplay" TagPrefix="uc" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>ePEP - Energy systems</title>
    <link href="../Styles/ePEP.css" rel="stylesheet" type="text/css" />
    <link href="../node_modules/jquery.fancybox/source/jquery.fancybox.css" rel="stylesheet" type="text/css" />
    <script type="text/javascript" src="../node_modules/jquery/tmp/jquery.js"></script>
    <script type="text/javascript" src="../node_modules/jquery.fancybox/source/jquery.fancybox.pack.js"></script>
</head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<div class="Tooltip">
    <div id="offline"><asp:Literal ID="litToolTip00" runat="server" Text="<%$ Resources:EPEP_TooltipResource, Offline %>" /></div>
    <div id="s2_chp"><asp:Literal ID="litTooltip01" runat="server" Text="<%$ Resources:EPEP_TooltipResource, s2_chp %>" /></div>
    <div id="s2_ca"><asp:Literal ID="litTooltip02" runat="server" Text="<%$ Resources:EPEP_TooltipResource, s2_ca %>" /></div>
    <div id="s2_ecp"><asp:Literal ID="litTooltip03" runat="server" Text="<%$ Resources:EPEP_TooltipResource, s2_ecp %>" /></div>
    <div id="s2_fb"><asp:Literal ID="litTooltip04" runat="server" Text="<%$ Resources:EPEP_TooltipResource, s2_fb %>" /></div>
    <div id="s2_if"><asp:Literal ID="litTooltip05" runat="server" Text="<%$ Resources:EPEP_TooltipResource, s2_if %>" /></div>
    <div id="s2_mh"><asp:Literal ID="litTooltip06" runat="server" Text="<%$ Resources:EPEP_TooltipResource, s2_mh %>" /></div>
    <div id="s2_mp"><asp:Literal ID="litTooltip07" runat="server" Text="<%$ Resources:EPEP_TooltipResource, s2_mp %>" /></div>
    <div id="s2_pc"><asp:Literal ID="litTooltip08" runat="server" Text="<%$ Resources:EPEP_TooltipResource, s2_pc %>" /></div>
    <div id="s2_ph"><asp:Literal ID="litTooltip09" runat="server" Text="<%$ Resources:EPEP_TooltipResource, s2_ph %>" /></div>
    <div id="s2_p"><asp:Literal ID="litTooltip10" runat="server" Text="<%$ Resources:EPEP_TooltipResource, s2_p %>" /></div>
    <div id="s2_sge"><asp:Literal ID="litTooltip11" runat="server" Text="<%$ Resources:EPEP_TooltipResource, s2_sge %>" /></div>
</div>
<div class="Page">
<div class="Header"><h1>ePEP</h1></div>
<uc:StepNavigator ID="stepNav" runat="server" />
<uc:CaseInfoDisplay ID="caseInfo" runat="server" />
<p><dx:ASPxLabel ID="lblStepInstructions" runat="server" Text="<%$ Resources:EPEP_EnergyUseSysResource, Instructions %>" /></p>
<asp:Panel ID="pnlEnergyUseChoices" runat="server">
    <table>
        <tr><td><dx:ASPxCheckBox ID="chkCHP" runat="server" /></td>
            <td><dx:ASPxLabel ID="lblCHP" runat="server" Text="<%$ Resources:ePEPReportResource, CombinedHeatPower %>" />
                <a class="tooltip" href="#s2_chp"><asp:Image ID="imgTooltip01" runat="server" ImageUrl="Images/i_tooltip.png" Width="16" Height="16" AlternateText="<%$ Resources:EPEP_TooltipResource, AltText %>" /></a></td></tr>
        <tr><td><dx:ASPxCheckBox ID="chkCA" runat="server" /></td>
            <td><dx:ASPxLabel ID="lblCA" runat="server" Text="<%$ Resources:ePEPReportResource, CompressedAir %>" />
                <a class="tooltip" href="#s2_ca"><asp:Image ID="imgTooltip02" runat="server" ImageUrl="Images/i_tooltip.png" Width="16" Height="16" AlternateText="<%$ Resources:EPEP_TooltipResource, AltText %>" /></a></td></tr>
        <tr><td><dx:ASPxCheckBox ID="chkECP" runat="server" /></td>
            <td><dx:ASPxLabel ID="lblECP" runat="server" Text="<%$ Resources:ePEPReportResource, Electrochemical %>" />
                <a class="tooltip" href="#s2_ecp"><asp:Image ID="imgTooltip03" runat="server" ImageUrl="Images/i_tooltip.png" Width="16" Height="16" AlternateText="<%$ Resources:EPEP_TooltipResource, AltText %>" /></a></td></tr>
        <tr><td><dx:ASPxCheckBox ID="chkFans" runat="server" /></td>
            <td><dx:ASPxLabel ID="lblFans" runat="server" Text="<%$ Resources:ePEPReportResource, Fans %>" />
                <a class="tooltip" href="#s2_fb"><asp:Image ID="imgTooltip04" runat="server" ImageUrl="Images/i_tooltip.png" Width="16" Height="16" AlternateText="<%$ Resources:EPEP_TooltipResource, AltText %>" /></a></td></tr>
        <tr><td><dx:ASPxCheckBox ID="chkIF" runat="server" /></td>
            <td><dx:ASPxLabel ID="lblIF" runat="server" Text="<%$ Resources:ePEPReportResource, Industrial %>" />
                <a class="tooltip" href="#s2_if"><asp:Image ID="imgTooltip05" runat="server" ImageUrl="Images/i_tooltip.png" Width="16" Height="16" AlternateText="<%$ Resources:EPEP_TooltipResource, AltText %>" /></a></td></tr>
        <tr><td><dx:ASPxCheckBox ID="chkMH" runat="server" /></td>
            <td><dx:ASPxLabel ID="lblMH" runat="server" Text="<%$ Resources:ePEPReportResource, MaterialsHandling %>" />
                <a class="tooltip" href="#s2_mh"><asp:Image ID="imgTooltip06" runat="server" ImageUrl="Images/i_tooltip.png" Width="16" Height="16" AlternateText="<%$ Resources:EPEP_TooltipResource, AltText %>" /></a></td></tr>
        <tr><td><dx:ASPxCheckBox ID="chkMP" runat="server" /></td>
            <td><dx:ASPxLabel ID="lblMP" runat="server" Text="<%$ Resources:ePEPReportResource, MaterialsProcessing %>" />
                <a class="tooltip" href="#s2_mp"><asp:Image ID="imgTooltip07" runat="server" ImageUrl="Images/i_tooltip.png" Width="16" Height="16" AlternateText="<%$ Resources:EPEP_TooltipResource, AltText %>" /></a></td></tr>
        <tr><td><dx:ASPxCheckBox ID="chkPC" runat="server" /></td>
            <td><dx:ASPxLabel ID="lblPC" runat="server" Text="<%$ Resources:ePEPReportResource, ProcessCooling %>" />
                <a class="tooltip" href="#s2_pc"><asp:Image ID="imgTooltip08" runat="server" ImageUrl="Images/i_tooltip.png" Width="16" Height="16" AlternateText="<%$ Resources:EPEP_TooltipResource, AltText %>" /></a></td></tr>
        <tr><td><dx:ASPxCheckBox ID="chkPH" runat="server" /></td>
            <td><dx:ASPxLabel ID="lblPH" runat="server" Text="<%$ Resources:ePEPReportResource, ProcessHeating %>" />
                <a class="tooltip" href="#s2_ph"><asp:Image ID="imgTooltip09" runat="server" ImageUrl="Images/i_tooltip.png" Width="16" Height="16" AlternateText="<%$ Resources:EPEP_TooltipResource, AltText %>" /></a></td></tr>
        <tr><td><dx:ASPxCheckBox ID="chkPumps" runat="server" /></td>
            <td><dx:ASPxLabel ID="lblPumps" runat="server" Text="<%$ Resources:ePEPReportResource, Pumps %>" />
                <a class="tooltip" href="#s2_p"><asp:Image ID="imgTooltip10" runat="server" ImageUrl="Images/i_tooltip.png" Width="16" Height="16" AlternateText="<%$ Resources:EPEP_TooltipResource, AltText %>" /></a></td></tr>
        <tr><td><dx:ASPxCheckBox ID="chkSGE" runat="server" /></td>
            <td><dx:ASPxLabel ID="lblSGE" runat="server" Text="<%$ Resources:ePEPReportResource, SteamGen %>" />
                <a class="tooltip" href="#s2_sge"><asp:Image ID="imgTooltip11" runat="server" ImageUrl="Images/i_tooltip.png" Width="16" Height="16" AlternateText="<%$ Resources:EPEP_TooltipResource, AltText %>" /></a></td></tr>
    </table>
</asp:Panel>
<div class="Buttons">
    <dx:ASPxButton ID="btnPrev" runat="server" Text="<%$ Resources:EPEP_CaseInformation, Previous %>" CausesValidation="false" OnClick="btnPrev_Click" />
    <dx:ASPxButton ID="btnSaveXML" runat="server" Text="<%$ Resources:EPEP_CaseInformation, SaveToFile %>" CausesValidation="false" OnClick="btnSaveXML_Click" />
    <dx:ASPxButton ID="btnNext" runat="server" Text="<%$ Resources:EPEP_CaseInformation, SaveAndContinue %>" CausesValidation="false" OnClick="btnNext_Click" />
</div>
</div>
</form>
</body>
</html>
